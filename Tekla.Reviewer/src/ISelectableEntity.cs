using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents a selectable reference object referenced by the user through some form of the selection in the viewer.
    /// </summary>
    public interface ISelectableEntity : ISelectableItem
    {
        /// <summary>
        /// Gets the reference object.
        /// </summary>
        ReferenceObject ReferenceObject { get; }

        /// <summary>
        /// Get or set the documents counter.
        /// </summary>        
        int DocumentCounter { get; set; }

        /// <summary>
        /// Get or set the notes counter.
        /// </summary>
        int NoteCounter { get; set; }

        /// <summary>
        /// Get or set the issues counter.
        /// </summary>
        int IssueCounter { get; set; }

        /// <summary>
        /// Gets the model info.
        /// </summary>
        IModelInfo ModelInfo { get; }               

        /// <summary>
        /// Gets the value for the specified attribute name.
        /// </summary>
        /// <param name="models">The model collection interface.</param>
        /// <param name="attributeName">The attribute identifier.</param>
        /// <returns>The attribute value or <c>null</c> if correct attribute is not found.</returns>
        string GetAttribute(IModels models, string attributeName);
    }
}
