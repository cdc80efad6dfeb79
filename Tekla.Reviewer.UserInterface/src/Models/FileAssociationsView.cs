/*
 * A WPF control that reports whether the IFC, Tekla and DWG/DGN extension groups are associated,
 * with a command to associate each group. Each group's state is read once, when the instance
 * fields initialize, and then cached. Its associate command re-reads the state and announces the
 * change through PropertyChanged. Whenever CheckAssociations.CanAssociateExtensions returns false,
 * all three properties report true whatever the cache holds. The static constructor points the
 * default style key at this type so the control takes its theme style.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Tekla.FileAssociations;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.UserInterface.Models
{
  [Export(typeof(FileAssociationsView))]
  internal class FileAssociationsView : Control, INotifyPropertyChanged
  {
    static FileAssociationsView()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(FileAssociationsView), new FrameworkPropertyMetadata(typeof(FileAssociationsView)));
    }

    public bool IsIfcExtensionsAssociated
    {
      // When associating is not possible the result is true, so the group never appears as left to
      // associate.
      get 
      {
        if (!CheckAssociations.CanAssociateExtensions())
          return true;
        return _isIfcExtensionAssociated;
      }
    }

    public bool IsTeklaExtensionsAssociated
    {
      get 
      {
        if (!CheckAssociations.CanAssociateExtensions())
          return true;
        return _isTeklaExtensionAssociated;
      }
    }

    public bool IsDwgDgnExtensionsAssociated
    {
      get 
      {
        if (!CheckAssociations.CanAssociateExtensions())
          return true;
        return _isDwgDgnExtensionAssociated; 
      }
    }

    [CommandHandler("AssociateIfcExtension")]
    public void AssociateIfcExtension()
    {
      CheckAssociations.AssociateExtensions(CheckAssociations.ExtensionGroup.IFC);
      // The state is read back rather than assumed, so the cached value shows whether the
      // association actually took effect.
      _isIfcExtensionAssociated = CheckAssociations.IsExtensionAssociated(CheckAssociations.ExtensionGroup.IFC);
      // The lambda names the property that bindings should re-read. Without this, the view would
      // keep showing the old state.
      PropertyChanged.Raise(() => IsIfcExtensionsAssociated);
    }

    [CommandHandler("AssociateTeklaExtension")]
    public void AssociateTeklaExtension()
    {
      CheckAssociations.AssociateExtensions(CheckAssociations.ExtensionGroup.Tekla);
      _isTeklaExtensionAssociated = CheckAssociations.IsExtensionAssociated(CheckAssociations.ExtensionGroup.Tekla);
      PropertyChanged.Raise(() => IsTeklaExtensionsAssociated);
    }

    [CommandHandler("AssociateDwgDgnExtension")]
    public void AssociateDwgDgnExtension()
    {
      CheckAssociations.AssociateExtensions(CheckAssociations.ExtensionGroup.DwgDgn);
      _isDwgDgnExtensionAssociated = CheckAssociations.IsExtensionAssociated(CheckAssociations.ExtensionGroup.DwgDgn);
      PropertyChanged.Raise(() => IsDwgDgnExtensionsAssociated);
    }

    /// <summary>
    /// These are evaluated once per instance. Changes made outside this control are not seen until
    /// that group's associate command runs.
    /// </summary>
    private bool _isIfcExtensionAssociated = CheckAssociations.IsExtensionAssociated(CheckAssociations.ExtensionGroup.IFC);
    private bool _isTeklaExtensionAssociated = CheckAssociations.IsExtensionAssociated(CheckAssociations.ExtensionGroup.Tekla);
    private bool _isDwgDgnExtensionAssociated = CheckAssociations.IsExtensionAssociated(CheckAssociations.ExtensionGroup.DwgDgn);
    public event PropertyChangedEventHandler PropertyChanged;
  }
}
