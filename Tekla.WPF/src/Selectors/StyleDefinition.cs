using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Tekla.WPF.Selectors {
    /// <summary>
    /// Defines a style for a given type.
    /// </summary>
    public class StyleDefinition {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type Type { get; set; }

        /// <summary>
        /// Gets or sets the style.
        /// </summary>
        /// <value>The style.</value>
        public Style Style { get; set; }
    }
}
