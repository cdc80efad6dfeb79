/*
 * Describes an elliptical extruded profile by its two semi-axis lengths, stored as given beside
 * the placement and extrusion data kept by Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3EllipseProfile : Ifc2X3Profile
	{
		public Ifc2X3EllipseProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName, 
		LengthMeasure semiAxis1, LengthMeasure semiAxis2)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.SemiAxis1 = semiAxis1;
			this.SemiAxis2 = semiAxis2;
		}

		public LengthMeasure SemiAxis1 { get; private set; }
		public LengthMeasure SemiAxis2 { get; private set; }
	}
}
