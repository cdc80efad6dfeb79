/*
 * Pairs two entities that match exactly; string.Format renders each one, and a null entity prints
 * as empty text.
 */
namespace Tekla.ModelSharingFoundation.Data.Analysis {
	public class ExactMatch {
		public ExactMatch(object firstEntity, object secondEntity) {
			FirstEntity = firstEntity;
			SecondEntity = secondEntity;
		}
		public object FirstEntity { get; private set; }
		public object SecondEntity { get; private set; }
		public override string ToString() {
			return string.Format("{0} is exatch match to {1} ", FirstEntity, SecondEntity);
		}
	}
}
