/*
 * Base for the shape profile classes. It holds the placement origin, reference axis, extrusion
 * direction and length, and the profile name, which each subclass forwards through this
 * constructor before adding its own dimensions.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3Profile
	{
		public Ifc2X3Profile(PositionVector origin, UnitVector referenceAxis, 
            DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName)
		{
			this.Origin = origin;
            this.ReferenceAxis = referenceAxis;
            this.ExtrusionDirection = extrusionDirection;
			this.ExtrusionLength = extrusionLength;
			this.ProfileName = profileName;
		}

        public PositionVector Origin { get; private set; }
        public UnitVector ReferenceAxis { get; private set; }
        public DirectionVector ExtrusionDirection { get; private set; }
        public LengthMeasure ExtrusionLength { get; private set; }

        public string ProfileName { get; private set; }
	}
}
