/*
 * Carries a get-ad result's single ad payload in a serialized list; the AdData property exposes it
 * as one value, null when the list is empty.
 */
namespace Tekla.ArrowheadOnline.Client.Commands
{
	using Dorsavia.Patterns;
	using Dorsavia.ObjectModel;
	using Dorsavia.ServerInterface.Command;
	using System.Collections.Generic;
	using Dorsavia.Types;

	/// <summary>
	/// Result of GetAd command.
	/// </summary>
	/// 
	[SerializableClass]
	public class GetAdResult : OperationResult
	{
		[SerializableField("adData", SerializableFieldRelation.OneToOne)]
		private readonly IList<AdData> _adData = new List<AdData>(1);

		/// <summary>
		/// Constructor.
		/// </summary>
		///
		public GetAdResult()
		{
		}

		/// <summary>
		/// Ad data
		/// </summary>
		public AdData AdData
		{
			get
			{
				if (_adData.Count > 0)
				{
					return _adData[0];
				}
				return null;
			}
			set
			{
				// Clearing first keeps at most one entry, so assigning null empties the list and
				// the getter then returns null.
				_adData.Clear();
				if (value != null)
				{
					_adData.Add(value);
				}
			}
		}
	}
}
