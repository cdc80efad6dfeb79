/*
 * Bindable, MEF-exported sizes for the workspace layout: the left and right panel widths and the
 * view strip height, all starting at 0. Each setter stores its value without range checks and
 * raises a change notification on every assignment, even an unchanged one.
 */
using System.ComponentModel.Composition;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Primitives;
using Tekla.Reviewer.Analysis;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.Services;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;

namespace Tekla.Reviewer.ViewModel.Settings
{
  [Export(typeof(WorkspaceViewSettings))]
  public class WorkspaceViewSettings : BindingSource
  {
    private int leftPanelWidth;

    /// <summary>
    /// Left panel width.
    /// </summary>
    public int LeftPanelWidth
    {
      get
      {
        return this.leftPanelWidth;
      }
      set
      {
        this.leftPanelWidth = value;
        // Notifications use string names, so renaming a property requires changing its string as
        // well.
        this.RaisePropertyChanged("LeftPanelWidth");
      }
    }

    private int rightPanelWidth;

    /// <summary>
    /// Right panel width.
    /// </summary>
    public int RightPanelWidth
    {
      get
      {
        return this.rightPanelWidth;
      }
      set
      {
        this.rightPanelWidth = value;
        this.RaisePropertyChanged("RightPanelWidth");
      }
    }

    private int viewStripHeight;

    /// <summary>
    /// View strip height.
    /// </summary>
    public int ViewStripHeight
    {
      get
      {
        return this.viewStripHeight;
      }
      set
      {
        this.viewStripHeight = value;
        this.RaisePropertyChanged("ViewStripHeight");
      }
    }
  }
}
