/*
 * Abstract base for terms that match a sequence of strings. Subclasses must define Match, Equals
 * and GetHashCode, while cloning and property-change notification are provided here.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Tekla.Reviewer.Primitives
{
	public abstract class SearchTerm : INotifyPropertyChanged, System.ICloneable
	{
		#region Matching Members

		public abstract bool Match(IEnumerable<string> data);

		#endregion

		#region System.Object Members

		public abstract override bool Equals( object obj);
		public abstract override int GetHashCode();

		#endregion

		#region System.ICloneable Members

		// Perform a shallow copy.  
		public virtual object Clone()
		{
			// MemberwiseClone also copies the PropertyChanged delegate field, so a clone starts
			// with the original's subscribers.
			return MemberwiseClone();
		}

		#endregion

		#region INotifyPropertyChanged Members

		protected void RaisePropertyChanged( string propertyName )
		{
            Require.ArgumentNotNullOrEmpty( propertyName, "propertyName" );
			RaiseExtensions.Raise( PropertyChanged, this, propertyName );
		}

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
