using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <summary>
    /// A view binding for graphics.
    /// </summary>
    public class ViewBinding
    {
        /// <summary>
        /// Internal constructor for a view binding.
        /// </summary>
        /// <param name="viewBinding">Native view binding that is needed in internal operations for opening a graphics view</param>
        internal ViewBinding(Data.Interop.ViewBinding viewBinding)
        {
            // The native binding is kept as given; this wrapper adds no state of its own and is
            // only created from inside the assembly.
            InternalBinding = viewBinding;
        }

        /// <summary>
        /// Native view binding
        /// </summary>
        public Data.Interop.ViewBinding InternalBinding { get; private set; }
    }
}
