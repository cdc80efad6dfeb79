/*
 * Holds one grid axis: its tag, its Ifc2X3GridAxisType and an untyped geometry object that callers
 * must cast to whatever was stored.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3GridAxis
	{
		public Ifc2X3GridAxis(string axisTag, Ifc2X3GridAxisType axisType, object axisGeometry)
		{
			this.AxisTag = axisTag;
			this.AxisType = axisType;
			this.AxisGeometry = axisGeometry;
		}

		public string AxisTag { get; private set; }
		public Ifc2X3GridAxisType AxisType { get; private set; }
		public object AxisGeometry { get; private set; }
	}
}
