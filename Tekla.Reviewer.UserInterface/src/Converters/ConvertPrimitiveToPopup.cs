/*
 * Turns a primitive into popup content. It asks each provider supplied through composition whether
 * it can handle the value, and passes the value to the first provider that says yes.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [Export(typeof(ConvertPrimitiveToPopup))]
    class ConvertPrimitiveToPopup : ConvertPrimitiveTo<UIElement>
    {
        [ImportMany(typeof(IPopupProvider))]
        public IEnumerable<IPopupProvider> PrimitivePopupProviders { get; set; }

        public override UIElement Convert(object value)
        {
            // With no accepting provider, or an empty provider set, the method returns null and no
            // popup is built.
            IPopupProvider provider = PrimitivePopupProviders.FirstOrDefault(i => i.CanProvidePopup(value));
            if (provider != null)
            {
                return provider.GetPopup(value);
            }
            return null;
        }
    }
}
