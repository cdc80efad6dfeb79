using System.Diagnostics.CodeAnalysis;

namespace Tekla.Undo
{
    /// <summary>
    /// Provides functionality for undo, redo, and save operations.
    /// </summary>
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "This interface is only used as a generics constraint.")]
    public interface IUndo
    {
        /// <summary>
        /// Undoes an operation on an object.
        /// </summary>
        void Undo();

        /// <summary>
        /// Redoes an operation on an object.
        /// </summary>
        void Redo();

        /// <summary>
        /// Saves the changes to an object.
        /// </summary>
        void Save();

        /// <summary>
        /// Limits the undo history to the specified maximum length.
        /// </summary>
        /// <param name="maximumUndoHistoryLength">The maximum number of steps to keep in the undo history.</param>
        void TrimUndoHistory(int maximumUndoHistoryLength);

        /// <summary>
        /// Removes the specified number of steps from the undo and redo history, if present.
        /// </summary>
        /// <param name="stepsInPast">The number of steps back in the undo history to remove.</param>
        /// <param name="stepsInFuture">The number of steps forward in the redo history to remove. </param>
        void DiscardUndoHistory(int stepsInPast, int stepsInFuture);

        /// <summary>
        /// Gets a value indicating whether it is possible to undo an operation.
        /// </summary>
        bool CanUndo { get; }

        /// <summary>
        /// Gets a value indicating whether it is possible to redo an operation.
        /// </summary>
        bool CanRedo { get; }

        /// <summary>
        /// Gets a value indicating whether it is possible to save an object.
        /// </summary>
        bool CanSave { get; }
    }
}
