using System.Threading;

namespace Tekla.ModelSharingFoundation.Data {
    /// <summary>
    /// The interface for M# workspace status handling
    /// </summary>
    public interface IReferenceFileInfo {
        /// <summary>
        /// Set to Added status to this ReferenceFileItem
        /// </summary>
        void Added();

        /// <summary>
        /// Set to Waiting status to this ReferenceFileItem
        /// </summary>
        void Waiting();

        /// <summary>
        /// Set to Loading status to this ReferenceFileItem
        /// </summary>
        void Loading(string statusText, double progressPercentage);

        /// <summary>
        /// Set to Loaded status to this ReferenceFileItem
        /// </summary>
        /// <param name="referenceFile"> ReferenceFile represented by this ReferenceFileItem. </param>
        /// <param name="cancellationToken">CancellationToken.</param>
        void Loaded(ReferenceFile referenceFile, CancellationToken cancellationToken);

        /// <summary>
        /// Set to Failed status to this ReferenceFileItem
        /// </summary>
        /// <param name="errorText"> Error text. </param>
        void Failed(string errorText);

        /// <summary>
        /// Set to Removed status to this ReferenceFileItem
        /// </summary>
        void Removed();

        /// <summary>
        /// Gets the address location of the reference file.
        /// </summary>
        string Location { get; }
    }
}
