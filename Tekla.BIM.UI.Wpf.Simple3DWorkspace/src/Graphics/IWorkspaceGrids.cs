namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
    using System.Collections.Generic;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Interface to access grid's content of a 3D workspace.
    /// </summary>
    public interface IWorkspaceGrids : IVisualState<IGrid>,
        IEnumerable<IGrid> {

        /// <summary>
        /// Removes all grids from the collection.
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds the reference file with given transform to grids collection.
        /// </summary>
        /// <param name="referenceFile">Reference file containing the grid model. </param>
        /// <param name="transform">Transform for the grid.</param>
        /// <param name="modelFileName">Name of the model file.</param>
        void Add(ReferenceFile referenceFile, AffineTransform3 transform, string modelFileName);

        /// <summary>
        /// Updates the specified referenceObject's transform.
        /// </summary>
        /// <param name="referenceFile">ReferenceObject whose transform is to be set.</param>
        /// <param name="transform">New transform for the referenceObject.</param>
        void Update(ReferenceFile referenceFile, AffineTransform3 transform);

        /// <summary>
        /// Removes the grid from the collection.
        /// </summary>
        /// <param name="grid">Grid to remove.</param>
        void Remove(IGrid grid);

        /// <summary>
        /// Sets the availability of the specfied grid.
        /// </summary>
        /// <param name="referenceFile">Reference-file whose availability is to be set.</param>
        /// <param name="isAvailable">Indicates if the item's availability is to be set.</param>
        void SetAvailable(ReferenceFile referenceFile, bool isAvailable);

        /// <summary>
        /// Indicates if the grid is contained in the collection.
        /// </summary>
        /// <param name="grid">Grid whose containment is to be checked.</param>
        /// <returns>True if the grid is contained in collection. Otherwise false.</returns>
        bool Contains(IGrid grid);

        /// <summary>
        /// Returns a list of grids associated with given reference file.
        /// </summary>
        /// <param name="referenceFile">ReferenceFile for which associated grids should be fetched.</param>
        /// <returns>List of grids associsted with given reference file.</returns>
        IEnumerable<IGrid> GetAssociatedGrids(ReferenceFile referenceFile);

        /// <summary>
        /// Gets the number of grids.
        /// </summary>
        int Count { get; }
    }
}
