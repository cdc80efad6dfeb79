namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
    using System;
    using System.Windows;

    /// <summary>
    /// Current visual state of any entity.
    /// </summary>
    [Flags]
    public enum VisualState {
        /// <summary>
        /// Entity is hidden.
        /// </summary>
        Hidden = 0,

        /// <summary>
        /// Entity is visible.
        /// </summary>
        Visible = 1,

        /// <summary>
        /// Entity is highlighted.
        /// </summary>
        Highlighted = 1 << 2, // 4

        /// <summary>
        /// Entity is highlighted and visible.
        /// </summary>
        VisibleHighlighted = Visible | Highlighted, //5

        /// <summary>
        /// Entity is selected.
        /// </summary>
        Selected = 1 << 1, // 2

        /// <summary>
        /// Entity is selected and visible.
        /// </summary>
        VisibleSelected = Visible | Selected, //3

        /// <summary>
        /// Entity is highlighted and selected.
        /// </summary>
        HighlightedSelected = Highlighted | Selected, //6

        /// <summary>
        /// Entity is highlighted, selected and visible.
        /// </summary>
        VisibleHighlightedSelected = Visible | Highlighted | Selected //7
    }
}
