/*
 * Wraps a ModelGroup for binding and passes IsExpanded and NewVersionAvailableInGroup through to
 * it, while naming and identity come from NamedPrimitiveViewModel.
 */
namespace Tekla.Reviewer.ViewModel.Models
{
  using Tekla.Reviewer.Primitives;

  /// <summary>
  /// ViewModel for model group
  /// </summary>
  public class ModelGroupViewModel : NamedPrimitiveViewModel
  {
    private readonly ModelGroup modelGroup;

    public ModelGroup ModelGroup => modelGroup;
       
    public ModelGroupViewModel(ModelGroup modelGroup)
      : base(modelGroup)
    {
      this.modelGroup = modelGroup;
    }

    /// <summary>
    /// Gets and sets if group is expanded
    /// </summary>
    public bool IsExpanded
    {
      get
      {
        return modelGroup.IsExpanded;
      }

      // IsExpanded writes straight through without raising PropertyChanged here.
      set
      {
        modelGroup.IsExpanded = value;
      }
    }

    public bool NewVersionAvailableInGroup
    {
      get
      {
        return modelGroup.NewVersionAvailableInGroup;
      }

      set
      {
        // The notification is raised only when the value actually differs, so repeated identical
        // sets stay silent.
        if (modelGroup.NewVersionAvailableInGroup != value)
        {
          modelGroup.NewVersionAvailableInGroup = value;
          this.RaisePropertyChanged("NewVersionAvailableInGroup");
        }
      }
    }
  }
}
