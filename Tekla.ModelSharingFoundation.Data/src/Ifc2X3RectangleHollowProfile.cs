/*
 * Describes a hollow rectangular extruded profile by its X and Y dimensions, wall thickness and
 * inner and outer fillet radii. Placement, extrusion and name are forwarded to Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3RectangleHollowProfile : Ifc2X3Profile
	{
		public Ifc2X3RectangleHollowProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure dimensionX, LengthMeasure dimensionY, LengthMeasure wallThickness, LengthMeasure innerFilletRadius, LengthMeasure outerFilletRadius)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.DimensionX = dimensionX;
			this.DimensionY = dimensionY;
			this.WallThickness = wallThickness;
			this.InnerFilletRadius = innerFilletRadius;
			this.OuterFilletRadius = outerFilletRadius;
		}

		/// <summary>
		/// DimensionX and DimensionY are kept as passed; the constructor does not compare them with
		/// WallThickness.
		/// </summary>
		public LengthMeasure DimensionX { get; private set; }
		public LengthMeasure DimensionY { get; private set; }
		public LengthMeasure WallThickness { get; private set; }
		public LengthMeasure InnerFilletRadius { get; private set; }
		public LengthMeasure OuterFilletRadius { get; private set; }
	}
}
