/*
 * Describes a Z-shaped extruded profile by depth, flange width, web and flange thickness, and
 * fillet and edge radii, with the shared placement, extrusion and name kept by Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3ZShapeProfile : Ifc2X3Profile
	{
		public Ifc2X3ZShapeProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure depth, LengthMeasure flangeWidth, LengthMeasure webThickness, LengthMeasure flangeThickness, LengthMeasure filletRadius,
		LengthMeasure edgeRadius)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Depth = depth;
			this.FlangeWidth = flangeWidth;
			this.WebThickness = webThickness;
			this.FlangeThickness = flangeThickness;
			this.FilletRadius = filletRadius;
			this.EdgeRadius = edgeRadius;
		}

		/// <summary>
		/// Unlike the U and T shapes there is no slope member here, and all six sizes are stored
		/// exactly as passed.
		/// </summary>
		public LengthMeasure Depth { get; private set; }
		public LengthMeasure FlangeWidth { get; private set; }
		public LengthMeasure WebThickness { get; private set; }
		public LengthMeasure FlangeThickness { get; private set; }
		public LengthMeasure FilletRadius { get; private set; }
		public LengthMeasure EdgeRadius { get; private set; }
	}
}
