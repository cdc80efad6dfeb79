/*
 * Shows search terms as an ItemsControl and handles RemoveItemCommand, which item templates invoke
 * with a SearchTerm as the parameter. The command removes that term from the bound ItemsSource,
 * but only when that source is a mutable ICollection<SearchTerm>.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.Primitives;
using System.Windows.Input;

namespace Tekla.Reviewer.UserInterface
{
    public class SearchTermList : ItemsControl
    {
        private const string RemoveItemCommandName = "RemoveItemCommand";
        public static readonly ICommand RemoveItemCommand;

        static SearchTermList()
        {
            // A single shared routed command, created once per type.
            RemoveItemCommand = new RoutedCommand(RemoveItemCommandName, typeof(SearchTermList));
            // Makes WPF look up this control's default style by its own type instead of
            // ItemsControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTermList), new FrameworkPropertyMetadata(typeof(SearchTermList)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The binding is added on the control itself, so commands raised inside its template
            // route up to it.
            var deleteNavigationTarget = new CommandBinding(RemoveItemCommand, OnExecuteRemoveItem);
            CommandBindings.Add(deleteNavigationTarget);
        }

        private static void OnExecuteRemoveItem(object sender, ExecutedRoutedEventArgs e)
        {
            var searchTermList = sender as ItemsControl;
            if (searchTermList != null)
            {
                // Any other kind of ItemsSource leaves the command without effect.
                var items = searchTermList.ItemsSource as ICollection<SearchTerm>;
                if (items != null)
                {
                    items.Remove(e.Parameter as SearchTerm);
                }
            }
        }
    }
}
