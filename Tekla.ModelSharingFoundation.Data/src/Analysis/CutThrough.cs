/*
 * Records that one entity cuts through another, keeping its own list of the given segments and a
 * text of the form "A cuts through B".
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Analysis {
	public class CutThrough {
		public CutThrough(object entityThatCuts, object entityThatIsCut, IEnumerable<Segment3> segments) {
			EntityThatCuts = entityThatCuts;
			EntityThatIsIsCut = entityThatIsCut;
			// The input is enumerated once into this new list; a null sequence yields an empty
			// list rather than null.
			Segments = new List<Segment3>();
			if(segments != null) {
				foreach(Segment3 segment in segments) {
					Segments.Add(segment);
				}
			}
		}
		public object EntityThatCuts { get; private set; }
		public object EntityThatIsIsCut { get; private set; }
		public List<Segment3> Segments { get; private set; }
		public override string ToString() {
			return string.Format("{0} cuts through {1}", EntityThatCuts, EntityThatIsIsCut);
		}
	}
}
