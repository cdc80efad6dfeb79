namespace Tekla.Reviewer.UserInterface.Converters {
    using System;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Windows.Data;
    using Tekla.Common.Geometry;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.UserInterface.Contracts;

    /// <summary>
    /// Tells whether the rotation has been modified by the user. Such changes cannot be detected, so the result is always false.
    /// </summary>
    [Export(typeof(ConvertModelFileToIsModifiedRotation))]
    class ConvertModelFileToIsModifiedRotation : IValueConverter {
        /// <summary>
        /// Always false, whatever the value or target type.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return false;
        }

        /// <summary>
        /// One-way only; pushing a value back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
