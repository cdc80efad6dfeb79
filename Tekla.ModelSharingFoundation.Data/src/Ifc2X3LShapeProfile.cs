/*
 * Describes an L-shaped extruded profile by depth, width, thickness, fillet and edge radii and leg
 * slope. The shared placement, extrusion and name are passed to Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3LShapeProfile : Ifc2X3Profile
	{
		public Ifc2X3LShapeProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure depth, LengthMeasure width, LengthMeasure thickness, LengthMeasure filletRadius, LengthMeasure edgeRadius, LengthMeasure legSlope)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Depth = depth;
			this.Width = width;
			this.Thickness = thickness;
			this.FilletRadius = filletRadius;
			this.EdgeRadius = edgeRadius;
			this.LegSlope = legSlope;
		}

		/// <summary>
		/// LegSlope is typed as a LengthMeasure like the other members, so its ToString prints it
		/// with an mm suffix.
		/// </summary>
		public LengthMeasure Depth { get; private set; }
		public LengthMeasure Width { get; private set; }
		public LengthMeasure Thickness { get; private set; }
		public LengthMeasure FilletRadius { get; private set; }
		public LengthMeasure EdgeRadius { get; private set; }
		public LengthMeasure LegSlope { get; private set; }
	}
}
