/*
 * Describes an I-shaped extruded profile by overall width and depth, web and flange thickness and
 * fillet radius. The shared placement, extrusion and name are forwarded to Ifc2X3Profile.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3IShapeProfile : Ifc2X3Profile
	{
		public Ifc2X3IShapeProfile(PositionVector origin, UnitVector referenceAxis, DirectionVector extrusionDirection, LengthMeasure extrusionLength, string profileName, 
		LengthMeasure overallWidth, LengthMeasure overallDepth, LengthMeasure webThickness, LengthMeasure flangeThickness, LengthMeasure filletRadius)
			: base(origin, referenceAxis, extrusionDirection, extrusionLength, profileName)
		{
			this.OverallWidth = overallWidth;
			this.OverallDepth = overallDepth;
			this.WebThickness = webThickness;
			this.FlangeThickness = flangeThickness;
			this.FilletRadius = filletRadius;
		}

		/// <summary>
		/// The constructor stores the values as passed, so any consistency between the thicknesses
		/// and the overall sizes is up to the caller.
		/// </summary>
		public LengthMeasure OverallWidth { get; private set; }
		public LengthMeasure OverallDepth { get; private set; }
		public LengthMeasure WebThickness { get; private set; }
		public LengthMeasure FlangeThickness { get; private set; }
		public LengthMeasure FilletRadius { get; private set; }
	}
}
