/*
 * Keeps the workspace's set of markups and keeps the view's attached markup entities in step with
 * each markup's visual state. Adding a markup records it, raises Changed and then applies a state.
 * State changes reach ModifyState, which hands non-visible states to the view's detach call and
 * sends visible ones to SetMarkupsState, where each markup's old entity is swapped for the one
 * matching the new state. The attachedMarkups map is shared by the attach, detach and lookup paths
 * and links entities attached here back to their markup. When the presentation style changes, the
 * current visible states are re-applied with the style's new entity states.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal sealed class WorkspaceMarkups : WorkspaceVisualState<IMarkup>, IWorkspaceMarkups
    {
        private readonly View view;
        private readonly IPresentationStyle presentationStyle;
        /// <summary>
        /// Every markup owned by this collection, whatever its state; enumeration, Count and
        /// Contains all read this set.
        /// </summary>
        private readonly HashSet<WorkspaceMarkup> markups = new HashSet<WorkspaceMarkup>();
        /// <summary>
        /// Maps each entity attached to the view through this class to its owning markup. It is
        /// filled and emptied by SetMarkupsState, passed to the view's detach calls, and read by
        /// GetMarkup.
        /// </summary>
        private readonly Dictionary<MarkupEntity, WorkspaceMarkup> attachedMarkups = new Dictionary<MarkupEntity, WorkspaceMarkup>();
        /// <summary>
        /// Caches one markup type per color, so markups of the same color share a type object and
        /// are batched together when SetMarkupsState groups by type.
        /// </summary>
        private readonly Dictionary<Color, MarkupEntityType> customTypes = new Dictionary<Color, MarkupEntityType>();

        public WorkspaceMarkups(View view, WorkspacePresentationStyle presentationStyle)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            if (presentationStyle == null)
                throw new ArgumentNullException("presentationStyle");

            this.view = view;
            this.presentationStyle = presentationStyle;

            // On a style change, only markups in the four visible states are re-sent, each group
            // with the style's current entity state; hidden markups are left untouched.
            presentationStyle.Changed += (param0, param1) =>
            {
                IEnumerable<MarkupEntity> normal = markups.Where(m => m.State.Equals(VisualState.Visible)).Select(m => m.GetMarkupEntity());
                IEnumerable<MarkupEntity> selected = markups.Where(m => m.State.Equals(VisualState.VisibleSelected)).Select(m => m.GetMarkupEntity());
                IEnumerable<MarkupEntity> highlighted = markups.Where(m => m.State.Equals(VisualState.VisibleHighlighted)).Select(m => m.GetMarkupEntity());
                IEnumerable<MarkupEntity> highlightedSelected = markups.Where(m => m.State.Equals(VisualState.VisibleHighlightedSelected)).Select(m => m.GetMarkupEntity());

                this.view.SetMarkupStates(normal, this.presentationStyle.NormalMarkups);
                this.view.SetMarkupStates(selected, this.presentationStyle.SelectedMarkups);
                this.view.SetMarkupStates(highlighted, this.presentationStyle.HighlightedMarkups);
                this.view.SetMarkupStates(highlightedSelected, this.presentationStyle.HighlightedSelectedMarkups);
            };
        }

        public void Clear()
        {
            // Detaches everything first, then empties the map, so no entity is left attached
            // without an owner.
            if (attachedMarkups.Count > 0)
            {
                view.DetachMarkupEntities(attachedMarkups.Select(m => m.Key), true);
                attachedMarkups.Clear();
            }

            if (markups.Any())
            {
                // Copied before the set is cleared, because the Changed event must still receive
                // the removed markups.
                var removedMarkups = markups.ToList();

                markups.Clear();

                RaiseChanged(null, null, removedMarkups);
            }
        }

        /// <summary>
        /// Passing null for state adds the markup and raises Changed without applying any state.
        /// </summary>
        public IMarkup Add(MarkupEntityType type, MarkupEntity normal, VisualState? state = VisualState.Visible)
        {
            var workspaceMarkup = new WorkspaceMarkup(type, normal);
            markups.Add(workspaceMarkup);
            RaiseChanged(new[] { workspaceMarkup }, null, null);

            if (state.HasValue)
            {
                SetState(state.Value, new[] { workspaceMarkup });
            }


            return workspaceMarkup;
        }

        public IMarkup Add(Color color, MarkupEntity normal, VisualState state = VisualState.Visible)
        {
            // Reuses the cached type for a color already seen; a new color builds a type once
            // through ColorToMarkupEntityType.
            var type = customTypes.GetOrAdd(color, ColorToMarkupEntityType);
            var workspaceMarkup = new WorkspaceMarkup(type, normal);
            markups.Add(workspaceMarkup);
            RaiseChanged(new[] { workspaceMarkup }, null, null);
            SetState(state, new[] { workspaceMarkup });

            return workspaceMarkup;
        }

        /// <summary>
        /// Builds a markup type whose normal look uses the given color. The highlighted and
        /// selected looks take the freehand style's colors, and all three share one text material.
        /// </summary>
        private MarkupEntityType ColorToMarkupEntityType(Color c)
        {
            var customNormal = new MarkupEntityMaterial(c, MarkupEntityLineWidth.Thick2);
            var customHighlighted = new MarkupEntityMaterial(PresentationStyles.Freehand.HighlightedPresentation.Segment3Material.MarkupColor, MarkupEntityLineWidth.Thick2);
            var customSelected = new MarkupEntityMaterial(PresentationStyles.Freehand.SelectedPresentation.Segment3Material.MarkupColor, MarkupEntityLineWidth.Thick2);
            var customTextMaterial = new MarkupEntityTextMaterial(c, Color.White, 10, "Ariel");

            return new MarkupEntityType(new MarkupEntityPresentation(null, customNormal, customNormal, customTextMaterial),
                new MarkupEntityPresentation(null, customHighlighted, customHighlighted, customTextMaterial),
                new MarkupEntityPresentation(null, customSelected, customSelected, customTextMaterial));
        }

        public void Remove(IMarkup markup)
        {
            // Items that are not WorkspaceMarkup, or are not in the set, are ignored, and no
            // Changed event is raised for them.
            var workspaceMarkup = markup as WorkspaceMarkup;

            if (workspaceMarkup != null && markups.Remove(workspaceMarkup))
            {
                view.DetachMarkup(workspaceMarkup, attachedMarkups);
                RaiseChanged(null, null, new[] { workspaceMarkup });
            }
        }

        public void Remove(IEnumerable<IMarkup> markupsToRemove)
        {
            // The where clause removes each markup from the set as a side effect, and ToList runs
            // the query exactly once so each removal happens a single time.
            var removed =
                (from markup in markupsToRemove select new { markup, workspaceMarkup = markup as WorkspaceMarkup }
                      into c where (c.workspaceMarkup != null && markups.Remove(c.workspaceMarkup)) select c.workspaceMarkup).ToList();

            view.DetachMarkups(removed, attachedMarkups);

            RaiseChanged(null, null, removed);
        }

        public bool Contains(IMarkup markup)
        {
            return markups.Contains(markup as WorkspaceMarkup);
        }

        /// <summary>
        /// Reports the markup's stored state even when it is no longer in the set; the return value
        /// tells whether it is still a member. Foreign items report Hidden and false.
        /// </summary>
        public override bool GetState(IMarkup item, out VisualState state)
        {
            var workspaceMarkup = item as WorkspaceMarkup;

            if (workspaceMarkup != null)
            {
                state = workspaceMarkup.State;
                return markups.Contains(workspaceMarkup);
            }

            state = VisualState.Hidden;
            return false;
        }

        public override IEnumerable<IMarkup> WhereState(Func<VisualState, bool> predicate)
        {
            return markups.Where(markup => predicate(markup.State));
        }

        public override IEnumerator<IMarkup> GetEnumerator()
        {
            return markups.GetEnumerator();
        }

        /// <summary>
        /// An empty sequence does nothing. Otherwise the state picks either a detach in the view or
        /// the style's entity state for SetMarkupsState.
        /// </summary>
        protected override void ModifyState(VisualState state, IEnumerable<IMarkup> items)
        {
            if (items.Any())
            {
                switch (state)
                {
                    // Any state not listed below is ignored.
                    default:
                        return;

                    // These states are handed to the view's detach call together with the state
                    // and the attachment map.
                    case VisualState.Hidden:
                    case VisualState.Selected:
                    case VisualState.Highlighted:
                    case VisualState.HighlightedSelected:
                        view.DetachMarkups(items.OfType<WorkspaceMarkup>(), state, attachedMarkups);
                        break;

                    // Each visible state is paired with its matching entity state from the
                    // presentation style.
                    case VisualState.Visible:
                        SetMarkupsState(items.OfType<WorkspaceMarkup>(), state, presentationStyle.NormalMarkups);
                        break;

                    case VisualState.VisibleSelected:
                        SetMarkupsState(items.OfType<WorkspaceMarkup>(), state, presentationStyle.SelectedMarkups);
                        break;

                    case VisualState.VisibleHighlighted:
                        SetMarkupsState(items.OfType<WorkspaceMarkup>(), state, presentationStyle.HighlightedMarkups);
                        break;

                    case VisualState.VisibleHighlightedSelected:
                        SetMarkupsState(items.OfType<WorkspaceMarkup>(), state, presentationStyle.HighlightedSelectedMarkups);
                        break;
                }
            }
        }

        /// <summary>
        /// Swaps entities in the view, then applies the entity state and records the new visual
        /// state. Example: if a Visible markup shows E1 and GetMarkupEntity(VisibleSelected)
        /// returns E2, E1 is detached and unmapped, then E2 is attached and mapped. If both calls
        /// return the same entity, it skips both steps.
        /// </summary>
        public void SetMarkupsState(IEnumerable<WorkspaceMarkup> markups, VisualState visualState, MarkupEntityState markupEntityState)
        {
            // Compares each markup's current entity with the entity for the target state and keeps
            // only the markups whose entity changes; ToArray fixes this list before State is
            // updated below.
            var markupUpdates = markups.Select(markup => new
            {
                markup,
                oldMarkup = markup.GetMarkupEntity()
            })
                .Select(c => new
                {
                    c.markup,
                    c.oldMarkup,
                    newMarkup = c.markup.GetMarkupEntity(visualState)
                })
                .Where(c => c.oldMarkup != c.newMarkup)
                .Select(c => new
                {
                    c.markup,
                    c.oldMarkup,
                    c.newMarkup
                }).ToArray();


            // Old entities are detached in batches, one per markup type, and each one is then
            // dropped from the map.
            var tobeRemoved = from markup in markupUpdates where markup.oldMarkup != null select new { Type = markup.markup.Type, Markup = markup };
            var tobeRemovedByType = tobeRemoved.GroupBy(d => d.Type, d => d.Markup);

            foreach (var toberemove in tobeRemovedByType)
            {
                view.DetachMarkupEntities(toberemove.Select(m => m.oldMarkup), false);

                foreach (var remove in toberemove)
                {
                    attachedMarkups.Remove(remove.oldMarkup);
                }
            }


            // A null new entity means nothing is attached for that markup.
            var attachMarkups = from markup in markupUpdates where markup.newMarkup != null select markup;

            var types = from markup in attachMarkups select markup.markup.Type;
            // Attaches per distinct type, because the view's attach call takes a single type for
            // the whole batch.
            foreach (var type in types.Distinct())
            {
                var t1 = type;
                var tobeAttatched = attachMarkups.Where(markup => markup.markup.Type == t1);

                if (tobeAttatched.Any())
                {
                    view.AttachMarkupEntities(type, tobeAttatched.Select(m => m.newMarkup), false);

                    foreach (var attached in tobeAttatched)
                    {
                        // Dictionary.Add throws if this entity is already a key, so it relies on
                        // the detach step above having removed stale entries.
                        attachedMarkups.Add(attached.newMarkup, attached.markup);
                    }
                }
            }

            // Runs for every markup passed in, including those whose entity did not change, so the
            // style's entity state is always re-applied.
            view.SetMarkupStates(markups.Select(m => m.GetMarkupEntity(visualState)), markupEntityState);

            // State is updated last, because GetMarkupEntity() above must still return the entity
            // for the old state.
            foreach (var markup in markups)
            {
                markup.State = visualState;
            }
        }

        /// <summary>
        /// Maps an entity back to its markup through attachedMarkups, so only entities attached by
        /// SetMarkupsState can be resolved.
        /// </summary>
        internal IMarkup GetMarkup(MarkupEntity markupEntity)
        {
            return attachedMarkups.GetValueOrDefault(markupEntity);
        }

        public int Count
        {
            get { return markups.Count; }
        }
    }
}
