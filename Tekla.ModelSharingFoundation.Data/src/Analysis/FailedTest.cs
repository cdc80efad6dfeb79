/*
 * Records a failed test between two entities, with its reason and a separate list holding the
 * given segments.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Analysis {
	public class FailedTest {
		public FailedTest(object firstEntity, object secondEntity, string reason, IEnumerable<Segment3> segments) {
			FirstEntity = firstEntity;
			SecondEntity = secondEntity;
			Reason = reason;
			// Copying into a new list keeps Segments non-null, and it is empty when segments is
			// null.
			Segments = new List<Segment3>();
			if(segments != null) {
				foreach(Segment3 segment in segments) {
					Segments.Add(segment);
				}
			}
		}
		public object FirstEntity { get; private set; }
		public object SecondEntity { get; private set;}
		public string Reason { get; private set; }
		public List<Segment3> Segments { get; private set; }

		public override string ToString() {
			// Only the two entities appear here; Reason and Segments are not included.
			return string.Format("Test between {0} and {1} failed", FirstEntity, SecondEntity);
		}

	}
}
