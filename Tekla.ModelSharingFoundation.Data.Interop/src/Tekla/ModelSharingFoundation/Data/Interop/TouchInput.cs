using System;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Simple structure for passing touch input
    /// </summary>
    public struct TouchInput
    {
        /// <summary>
        /// A plain value carrier. The fields are copied unchanged from the native touch data and
        /// are never checked or scaled.
        /// </summary>
        private int _id;
        private int _x;
        private int _y;
        private int _contactX;
        private int _contactY;
        /// <summary>
        /// A window handle is kept as an IntPtr. The struct never releases it.
        /// </summary>
        private IntPtr _source;
        private int _flags;
        /// <summary>
        /// ContactX and ContactY are meaningful only when Mask says they are present. Otherwise
        /// their values should not be relied on.
        /// </summary>
        private int _mask;
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="Id">ID number of touch contact</param>
        /// <param name="x">Unscaled horizontal screen coordinate</param>
        /// <param name="y">Unscaled vertical screen coordinate</param>
        /// <param name="contactX">Size of contact area in stylus units, horizontal</param>
        /// <param name="contactY">Size of contact area in stylus units, vertical</param>
        /// <param name="hSource">Handle of Window from which input came</param>
        /// <param name="flags">One of more TOUCHEVENTF_ constants describing this input</param>
        /// <param name="mask">A mask indicating which optional values are present, contactX and contactY</param>
        public TouchInput(int Id, int x, int y, int contactX, int contactY, IntPtr hSource, int flags, int mask)
        {
            // No checks are made: negative or zero sizes and unknown flag bits are stored as they
            // are.
            _id = Id;
            _x = x;
            _y = y;
            _contactX = contactX;
            _contactY = contactY;
            _source = hSource;
            _flags = flags;
            _mask = mask;
        }
        /// <summary>
        /// ID number of touch input contact
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1721:PropertyNamesShouldNotMatchGetMethods"),SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "id")]
        public int Id
        {
            get { return _id; }
        }
        /// <summary>
        /// Unscaled, horizontal, top-left based coordinate, in stylus units
        /// </summary>
        public int X
        {
            // The coordinate is in stylus units and has not been scaled to pixels, so callers must
            // convert it before comparing it with screen positions.
            get { return _x; }
        }
        /// <summary>
        /// Unscaled, vertical, top-left based coordinate, in stylus units
        /// </summary>
        public int Y
        {
            get { return _y; }
        }
        /// <summary>
        /// Horizontal contact size
        /// </summary>
        public int ContactX
        {
            get { return _contactX; }
        }
        /// <summary>
        /// Vertical contact size
        /// </summary>
        public int ContactY
        {
            get { return _contactY; }
        }

        /// <summary>
        /// Flags that describe this input
        /// </summary>
        public int Flags
        {
            // The value may combine several flag bits, so test individual bits rather than
            // comparing the whole value.
            get { return _flags; }
        }
        /// <summary>
        /// Mask indicating which optional fields are valid
        /// </summary>
        public int Mask
        {
            get { return _mask; }
        }

        /// <summary>
        /// Handle of Window from which input came
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1721:PropertyNamesShouldNotMatchGetMethods")]
        public IntPtr Source
        {
            get { return _source; }
        }
    }
}
