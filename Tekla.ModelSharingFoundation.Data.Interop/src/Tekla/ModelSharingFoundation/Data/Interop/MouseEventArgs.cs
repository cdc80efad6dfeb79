using System;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Arguments for Mouse events
    /// </summary>
    public class MouseEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parameter">User defined parameter to refine
        /// the meaning of the event</param>
        /// <param name="mousePosition">Screen position of mouse pointer</param>
        /// <param name="viewSize">Size of client area</param>
        public MouseEventArgs(int parameter, Vector2 mousePosition, Vector2 viewSize)
        {
            // Stored as given. The constructor does not check the position against the view size.
            _parameter = parameter;
            _mousePosition = mousePosition;
            // The view size comes with the event so that handlers can relate the pointer position
            // to the size of the client area.
            _viewSize = viewSize;
        }

        /// <summary>
        /// Gets user define parameter.
        /// </summary>
        public int Parameter
        {
            get { return _parameter; }
        }

        /// <summary>
        /// Gets screen position of mouse pointer.
        /// </summary>
        public Vector2 MousePosition
        {
            get { return _mousePosition; }
        }

        /// <summary>
        /// Gets size of client area.
        /// </summary>
        public Vector2 ViewSize
        {
            get { return _viewSize; }
        }

        //===============================================================//
        // Data

        private int _parameter;
        private Vector2 _mousePosition;
        private Vector2 _viewSize;
    }
}
