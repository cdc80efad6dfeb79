using System.ComponentModel.Composition;
using Tekla.Reviewer.Library;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.WPF;
using Tekla.WPF.Composition;


namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    class LoadAndUnloadModels : IPartImportsSatisfiedNotification
    {
        [Import(typeof(ModelList))]
        public ModelList ModelList { get; set; }

        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { get; set; }

        /// <summary>
        /// These four subscriptions are never removed.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // A newly added model file is loaded at once.
            ModelList.Added +=
                (s, e) => ModelList.Load(e.ModelFile);

            ProjectManagement.Activated +=
                (s, e) => ModelList.LoadAll();

            // An empty library opens the add dialog, so a fresh project does not stay with no
            // models.
            ModelList.NoModelFilesInLibrary +=
                (s, e) => ModelList.Add();

            // Closing a project unloads every model, and activating one loads them all again.
            ProjectManagement.Deactivated +=
                (s, e) => ModelList.UnloadAll();
        }

    }
}
