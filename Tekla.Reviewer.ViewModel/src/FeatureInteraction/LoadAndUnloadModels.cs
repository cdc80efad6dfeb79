using System.ComponentModel.Composition;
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
        /// Loading the models of a project that opens, asking for models when it has none and
        /// unloading them when it closes are SwitchProject's work; only a model added to the open
        /// project is loaded here.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // A newly added model file is loaded at once.
            ModelList.Added +=
                (s, e) => ModelList.Load(e.ModelFile);
        }

    }
}
