/*
 * Supplies the author, modification time and name of Presentation primitives to consumers, which
 * pick this provider through CanProvideInfo.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.UserInterface.Properties;

namespace Tekla.Reviewer.UserInterface.Providers
{
    [Export(typeof(IPrimitiveInfoProvider))]
    public class PresentationInfoProvider : IPrimitiveInfoProvider
    {
        public bool CanProvideInfo(object item)
        {
            return item is Primitives.Presentation;
        }

        /// <summary>
        /// The getters cast directly, so an item that is not a Presentation throws
        /// InvalidCastException; call them only after CanProvideInfo returns true.
        /// </summary>
        public string GetAuthor(object item)
        {
            return ((Primitives.Presentation)item).UserName;
        }

        public DateTime GetModified(object item)
        {
            // A timestamp of kind Utc or Unspecified is converted to local time; one already of
            // kind Local is returned unchanged.
            return ((Primitives.Presentation)item).Timestamp.ToLocalTime();
        }

        public string GetName(object item)
        {
            return ((Primitives.Presentation)item).Name;
        }
    }
}
