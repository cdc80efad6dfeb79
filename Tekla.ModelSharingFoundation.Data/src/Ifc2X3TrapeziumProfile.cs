namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Data object for trapezium profile from IFC file.
    /// </summary>
    public class Ifc2X3TrapeziumProfile : Ifc2X3Profile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ifc2X3TrapeziumProfile" /> class.
        /// </summary>
        /// <param name="origin">The origin of the face.</param>
        /// <param name="referenceAxis">The reference axis of the face.</param>
        /// <param name="extrusionDirection">The extrusion direction vector.</param>
        /// <param name="extrusionLength">The extrusion length.</param>
        /// <param name="bottomDimensionX">The bottom dimension in x direction.</param>
        /// <param name="topDimensionX">The top dimension in x direction.</param>
        /// <param name="dimensionY">The extract dimension.</param>
        /// <param name="topOffsetX">The top offset in x direction.</param>
        public Ifc2X3TrapeziumProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength,
                                      string profileName, LengthMeasure bottomDimensionX, LengthMeasure topDimensionX, LengthMeasure dimensionY, LengthMeasure topOffsetX)
            : base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
        {
            // All four sizes share one type, so a swapped bottom and top width compiles unnoticed.
            // No value is checked for sign or against the others.
            this.BottomDimensionX = bottomDimensionX;
            this.TopDimensionX = topDimensionX;
            this.DimensionY = dimensionY;
            this.TopOffsetX = topOffsetX;
        }

        /// <summary>
        /// Gets the bottom dimension in x direction.
        /// </summary>
        /// <value>
        /// The bottom dimension in x direction.
        /// </value>
        public LengthMeasure BottomDimensionX { get; private set; }

        /// <summary>
        /// Gets the top dimension in x direction.
        /// </summary>
        /// <value>
        /// The top dimension in x direction.
        /// </value>
        public LengthMeasure TopDimensionX { get; private set; }

        /// <summary>
        /// Gets the extract dimension.
        /// </summary>
        /// <value>
        /// The dimension in y direction.
        /// </value>
        public LengthMeasure DimensionY { get; private set; }

        /// <summary>
        /// Gets the top offset in x direction.
        /// </summary>
        /// <value>
        /// The top offset in x direction.
        /// </value>
        public LengthMeasure TopOffsetX { get; private set; }
    }
}
