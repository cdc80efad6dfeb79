/*
 * Exported through MEF so item lists can show a NamedPrimitive's name and modified time.
 */
using System.ComponentModel.Composition;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.Contracts;

namespace Tekla.Reviewer.UserInterface.Providers
{
    [Export(typeof(IPrimitiveInfoProvider))]
    internal class NamedPrimitiveInfoProvider : IPrimitiveInfoProvider
    {
        public bool CanProvideInfo(object item)
        {
            return item is NamedPrimitive;
        }

        /// <summary>
        /// Callers must check CanProvideInfo first, since these casts throw for other items; the
        /// timestamp is shown in local time.
        /// </summary>
        public System.DateTime GetModified(object item)
        {
            return ((Primitive)item).Timestamp.ToLocalTime();
        }

        public string GetName(object item)
        {
            return ((NamedPrimitive)item).Name;
        }
    }
}
