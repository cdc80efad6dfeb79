/*
 * Mirrors the 3D view's visual state onto the model list. Selection and visibility changes, and
 * separately highlight changes, each recompute the state of every loaded model row and every group
 * row through the shared Update helper. Update raises ModelList.IsSynchronizing around the writes
 * and lowers it in finally, even when a setter throws. Events that carry no change of the relevant
 * kind are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.ViewModel.Models;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    public sealed partial class SynchronizeModelListWithViewport
    {
        /// <summary>
        /// A model row is selected when all its objects are, and shown when all are shown (hidden
        /// when none are, undecided otherwise); a group row sums up its loaded models the same way.
        /// </summary>
        private void OnViewportSelectedItemsChanged(object sender, EventArgs e)
        {
            var states = e as VisualStateChangedEventArgs<ReferenceObject>;
            if (states == null || !(states.Selected.Any() || states.Unselected.Any() || states.Hidden.Any() || states.Visible.Any()))
                return;

            var hidden = new HashSet<ReferenceObject>(Workspace.Objects.Hidden);
            var selected = new HashSet<ReferenceObject>(Workspace.Objects.Selected);
            Update(objects =>
                {
                    // Visibility has three states. For example, 4 objects with none hidden give
                    // true, all 4 hidden give false, and 1 hidden gives null.
                    bool? visible = objects.All(o => !hidden.Contains(o)) ? true : objects.All(hidden.Contains) ? false : (bool?)null;
                    return Tuple.Create(visible, objects.All(selected.Contains));
                },
                (item, state) => { item.IsVisible = state.Item1; item.IsSelected = state.Item2; },
                (group, members) =>
                {
                    group.IsVisible = members.All(i => i.IsVisible == true) ? true : members.All(i => i.IsVisible == false) ? false : (bool?)null;
                    // The Count check keeps a group with no loaded models from being selected,
                    // because All over an empty list is true. Visibility has no such check, so it
                    // comes out true for an empty group.
                    group.IsSelected = members.Count > 0 && members.All(i => i.IsSelected);
                });
        }

        private void OnViewportHighlightedItemsChanged(object sender, EventArgs e)
        {
            var states = e as VisualStateChangedEventArgs<ReferenceObject>;
            if (states == null || !(states.Highlighted.Any() || states.Unhighlighted.Any()))
                return;

            var highlighted = new HashSet<ReferenceObject>(Workspace.Objects.Highlighted);
            Update(objects => objects.All(highlighted.Contains),
                (item, state) => item.IsHighlighted = state,
                (group, members) => group.IsHighlighted = members.Count > 0 && members.All(i => i.IsHighlighted));
        }

        private void Update<TState>(Func<ICollection<ReferenceObject>, TState> getState, Action<ModelListItem, TState> setItem, Action<ModelListItemGroup, List<ModelListItem>> setGroup)
        {
            ModelList.IsSynchronizing = true;
            try
            {
                // Models with no objects are skipped, because All over an empty set would mark
                // them selected and highlighted. Their rows keep their earlier state.
                foreach (var item in ModelList.AllItems.Where(i => i.Model.IsLoaded() && i.Model.ReferenceObjects.Count > 0))
                    setItem(item, getState(item.Model.ReferenceObjects));
                // Groups are set after the items because setGroup reads the members' freshly
                // written flags.
                foreach (var group in ModelList.Groups)
                    setGroup(group, ModelList.GetItems(group.ModelGroup).Where(i => i.Model.IsLoaded()).ToList());
            }
            finally
            {
                ModelList.IsSynchronizing = false;
            }
        }
    }
}
