/*
 * Chooses a DataTemplate by scanning DataTemplateDefinitions, which XAML fills as element content,
 * for the first entry whose Type equals the item's exact runtime type, so entries for base classes
 * or interfaces never match a derived item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Tekla.WPF.Selectors {
    [ContentProperty("DataTemplateDefinitions")]
    public class TypeDataTemplateSelector : DataTemplateSelector {
        public TypeDataTemplateSelector() {
            DataTemplateDefinitions = new List<DataTemplateDefinition>();
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // A non-null item with no matching entry yields null; only a null item reaches the
            // base selector.
            if(item != null)
                return
                    (from i in DataTemplateDefinitions
                     where i.Type == item.GetType()
                     select i.DataTemplate).FirstOrDefault();

            return base.SelectTemplate(item, container);
        }

        public List<DataTemplateDefinition> DataTemplateDefinitions {
            get;
            private set;
        }
    }
}
