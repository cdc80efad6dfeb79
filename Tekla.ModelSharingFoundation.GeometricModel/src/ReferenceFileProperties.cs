using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    using System.Diagnostics.CodeAnalysis;

    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    ///     Class that contains the properties of a reference file that has to be set in App.
    /// </summary>
    public class ReferenceFileProperties
    {
        /// <summary>
        /// Owned copy of the materials passed to the constructor, so later changes to the caller's
        /// sequence do not reach it.
        /// </summary>
        private readonly Dictionary<ReferenceObject, Material> materialsByReferenceObject;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReferenceFileProperties" /> class.
        /// </summary>
        /// <param name="transform">The transform.</param>
        /// <param name="disabledLayers">The disabled layers.</param>
        /// <param name="materials">The materials.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3", Justification = "Validation is done by ReferenceFileObjectProperties.AddReferenceObjectMaterialProperties")]
        public ReferenceFileProperties(AffineTransform3 transform, IEnumerable<string> disabledLayers, IEnumerable<KeyValuePair<ReferenceObject, Material>> materials)
        {
            // The transform and the disabled layers are stored as given, not copied, so a caller
            // who keeps the disabled-layer sequence can still change what this property returns.
            this.Transform = transform;
            this.DisabledLayers = disabledLayers;
            this.materialsByReferenceObject = new Dictionary<ReferenceObject, Material>();
            // A null materials argument gives an empty map instead of an error.
            if (materials != null)
            {
                foreach (var pair in materials)
                {
                    // Dictionary.Add throws when the same reference object appears twice in the
                    // materials.
                    this.materialsByReferenceObject.Add(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        ///     Gets the transformation matrix from real space to the space of the reference model.
        /// </summary>
        /// <value>
        ///     The transform.
        /// </value>
        public AffineTransform3 Transform { get; private set; }

        /// <summary>
        ///     Gets the disabled layers. Disabled layers are layers whose information will not be accessible through the Model
        ///     Sharing interface.
        /// </summary>
        /// <value>
        ///     The disabled layers.
        /// </value>
        public IEnumerable<string> DisabledLayers { get; private set; }

        /// <summary>
        ///     Gets the materials by reference object.
        /// </summary>
        /// <value>
        ///     The materials by reference object.
        /// </value>
        public IDictionary<ReferenceObject, Material> MaterialsByReferenceObject
        {
            get { return this.materialsByReferenceObject; }
        }
    }
}
