namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
    using System.Collections.Generic;
    using System.Drawing;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Interface to access reference objects content of a 3D workspace.
    /// </summary>
    public interface IWorkspaceObjects : IVisualState<ReferenceObject>,
        IEnumerable<ReferenceObject> {
        /// <summary>
        /// Removes all reference objects from the collection.
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds the reference file to collection.
        /// </summary>
        /// <param name="referenceFile">ReferenceFile containing the object model. </param>
        /// <param name="transform">Transform of the object.</param>
        void Add(ReferenceFile referenceFile, AffineTransform3 transform);

        /// <summary>
        /// Removes the reference file from the collection.
        /// </summary>
        /// <param name="referenceFile">The reference file to be removed.</param>
        void Remove(ReferenceFile referenceFile);

        /// <summary>
        /// Updates the specified referenceObject's transform.
        /// </summary>
        /// <param name="referenceFile">ReferenceObject whose transform is to be set.</param>
        /// <param name="transform">New transform for the referenceObject.</param>
        void Update(ReferenceFile referenceFile, AffineTransform3 transform);

        /// <summary>
        /// Indicates if the reference object is contained in the collection.
        /// </summary>
        /// <param name="referenceObject">Reference object whose containment is to be checked.</param>
        /// <returns>True if the reference object is contained in collection. Otherwise false.</returns>
        bool Contains(ReferenceObject referenceObject);

        /// <summary>
        /// Gets the bounding box of the reference object.
        /// </summary>
        /// <param name="referenceObject">Reference object whose bounding box is to be queried.</param>
        /// <param name="boundingBox">Bounding box of the reference object.</param>
        /// <returns>True if reference object was found. Otherwise false.</returns>
        bool GetBoundingBox(ReferenceObject referenceObject, out AxisAlignedBox3 boundingBox);

        /// <summary>
        /// Gets the color used for rendering the reference object.
        /// Use this method to get the custom color of a reference object. 
        /// For default colors, GetDefaultColor should be used instead.
        /// </summary>
        /// <param name="referenceObject">Reference object whose color is to be got.</param>
        /// <param name="color">Color of the reference object.</param>
        /// <returns>True if reference object was found. Otherwise false.</returns>
        bool GetColor(ReferenceObject referenceObject, out Color color);

        /// <summary>
        /// Gets the colors used for rendering the reference objects.
        /// Use this method to get the custom color of the reference objects. 
        /// For default colors, GetDefaultColor should be used instead.
        /// </summary>
        /// <param name="items">Reference objects whose colors are to be queried.</param>
        /// <returns>A list of pairs that contain a reference object and its rendering color.</returns>
        IEnumerable<KeyValuePair<ReferenceObject, Color>> GetColor(IEnumerable<ReferenceObject> items);

        /// <summary>
        /// Sets the color used for rendering the reference objects.
        /// </summary>
        /// <param name="color">Color that is used for rendering the reference objects.</param>
        /// <param name="items">The reference objects whose color(s) will be updated as requested.</param>
        /// <param name="colorChanged">Indication that color has changed or should be removed.</param>
        void SetColor(Color color, IEnumerable<ReferenceObject> items, bool colorChanged);

        /// <summary>
        /// Sets the colors used for rendering multiple reference objects.
        /// This will remove color information from objects that are not listed.
        /// </summary>
        /// <param name="referenceObjectsAndColors">
        /// A list of pairs that contain the reference object and the new rendering color.
        /// </param>
        void SetColor(IEnumerable<KeyValuePair<ReferenceObject, Color>> referenceObjectsAndColors);

        /// <summary>
        /// Gets the number of reference objects.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Checks if the queried color is the default green or yellow used for highlights.
        /// Grids and other visible items don't have custom color information. The default color information is stored
        /// in the provider and queried from there.
        /// </summary>
        /// <param name="referenceObject">Object for which color must be compared.</param>
        /// <param name="color">Color that needs to be queried. It is generally a value that GetColor() function has</param>
        /// <returns> Result indicating whether the color provided belongs to the default highlighted colors.</returns>
        bool IsDefaultColor(ReferenceObject referenceObject, Color color);

        /// <summary>
        /// Gets the colors used for rendering the grids and other items.
        /// Used to set the default highlighted color.
        /// </summary>
        /// <param name="referenceObject">Object whose color must be queried.</param>
        /// <returns>Default color of the object, indicated by the provider. Return empty if not default color specified.</returns>
        Color GetDefaultColor(ReferenceObject referenceObject);
    }
}
