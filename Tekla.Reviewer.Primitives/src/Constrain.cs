namespace Tekla.Reviewer.Primitives
{
	using System;
	using System.Diagnostics;

	using Tekla.XmlSerialization;

	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Provides abstraction for issue details. Deriving classes are supposed to implement cloning.
	/// </summary>
	[Serializable]
	public abstract class IssueDetails
	{
		protected IssueDetails() { }
	}


	/// <summary>
	/// Describes basic information about a issue.
	/// </summary>
	[DebuggerDisplay("Issues[{Issues.Length}]")]
	public sealed class Constrain : NamedPrimitive
	{
		/// <summary>
		/// Library name of this primitive.
		/// </summary>
		public static readonly string LibraryName = "constrains";

		ConstrainCriteria _criteria;

		string _lastRunBy = String.Empty;
		DateTime _lastRunOn;

		public Constrain()
			: base(Primitive.CreateIdentifier(LibraryName))
		{
		}


		public Constrain(string identifier)
			: this()
		{
			this.Identifier = identifier;
		}


		/// <inheritdoc />
		public override object Clone()
		{
			var returns = (Constrain)base.Clone();

			if (Criteria != null)
				returns.Criteria = Criteria.Clone();

			return returns;
		}


		[XmlElement(Type = typeof(XmlFormatter<ConstrainCriteria>))]
		/// <summary>
		/// Represent search criteria to use when inspecting the model.
		/// </summary>
		public ConstrainCriteria Criteria
		{
			get
			{
				return _criteria;
			}
			set
			{
				if (Criteria != value)
				{
					_criteria = value;
					RaisePropertyChanged("Criteria");
				}
			}
		}


		/// <summary>
		/// Represent the user who last ran this criteria.
		/// </summary>
		public string LastRunBy
		{
			get
			{
				return _lastRunBy;
			}
			set
			{
				if (_lastRunBy != value)
				{
					_lastRunBy = value;

					RaisePropertyChanged("LastRunBy");
				}
			}
		}


		/// <summary>
		/// Represent the date and time this criteria is last run.
		/// </summary>
		public DateTime LastRunOn
		{
			get
			{
				return _lastRunOn;
			}
			set
			{
				if (_lastRunOn != value)
				{
					_lastRunOn = value;

					RaisePropertyChanged("LastRunOn");
				}
			}
		}


		Issue[] _issues = new Issue[0];
		/// <summary>
		/// Gets or sets the Issues of item being displyed.
		/// </summary>
		public Issue[] Issues
		{
			get
			{
				return _issues;
			}
			set
			{
				if (_issues != value)
				{
					foreach (var issue in value)
					{
						issue.Constrain = this;
					}

					_issues = value;
					RaisePropertyChanged("Issues");
				}
			}
		}
	}
}
