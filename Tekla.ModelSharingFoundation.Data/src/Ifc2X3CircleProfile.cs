/*
 * Describes a solid circular extruded profile by a single radius, with placement, extrusion and
 * name held by the Ifc2X3Profile base.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3CircleProfile : Ifc2X3Profile
	{
		public Ifc2X3CircleProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName,
		LengthMeasure radius)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Radius = radius;
		}

		public LengthMeasure Radius { get; private set; }
	}
}
