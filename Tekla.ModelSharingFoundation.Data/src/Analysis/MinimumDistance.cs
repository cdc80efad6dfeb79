using Tekla.Common.Geometry;
using Tekla.Common.Geometry.DataTypes;

namespace Tekla.ModelSharingFoundation.Data.Analysis {
	/// <summary>
	/// Holds the shortest segment found between two entities. Its ends and Extent give the closest
	/// points and the distance.
	/// </summary>
	public class MinimumDistance {
		public MinimumDistance(object firstEntity, object secondEntity, Segment3 minimumSegmentBetweenObject) {
			FirstEntity = firstEntity;
			SecondEntity = secondEntity;
			MinimumSegmentBetweenObject = minimumSegmentBetweenObject;
		}
		public object FirstEntity { get; private set; }
		public object SecondEntity { get; private set; }
		public Segment3 MinimumSegmentBetweenObject { get; private set; }
		public override string ToString() {
			// Placeholder {4}, the length, comes first in the text. The ends are wrapped in
			// PositionVector and the length (twice the half-length Extent) in LengthMeasure.
			return string.Format("Minimum distance is {4} between {0} and {1} is from {2} to {3}", FirstEntity, SecondEntity, new PositionVector(MinimumSegmentBetweenObject.NegativeEnd), new PositionVector(MinimumSegmentBetweenObject.PositiveEnd), new LengthMeasure(MinimumSegmentBetweenObject.Extent * 2));
		}
	}
}
