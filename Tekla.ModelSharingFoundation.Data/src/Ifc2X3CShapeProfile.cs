/*
 * Holds the dimensions of a C-shaped extruded profile: depth, width, wall thickness, girth and
 * internal fillet radius. These sit beside the shared placement and extrusion data, which the
 * constructor forwards to Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3CShapeProfile : Ifc2X3Profile
	{
		public Ifc2X3CShapeProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName, 
			LengthMeasure depth, LengthMeasure width, LengthMeasure wallThickness, LengthMeasure girth, LengthMeasure internalFilletRadius)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.Depth = depth;
			this.Width = width;
			this.WallThickness = wallThickness;
			this.Girth = girth;
			this.InternalFilletRadius = internalFilletRadius;
		}

		/// <summary>
		/// Each dimension is a LengthMeasure, so a plain double in millimetres converts into it
		/// implicitly.
		/// </summary>
		public LengthMeasure Depth { get; private set; }
		public LengthMeasure Width { get; private set; }
		public LengthMeasure WallThickness { get; private set; }
		public LengthMeasure Girth { get; private set; }
		public LengthMeasure InternalFilletRadius { get; private set; }
	}
}
