/*
 * Describes a U-shaped extruded profile by depth, flange width, web and flange thickness, fillet
 * and edge radii and flange slope. Placement, extrusion and name are forwarded to Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3UShapeProfile : Ifc2X3Profile
	{
		/// <summary>
		/// All seven shape arguments are LengthMeasure, so the compiler cannot catch two passed in
		/// the wrong order, and a plain double converts implicitly into each.
		/// </summary>
		public Ifc2X3UShapeProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure depth, LengthMeasure flangeWidth, LengthMeasure webThickness, LengthMeasure flangeThickness, LengthMeasure filletRadius,
		LengthMeasure edgeRadius, LengthMeasure flangeSlope)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Depth = depth;
			this.FlangeWidth = flangeWidth;
			this.WebThickness = webThickness;
			this.FlangeThickness = flangeThickness;
			this.FilletRadius = filletRadius;
			this.EdgeRadius = edgeRadius;
			this.FlangeSlope = flangeSlope;
		}

		public LengthMeasure Depth { get; private set; }
		public LengthMeasure FlangeWidth { get; private set; }
		public LengthMeasure WebThickness { get; private set; }
		public LengthMeasure FlangeThickness { get; private set; }
		public LengthMeasure FilletRadius { get; private set; }
		public LengthMeasure EdgeRadius { get; private set; }
		public LengthMeasure FlangeSlope { get; private set; }
	}
}
