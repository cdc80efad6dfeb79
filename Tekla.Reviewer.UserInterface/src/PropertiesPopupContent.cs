/*
 * A WPF control whose data context follows its visibility: while hidden it holds none, and once
 * shown it takes the one inherited from its parent again.
 */
namespace Tekla.Reviewer.UserInterface
{
    using System.Windows;
    using System.Windows.Controls;

    public class PropertiesPopupContent : Control
    {
        static PropertiesPopupContent()
        {
            // Makes the control look up a style keyed by its own type instead of the base
            // Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesPopupContent), new FrameworkPropertyMetadata(typeof(PropertiesPopupContent)));
        }

        public PropertiesPopupContent()
        {
            IsVisibleChanged += (s, e) =>
                                    {
                                        if (Equals(e.NewValue, false))
                                        {
                                            DataContext = null;
                                        }
                                        else
                                        {
                                            // Removing the local null, rather than setting a
                                            // value, lets the data context inherit from the parent
                                            // again.
                                            ClearValue(DataContextProperty);
                                        }
                                    };
        }
    }
}
