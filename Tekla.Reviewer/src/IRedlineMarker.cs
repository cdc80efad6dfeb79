namespace Tekla.Reviewer
{    
    /// <summary>
    /// Interface for managing redlining operations inside a viewer.
    /// </summary>
    public interface IRedlineMarker
    {
        /// <summary>
        /// Gets or sets the redline view.
        /// </summary>
        Tekla.ModelSharingFoundation.Interactor.ICommandCustomMarkupEvents RedlineMarker { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the redlining is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        bool IsRedlineMarkerActive { get; set; }        
    }
}
