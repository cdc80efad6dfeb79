/*
 * Adds state queries, bulk operations and single-item operations to IVisualState<T>, built only
 * from its GetState method, its collection operations and its state collections.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public static class VisualStateExtensions
    {
        /// <summary>
        /// Returns false when GetState does not know the item, so for an unknown item both IsHidden
        /// and IsVisible return false; being hidden means the item is known and lacks the Visible
        /// flag.
        /// </summary>
        public static bool IsHidden<T>(this IVisualState<T> self, T item)
        {
            VisualState state;

            return self.GetState(item, out state) && !state.HasFlag(VisualState.Visible);
        }

        public static bool IsVisible<T>(this IVisualState<T> self, T item)
        {
            VisualState state;

            return self.GetState(item, out state) && state.HasFlag(VisualState.Visible);
        }

        /// <summary>
        /// Visibility is tested separately from this flag, so IsSelected can be true for an item
        /// that is also hidden.
        /// </summary>
        public static bool IsSelected<T>(this IVisualState<T> self, T item)
        {
            VisualState state;

            return self.GetState(item, out state) && state.HasFlag(VisualState.Selected);
        }

        public static bool IsHighlighted<T>(this IVisualState<T> self, T item)
        {
            VisualState state;

            return self.GetState(item, out state) && state.HasFlag(VisualState.Highlighted);
        }

        /// <summary>
        /// Each bulk operation passes the state's own opposite collection, so HideAll only passes
        /// items that are currently reported as visible.
        /// </summary>
        public static void HideAll<T>(this IVisualState<T> self)
        {
            self.Hide(self.Visible);
        }

        public static void UnhideAll<T>(this IVisualState<T> self)
        {
            self.Unhide(self.Hidden);
        }

        public static void SelectAll<T>(this IVisualState<T> self)
        {
            // SelectAll passes only unselected items, so items already selected are not passed
            // again.
            self.Select(self.Unselected);
        }

        public static void UnselectAll<T>(this IVisualState<T> self)
        {
            self.Unselect(self.Selected);
        }

        public static void HighlightAll<T>(this IVisualState<T> self)
        {
            self.Highlight(self.Unhighlighted);
        }

        public static void UnhighlightAll<T>(this IVisualState<T> self)
        {
            self.Unhighlight(self.Highlighted);
        }

        /// <summary>
        /// Single-item forms of the IVisualState operations.
        /// </summary>
        public static void Select<T>(this IVisualState<T> self, T item)
        {
            // Wraps the item in a one-element array; a null item becomes a null element of that
            // array, not a null collection.
            self.Select(new[] { item });
        }

        public static void Unselect<T>(this IVisualState<T> self, T item)
        {
            self.Unselect(new[] { item });
        }

        public static void ToggleSelected<T>(this IVisualState<T> self, T item)
        {
            // Toggle and replace rules are decided by the collection overload; this form only
            // forwards a one-element array.
            self.ToggleSelected(new[] { item });
        }

        public static void ReplaceSelected<T>(this IVisualState<T> self, T item)
        {
            self.ReplaceSelected(new[] { item });
        }

        public static void Highlight<T>(this IVisualState<T> self, T item)
        {
            self.Highlight(new[] { item });
        }

        public static void Unhighlight<T>(this IVisualState<T> self, T item)
        {
            self.Unhighlight(new[] { item });
        }

        public static void ReplaceHighlighted<T>(this IVisualState<T> self, T item)
        {
            // With a single item, ReplaceHighlighted receives a one-element array, and the
            // collection overload decides what happens to the items highlighted before.
            self.ReplaceHighlighted(new[] { item });
        }
    }
}
