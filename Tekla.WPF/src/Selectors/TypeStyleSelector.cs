using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Tekla.WPF.Selectors {
    /// <summary>
    /// Represents a selector that chooses a style based on the type of the object.
    /// </summary>
    [ContentProperty("StyleDefinitions")]
    public class TypeStyleSelector : StyleSelector {
        /// <summary>
        /// Initializes a new instance of the <see cref="TypeStyleSelector"/> class.
        /// </summary>
        public TypeStyleSelector() {
            // Created here because the setter is private. XAML content fills this list through the
            // ContentProperty attribute.
            this.StyleDefinitions = new List<StyleDefinition>();
        }

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="T:System.Windows.Style"/> based on custom logic.
        /// </summary>
        /// <param name="item">The content.</param>
        /// <param name="container">The element to which the style will be applied.</param>
        /// <returns>
        /// Returns an application-specific style to apply; otherwise, <see langword="null"/>.
        /// </returns>
        public override Style SelectStyle(object item, DependencyObject container) {
            // Compares the exact runtime type, so subclasses do not inherit a base type's style
            // and need their own entry. If a type is listed twice, the first definition wins.
            if(item != null)
                return
                    (from i in this.StyleDefinitions
                     where i.Type == item.GetType()
                     select i.Style).FirstOrDefault();

            // Only a null item reaches the base selector. An unmatched non-null item has already
            // returned null above.
            return base.SelectStyle(item, container);
        }

        /// <summary>
        /// Gets the styles definitions.
        /// </summary>
        /// <value>The style definitions.</value>
        public List<StyleDefinition> StyleDefinitions {
            get;
            private set;
        }
    }
}
