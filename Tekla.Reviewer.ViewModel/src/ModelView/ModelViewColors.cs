/*
 * Supplies a fixed palette, exposed through a single MEF export, from which the 3D view's
 * colouring options are taken.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;

namespace Tekla.Reviewer.ViewModel.ModelView
{
    /// <summary>
    /// The palette offered for colouring objects in the 3D view.
    /// </summary>
    [Export(typeof(ModelViewColors))]
    public sealed class ModelViewColors
    {
        /// <summary>
        /// Twelve fully opaque colours in a fixed order; because the array is static, every
        /// instance hands out the same set.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Color.FromArgb(255, 192, 0, 0), Color.FromArgb(255, 255, 128, 0), Color.FromArgb(255, 255, 214, 0),
            Color.FromArgb(255, 0, 160, 0), Color.FromArgb(255, 0, 176, 176), Color.FromArgb(255, 0, 96, 224),
            Color.FromArgb(255, 112, 48, 160), Color.FromArgb(255, 224, 96, 176), Color.FromArgb(255, 128, 96, 64),
            Color.FromArgb(255, 128, 128, 128), Color.FromArgb(255, 32, 32, 32), Color.FromArgb(255, 255, 255, 255)
        };

        /// <summary>
        /// Returns the static array itself, with no copy, so the order seen by callers is always
        /// the declared order.
        /// </summary>
        public IEnumerable<Color> Colors
        {
            get { return Palette; }
        }
    }
}
