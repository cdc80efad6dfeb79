using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// Provides information about constrain analysing process.
    /// </summary>
    public interface IConstrainInfo : IEntityContainer
    {
        /// <summary>
        /// Gets a value indicating whether this instance is analysing process in progress.
        /// </summary>
        /// <value><c>true</c> if this instance is analysing; otherwise, <c>false</c>.</value>
        bool IsAnalysing { get; }

        /// <summary>
        /// Gets of sets the value indicating the progress in the current analysis operation from 0 to 100.
        /// </summary>
        int ProgressPercentage { get; set; }

        /// <summary>
        /// Gets the <see cref="Constrain"/> model
        /// </summary>
        Constrain Constrain { get; }               
    }
}
