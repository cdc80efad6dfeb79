using System;
using System.Windows;
using System.Windows.Input;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    /// <summary>
    /// Touch or tool contact in workspace coordinates; equality uses the identifier and position
    /// but not the contact type.
    /// </summary>
    public class TouchPoint : IEquatable<TouchPoint>
    {
        #region Statics

        /// <summary>
        /// Converts a WPF touch point to a touch point of this type.
        /// </summary>
        /// <param name="touchPoint"></param>
        /// <returns></returns>
        public static implicit operator TouchPoint(System.Windows.Input.TouchPoint touchPoint)
        {
            // Type is not set here, so a converted WPF point keeps the enum's default value rather
            // than the constructor's Touch default.
            return new TouchPoint
                       {
                           Position = touchPoint.Position,
                           Identifier = touchPoint.TouchDevice.Id
                       };
        }

        #endregion
        #region Ctor's

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchPoint"/> class.
        /// </summary>
        private TouchPoint()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchPoint"/> class.
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="position"></param>
        /// <param name="type">Type of the contact</param>
        public TouchPoint(int identifier, Point position, ContactType type = ContactType.Touch)
        {
            Identifier = identifier;
            Position = position;
            Type = type;
        }

        #endregion

        #region Properties

        /// <summary>
        /// <see cref="TouchDevice.Id"/>
        /// </summary>
        public int Identifier { get; private set; }

        /// <summary>
        /// Gets the position of the touch point.
        /// </summary>
        public Point Position { get; private set; }

        /// <summary>
        /// Not compared in Equals, so a touch and a tool contact with the same identifier and
        /// position are equal.
        /// </summary>
        public ContactType Type { get; private set; }

        #endregion

        #region IEquatable<TouchPoint> Members

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">object instance.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise false.
        /// </returns>
        public bool Equals(TouchPoint other)
        {
            // GetHashCode and Equals(object) are not overridden, so hash-based collections still
            // compare these by reference.
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (Identifier != other.Identifier)
            {
                return false;
            }

            return Position.Equals(other.Position);
        }

        #endregion
    }
}
