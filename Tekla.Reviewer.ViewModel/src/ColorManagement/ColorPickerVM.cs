using System.Collections.Generic;

namespace Tekla.Reviewer.ViewModel.ColorManagement
{
    /// <summary>
    /// The colour picker of a list row: the palette, the colour the objects have without a custom
    /// one, and the colour they show now; each entry carries the objects it colours.
    /// </summary>
    public class ColorPickerVM : Tekla.BIM.Toolkit.BindingSource
    {
        public ColorPickerVM(IEnumerable<ColorItem> colors, ColorItem defaultColor, ColorItem currentColor)
        {
            Colors = colors;
            DefaultColor = defaultColor;
            CurrentColor = currentColor;
        }

        public IEnumerable<ColorItem> Colors { get; private set; }

        public ColorItem DefaultColor { get; private set; }

        public ColorItem CurrentColor { get; private set; }
    }
}
