using System;
using System.Windows;

namespace Tekla.WPF.Selectors {
    /// <summary>
    /// Defines a data template for a given type.
    /// </summary>
    public class DataTemplateDefinition {
        public Type Type { get; set; }

        public DataTemplate DataTemplate { get; set; }
    }
}
