namespace Tekla.Reviewer.ViewModel.ProjectWorkspace
{
    using System.ComponentModel.Composition;
    using Tekla.BIM.Toolkit;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// The presentation that the presentation view edits; null while none is open.
    /// </summary>
    [Export(typeof(PresentationVM))]
    public sealed class PresentationVM : BindingSource
    {
        private Presentation presentation;

        public Presentation Presentation
        {
            get { return presentation; }
            set
            {
                presentation = value;
                RaisePropertyChanged("Presentation");
            }
        }
    }
}
