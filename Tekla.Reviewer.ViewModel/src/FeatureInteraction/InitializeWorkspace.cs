/*
 * Resets the reviewer workspace around project switches by subscribing to two ProjectManagement
 * events once MEF has set the imports. On Activating it rebuilds the default model view, sets
 * which markup layers are enabled, resets the right panel, clears the search terms and resets each
 * IResetToDefault part. On Deactivated it stops tools and clears measurements, redlines and the
 * command log. ProjectManagement must be set before subscribing, and the other imports are read
 * only when the events fire.
 */
using System.ComponentModel.Composition;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.Reviewer.ViewModel.Documents;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Redlining;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.Measurements;
using Tekla.WPF.Composition;
using System.Collections.Generic;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    // Not a system component: resetting the workspace when a project opens and closes is SwitchProject's work, which does it once.
    internal class InitializeWorkspace : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// MEF calls this after the imports are set, so ProjectManagement is non-null here; the
        /// handlers are never unsubscribed.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ProjectManagement.Activating += (s, e) =>
                                     {
                                         // The old default view is deleted before a new one is
                                         // created, and zooming comes last so it acts on the
                                         // recreated view.
                                         ModelView.DeleteDefaultView();
                                         ModelView.CreateDefaultView();
                                         ModelView.ZoomToWorldArea();
                                         // Each activated project starts with issue markups hidden
                                         // and note and document markups shown.
                                         IssueMarkups.IsEnabled = false;
                                         NoteMarkups.IsEnabled = true;
                                         DocumentMarkups.IsEnabled = true;
                                         RightPanel.ActivateObjectsView();
                                         RightPanel.CloseAll();
                                         SearchTerms.Terms.Clear();
                                         // Every IResetToDefault export is reset; if none exist,
                                         // the loop does nothing.
                                         foreach (IResetToDefault control in ResetToDefault)
                                         {
                                             control.ResetToDefault();
                                         }
                                     };
            // Clears state held for the closed project so it does not carry over into the next
            // one.
            ProjectManagement.Deactivated += (s, e) =>
            {
                Tools.Deactivate();
                Measurements.Clear();
                RedlineMarkups.Clear();
                CommandLog.Clear();
            };
            
        }

        [Import(typeof(CommandLog))]
        public CommandLog CommandLog { private get; set; }

        [Import(typeof(IMeasurements))]
        public IMeasurements Measurements { private get; set; }

        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { private get; set; }

        [Import(typeof(IModelView))]
        public IModelView ModelView { private get; set; }

        [Import(typeof(ISearchTerms))]
        public ISearchTerms SearchTerms { private get; set; }

        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { private get; set; }

        /// <summary>
        /// ImportMany collects all IResetToDefault exports, not just one.
        /// </summary>
        [ImportMany(typeof(IResetToDefault))]
        public IEnumerable<IResetToDefault> ResetToDefault { private get; set; }

        [Import(typeof(IIssueMarkups))]
        public IIssueMarkups IssueMarkups { private get; set; }

        [Import(typeof(INoteMarkups))]
        public INoteMarkups NoteMarkups { private get; set; }

        [Import(typeof(IDocumentMarkups))]
        public IDocumentMarkups DocumentMarkups { private get; set; }

        [Import(typeof(IRedlineMarkups))]
        public IRedlineMarkups RedlineMarkups { private get; set; }

        [Import(typeof(ITools))]
        public ITools Tools { private get; set; }

    }
}
