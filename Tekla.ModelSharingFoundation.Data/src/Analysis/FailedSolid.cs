/*
 * Records an object whose solid could not be created, along with a reason string and any segments
 * supplied.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Analysis {
	public class FailedSolid {
		public FailedSolid(object failedSolid, string reason, IEnumerable<Segment3> segments) {
			ObjectHavingTheSolid = failedSolid;
			Reason = reason;
			// A null segments argument leaves this list empty instead of null.
			Segments = new List<Segment3>();
			if(segments != null) {
				foreach(Segment3 segment in segments) {
					Segments.Add(segment);
				}
			}
		}
		public object ObjectHavingTheSolid { get; private set; }
		public List<Segment3> Segments { get; private set; }
		public string Reason { get; private set; }
		public override string ToString() {
			// Reason is left out of this text, so callers must read the Reason property for it.
			return string.Format("Creating solid for {0} failed", ObjectHavingTheSolid);
		}
	}
}
