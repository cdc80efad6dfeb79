/*
 * Supplies display information for reference primitives. It is exported under both the general and
 * the reference-specific info contract, so both kinds of converters can find it. Callers must
 * check CanProvideInfo first, because each getter casts its argument directly.
 */
using System.ComponentModel.Composition;
using System.IO;

using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.Contracts;

namespace Tekla.Reviewer.UserInterface.Providers
{
    [Export(typeof(IPrimitiveInfoProvider))]
    [Export(typeof(IReferencePrimitiveInfoProvider))]
    class ReferencePrimitiveInfoProvider : IReferencePrimitiveInfoProvider
    {
        #region IPrimitiveInfoProvider Members

        public bool CanProvideInfo(object item)
        {
            return item is ReferencePrimitive;
        }

        public System.DateTime GetModified(object item)
        {
            // The primitive's timestamp is returned in local time.
            return ((Primitive)item).Timestamp.ToLocalTime();
        }

        public string GetName(object item)
        {
            var primitive = (ReferencePrimitive)item;
            return primitive.Name;
        }

        public string GetLocation(object item)
        {
            var primitive = (ReferencePrimitive)item;
            return primitive.Location;
        }

        public string GetExtension(object item)
        {
            var primitive = (ReferencePrimitive)item;
            return primitive.Extension;
        }

        #endregion

        #region IReferencePrimitiveInfoProvider Members

        public string GetFileName(object item)
        {
            var primitive = (ReferencePrimitive)item;
            // Keeps only the last path segment; for example, a location of C:\data\plan.dwg gives
            // plan.dwg.
            return Path.GetFileName(primitive.Location);
        }

        #endregion
    }
}
