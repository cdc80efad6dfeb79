namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Data object for asymmetric I-shaped profile from IFC file.
    /// </summary>
    public class Ifc2X3AsymmetricIShapeProfile : Ifc2X3Profile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Ifc2X3AsymmetricIShapeProfile" /> class.
        /// </summary>
        /// <param name="origin">The origin of the face.</param>
        /// <param name="referenceAxis">The reference axis of the face.</param>
        /// <param name="extrusionDirection">The extrusion direction vector.</param>
        /// <param name="extrusionLength">The extrusion length.</param>
        /// <param name="overallWidth">Width of the overall profile including flanges.</param>
        /// <param name="overallDepth">Depth of the overall profile including flanges.</param>
        /// <param name="webThickness">Thickness of the profile.</param>
        /// <param name="flangeThickness">Thickness of the flange.</param>
        /// <param name="filletRadius">Fillet radius.</param>
        /// <param name="topFlangeWidth">Width of the top flange.</param>
        /// <param name="topFlangeThickness">Thickness of the top flange. If zero, the flange has a constant thickness.</param>
        /// <param name="topFlangeFilletRadius">Fillet radius at the edge of the top flange.</param>
        public Ifc2X3AsymmetricIShapeProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength,
                                             string profileName, LengthMeasure overallWidth, LengthMeasure overallDepth, LengthMeasure webThickness,
                                             LengthMeasure flangeThickness, LengthMeasure filletRadius, LengthMeasure topFlangeWidth,
                                             LengthMeasure topFlangeThickness, LengthMeasure topFlangeFilletRadius)
            : base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
        {
            // The base constructor stores origin, axes, extrusion and profile name. All eight
            // dimensions are the same LengthMeasure type, so swapped arguments still compile. They
            // are stored as read, with no check that the web fits inside the overall width.
            this.OverallWidth = overallWidth;
            this.OverallDepth = overallDepth;
            this.WebThickness = webThickness;
            this.FlangeThickness = flangeThickness;
            this.FilletRadius = filletRadius;
            // The top flange width is kept apart from OverallWidth and is not compared with it.
            this.TopFlangeWidth = topFlangeWidth;
            // A zero top flange thickness is stored as zero; reading it as constant thickness is
            // left to the consumer of this data.
            this.TopFlangeThickness = topFlangeThickness;
            this.TopFlangeFilletRadius = topFlangeFilletRadius;
        }

        /// <summary>
        /// Gets the width of the overall profile including flanges.
        /// </summary>
        /// <value>
        /// The width of the overall profile including flanges.
        /// </value>
        public LengthMeasure OverallWidth { get; private set; }

        /// <summary>
        /// Gets the depth of the overall profile including flanges.
        /// </summary>
        /// <value>
        /// The depth of the overall profile including flanges.
        /// </value>
        public LengthMeasure OverallDepth { get; private set; }

        /// <summary>
        /// Gets the thickness of the profile.
        /// </summary>
        /// <value>
        /// The thickness of the profile.
        /// </value>
        public LengthMeasure WebThickness { get; private set; }

        /// <summary>
        /// Gets the thickness of the flange.
        /// </summary>
        /// <value>
        /// The thickness of the flange.
        /// </value>
        public LengthMeasure FlangeThickness { get; private set; }

        /// <summary>
        /// Gets the fillet radius.
        /// </summary>
        /// <value>
        /// The fillet radius.
        /// </value>
        public LengthMeasure FilletRadius { get; private set; }

        /// <summary>
        /// Gets the width of the top flange.
        /// </summary>
        /// <value>
        /// The width of the top flange.
        /// </value>
        public LengthMeasure TopFlangeWidth { get; private set; }

        /// <summary>
        /// Gets the thickness of the top flange. If zero, the flange has a constant thickness.
        /// </summary>
        /// <value>
        /// The thickness of the top flange.
        /// </value>
        public LengthMeasure TopFlangeThickness { get; private set; }

        /// <summary>
        /// Gets the fillet radius at the edge of the top flange.
        /// </summary>
        /// <value>
        /// The fillet radius at the edge of the top flange.
        /// </value>
        public LengthMeasure TopFlangeFilletRadius { get; private set; }
    }
}
