/*
 * Records a clash between two entities along with the segments passed in, and renders a text
 * naming both.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data.Analysis;

namespace Tekla.ModelSharingFoundation.Data.Analysis {
	public class ComplexClash {
		public ComplexClash(object firstEntity, object secondEntity, IEnumerable<Segment3> segments) {
			FirstEntity = firstEntity;
			SecondEntity = secondEntity;
			// The list is created even when segments is null, so Segments is never null; null
			// input just leaves it empty.
			Segments = new List<Segment3>();
			if(segments != null) {
				foreach(Segment3 segment in segments) {
					Segments.Add(segment);
				}
			}
		}
		public object FirstEntity { get; private set; }
		public object SecondEntity { get; private set; }
		public List<Segment3> Segments { get; private set; }
		public override string ToString() {
			return string.Format("Complex clash between {0} and {1}", FirstEntity, SecondEntity);
		}
	}
}
