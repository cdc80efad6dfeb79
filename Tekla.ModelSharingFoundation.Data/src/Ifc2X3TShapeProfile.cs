/*
 * Describes a T-shaped extruded profile by depth, flange width, web and flange thickness, fillet
 * radius, flange and web edge radii, and web and flange slopes. The constructor stores these as
 * given and passes placement, extrusion and name to Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3TShapeProfile : Ifc2X3Profile
	{
		/// <summary>
		/// The nine shape values follow the five base arguments in a fixed order and all share one
		/// type, so swapping two of them compiles without complaint.
		/// </summary>
		public Ifc2X3TShapeProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure depth, LengthMeasure flangeWidth, LengthMeasure webThickness, LengthMeasure flangeThickness, LengthMeasure filletRadius,
		LengthMeasure flangeEdgeRadius, LengthMeasure webEdgeRadius, LengthMeasure webSlope, LengthMeasure flangeSlope)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Depth = depth;
			this.FlangeWidth = flangeWidth;
			this.WebThickness = webThickness;
			this.FlangeThickness = flangeThickness;
			this.FilletRadius = filletRadius;
			this.FlangeEdgeRadius = flangeEdgeRadius;
			this.WebEdgeRadius = webEdgeRadius;
			this.WebSlope = webSlope;
			this.FlangeSlope = flangeSlope;
		}

		public LengthMeasure Depth { get; private set; }
		public LengthMeasure FlangeWidth { get; private set; }
		public LengthMeasure WebThickness { get; private set; }
		public LengthMeasure FlangeThickness { get; private set; }
		public LengthMeasure FilletRadius { get; private set; }
		public LengthMeasure FlangeEdgeRadius { get; private set; }
		public LengthMeasure WebEdgeRadius { get; private set; }
		public LengthMeasure WebSlope { get; private set; }
		public LengthMeasure FlangeSlope { get; private set; }
	}
}
