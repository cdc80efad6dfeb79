/*
 * Describes an extruded profile whose cross-section is a free-form closed Contour2 outline, added
 * to the placement and extrusion data held by Ifc2X3Profile.
 */
using Tekla.Common.Geometry.Topology;

namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3ArbitraryClosedProfile : Ifc2X3Profile
	{
		public Ifc2X3ArbitraryClosedProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName, 
		Contour2 contour)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Contour = contour;
		}

		public Contour2 Contour { get; private set; }
	}
}
