using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <summary>
    /// Pairs a material with its identifier; both are set once in the constructor and cannot be
    /// replaced from outside afterwards.
    /// </summary>
    internal class ReferenceObjectMaterial
    {
        public ReferenceObjectMaterial(Material material, ReferenceObjectMaterialId referenceObjectMaterialId)
        {
            this.Material = material;
            this.ReferenceObjectMaterialId = referenceObjectMaterialId;
        }

        /// <summary>
        /// Gets a <see cref="Material"/> object.
        /// </summary>
        public Material Material { get; private set; }

        /// <summary>
        /// Gets a <see cref="ReferenceObjectMaterialId"/> object.
        /// </summary>
        public ReferenceObjectMaterialId ReferenceObjectMaterialId { get; private set; }
    }
}
