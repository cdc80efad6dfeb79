namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Data object for rounded rectangle profile from IFC file.
    /// </summary>
    public class Ifc2X3RoundedRectangleProfile : Ifc2X3Profile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ifc2X3RoundedRectangleProfile" /> class.
        /// </summary>
        /// <param name="origin">The origin of the face.</param>
        /// <param name="referenceAxis">The reference axis of the face.</param>
        /// <param name="extrusionDirection">The extrusion direction vector.</param>
        /// <param name="extrusionLength">The extrusion length.</param>
        /// <param name="dimensionX">The extrusion dimension in x direction.</param>
        /// <param name="dimensionY">The extrusion dimension in y direction.</param>
        /// <param name="roundingRadius">Radius of the rounding.</param>
        public Ifc2X3RoundedRectangleProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength,
                                             string profileName, LengthMeasure dimensionX, LengthMeasure dimensionY, LengthMeasure roundingRadius)
            : base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
        {
            // All three sizes share one type, so swapped arguments still compile. The rounding
            // radius is not checked against half of either dimension.
            this.DimensionX = dimensionX;
            this.DimensionY = dimensionY;
            this.RoundingRadius = roundingRadius;
        }

        /// <summary>
        /// Gets the profile width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public LengthMeasure DimensionX { get; private set; }

        /// <summary>
        /// Gets the profile height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public LengthMeasure DimensionY { get; private set; }

        /// <summary>
        /// Gets the radius of the rounding.
        /// </summary>
        /// <value>
        /// The radius of the rounding.
        /// </value>
        public LengthMeasure RoundingRadius { get; private set; }
    }
}
