using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Adds and removes adorners on an element's adorner layer; nothing happens when the element
    /// has no adorner layer yet.
    /// </summary>
    public static class AdornerExtensions
    {
        /// <summary>
        /// Adds the adorner unless the element already carries it.
        /// </summary>
        public static void TryAddAdorner(this UIElement element, Adorner adorner)
        {
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
                return;

            var adorners = layer.GetAdorners(element);
            if (adorners == null || !adorners.Contains(adorner))
                layer.Add(adorner);
        }

        public static void TryRemoveAdorners<TAdorner>(this UIElement element) where TAdorner : Adorner
        {
            var layer = AdornerLayer.GetAdornerLayer(element);
            var adorners = layer != null ? layer.GetAdorners(element) : null;
            if (adorners == null)
                return;

            foreach (var adorner in adorners.OfType<TAdorner>())
                layer.Remove(adorner);
        }
    }
}
