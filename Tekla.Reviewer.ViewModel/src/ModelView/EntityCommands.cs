using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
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
    /// get the loaded model parts
    /// </summary>
    [Import]
    public IModelParts ModelParts { private get; set; }

    /// <summary>
    /// get the 3D view
    /// </summary>
    [Import]
    public IWorkspace Workspace { private get; set; }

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
      Workspace.Objects.Hide( Workspace.Objects.Visible.Except( TranslateParameter( parameter ) ).ToList() );
    }

    /// <summary>
    /// Shows all entities of the parameter <b>and</b> hides all other entities
    /// </summary>
    [CommandHandler( "EntityCommands.ShowOnly", typeof( object ) )]
    public void ShowOnly( object parameter )
    {
      // After this call the visible set equals the translated parameter, unlike HideOther, which
      // cannot add entities.
      Workspace.Objects.ReplaceHidden( Workspace.Objects.Except( TranslateParameter( parameter ) ).ToList() );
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
      Workspace.Objects.Hide( TranslateParameter( parameter ).ToList() );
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
      Workspace.Objects.Unhide( TranslateParameter( parameter ).ToList() );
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
      Workspace.Objects.ReplaceSelected( TranslateParameter( parameter ).ToList() );
    }
  }
}
