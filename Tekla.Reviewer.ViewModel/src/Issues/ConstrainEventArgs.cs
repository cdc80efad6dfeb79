using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Issues
{
  /// <summary>
  /// Event args class with the constrain info
  /// </summary>
  public class ConstrainEventArgs : EventArgs
  {
    /// <summary>
    /// A null constrain info is rejected so handlers can read ConstrainInfo without checking.
    /// </summary>
    public ConstrainEventArgs( IConstrainInfo constrainInfo )
    {
      if ( constrainInfo == null )
        throw new ArgumentNullException( "constrainInfo" );

      ConstrainInfo = constrainInfo;
    }

    /// <summary>
    /// Gets the constrain info
    /// </summary>
    public IConstrainInfo ConstrainInfo
    {
      get;
      private set;
    }
  }
}
