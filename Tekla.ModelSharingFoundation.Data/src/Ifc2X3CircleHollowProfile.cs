/*
 * Describes a hollow circular extruded profile by its radius and wall thickness. The constructor
 * stores both and passes placement, extrusion and name to Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3CircleHollowProfile : Ifc2X3Profile
	{
		public Ifc2X3CircleHollowProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure radius, LengthMeasure wallThickness)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Radius = radius;
			this.WallThickness = wallThickness;
		}

		public LengthMeasure Radius { get; private set; }

		public LengthMeasure WallThickness { get; private set; }
	}
}
