/*
 * Records that one entity lies inside another.
 */
namespace Tekla.ModelSharingFoundation.Data.Analysis {
	public class IsInside {
		public IsInside(object containingEntity, object containedEntity) {
			ContainingEntity = containingEntity;
			ContainedEntity = containedEntity;
		}
		public object ContainedEntity { get; private set; }
		public object ContainingEntity { get; private set; }
		public override string ToString() {
			// The contained entity is printed first, although the constructor takes the containing
			// entity first.
			return string.Format("{0} is inside of {1} ", ContainedEntity, ContainingEntity);
		}
	}
}
