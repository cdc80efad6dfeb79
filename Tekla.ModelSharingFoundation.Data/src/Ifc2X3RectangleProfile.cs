/*
 * Describes a solid rectangular extruded profile by its X and Y dimensions, with the shared
 * placement, extrusion direction, length and name kept by Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3RectangleProfile : Ifc2X3Profile
	{
		public Ifc2X3RectangleProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure dimensionX, LengthMeasure dimensionY)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.DimensionX = dimensionX;
			this.DimensionY = dimensionY;
		}

		public LengthMeasure DimensionX { get; private set; }
		public LengthMeasure DimensionY { get; private set; }
	}
}
