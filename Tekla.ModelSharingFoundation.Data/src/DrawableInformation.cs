using System.Drawing;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Contains drawable informmation about a reference object.
    /// </summary>
    public class DrawableInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DrawableInformation" /> class.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <param name="geometryType">Type of the geometry.</param>
        /// <param name="color">The color.</param>
        /// <param name="faceSideBinding">Dictates if the faces must be drawn and in which sides from their surface they are drawn.</param>
        /// <param name="layerName">Name of the layer.</param>
        public DrawableInformation(ReferenceObject referenceObject, DrawableGeometryType geometryType, Color color, FaceSideBinding faceSideBinding, string layerName)
        {
            // No argument is null-checked, so the reference object and the layer name may be null.
            // All values are fixed after construction.
            this.ReferenceObject = referenceObject;
            this.GeometryType = geometryType;
            this.Color = color;
            // The binding is stored only here. Whether faces are drawn, and on which sides, is
            // decided by whoever reads it.
            this.FaceSideBinding = faceSideBinding;
            this.LayerName = layerName;
        }

        /// <summary>
        /// Gets the reference object.
        /// </summary>
        /// <value>
        /// The reference object.
        /// </value>
        public ReferenceObject ReferenceObject { get; private set; }

        /// <summary>
        /// Gets the type of the geometry.
        /// </summary>
        /// <value>
        /// The type of the geometry.
        /// </value>
        public DrawableGeometryType GeometryType { get; private set; }

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public Color Color { get; private set; }

        /// <summary>
        /// Gets the face side binding.
        /// </summary>
        /// <value>
        /// The face side binding.
        /// </value>
        public FaceSideBinding FaceSideBinding { get; private set; }

        /// <summary>
        /// Gets the name of the layer.
        /// </summary>
        /// <value>
        /// The name of the layer.
        /// </value>
        public string LayerName { get; private set; }
    }
}
