using System;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Wpf
{
    /// <summary>
    /// Event arguments used in ViewControlDX MouseClick events
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="mousePosition"></param>
        /// <param name="viewSize"></param>
        public MouseEventArgs(Int32 parameter, Vector2 mousePosition, Vector2 viewSize)
        {
            Parameter = parameter;
            MousePosition = mousePosition;
            ViewSize = viewSize;
        }

        /// <summary>
        /// Viewport size in view coordinates
        /// </summary>
        public Vector2 ViewSize { get; private set; }
        /// <summary>
        /// Mouse click position in view coordinates
        /// </summary>
        public Vector2 MousePosition { get; private set; }
        /// <summary>
        /// Selected part parameter
        /// </summary>
        public Int32 Parameter { get; private set; }
    }
}
