using System.ComponentModel.Composition;
using Tekla.Reviewer.Services;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  /// <summary>
  /// Handles commands for Hide/Show/Select a set of visible enitites
  /// </summary>
  [SystemComponent]
  public sealed partial class EntityCommands
  {
    /// <summary>
    /// Import constructor
    /// </summary>
    public EntityCommands()
    {
    }

    /// <summary>
    /// get selectable item index
    /// </summary>
    [Import]
    public ISelectableItemIndex SelectableItemIndex { private get; set; }

    /// <summary>
    /// get view ontext
    /// </summary>
    [Import]
    public IViewportContext ViewContext { private get; set; }

    /// <summary>
    /// get the model
    /// </summary>
    [Import]
    public IModels Models { private get; set; }

    /// <summary>
    /// Hides all entities which are <b>not</b> contained in the parameter
    /// </summary>
    /// <param name="parameter">Any object. Its name is treated as a selectable id
    /// or as a backpointer to a model object id in the active projects.</param>
    [CommandHandler( "EntityCommands.HideOtherEntities", typeof( object ) )]
    public void HideOther( object parameter )
    {
      // Entities not in the translated parameter are removed from the visible set; nothing is made
      // visible.
      ViewContext.VisibleEntities.IntersectWith( TranslateParameter( parameter ) );
    }

    /// <summary>
    /// Shows all entities of the parameter <b>and</b> hides all other entities
    /// </summary>
    [CommandHandler( "EntityCommands.ShowOnly", typeof( object ) )]
    public void ShowOnly( object parameter )
    {
      // After this call the visible set equals the translated parameter, unlike HideOther, which
      // cannot add entities.
      ViewContext.VisibleEntities.IntersectUnionWith( TranslateParameter( parameter ) );
    }

    /// <summary>
    /// Hides all entities which are contained in the parameter
    /// </summary>
    /// <param name="parameter">Any object. Its name is treated as a selectable id
    /// or as a backpointer to a model object id in the active projects.</param>
    [CommandHandler( "EntityCommands.HideEntities", typeof( object ) )]
    public void Hide( object parameter )
    {
      // Entities named by the parameter are removed from the visible set; others are untouched.
      ViewContext.VisibleEntities.ExceptWith( TranslateParameter( parameter ) );
    }

    /// <summary>
    /// Shows all entities which are contained in the parameter
    /// </summary>
    /// <param name="parameter">Any object. Its name is treated as a selectable id
    /// or as a backpointer to a model object id in the active projects.</param>
    [CommandHandler( "EntityCommands.ShowEntities", typeof( object ) )]
    public void Show( object parameter )
    {
      // Adds to the visible set without hiding anything already shown.
      ViewContext.VisibleEntities.UnionWith( TranslateParameter( parameter ) );
    }

    /// <summary>
    /// Selects all entities which are contained in the parameter
    /// </summary>
    /// <param name="parameter">Any object. Its name is treated as a selectable id
    /// or as a backpointer to a model object id in the active projects.</param>
    [CommandHandler( "EntityCommands.Select", typeof( object ) )]
    public void SelectItems( object parameter )
    {
      // Replaces the current selection with the translated entities rather than adding to it.
      ViewContext.SelectedItems.IntersectUnionWith( TranslateParameter( parameter ) );
    }
  }
}
