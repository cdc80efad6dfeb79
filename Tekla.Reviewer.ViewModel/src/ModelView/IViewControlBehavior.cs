namespace Tekla.Reviewer.ViewModel.ModelView
{
    /// <summary>
    /// View control behavior interface
    /// </summary>
    public interface IViewControlBehavior
    {
        /// <summary>
        /// Start of button press action
        /// </summary>
        void StartAction();

        /// <summary>
        /// End of button press action
        /// </summary>
        void EndAction();
    }
}
