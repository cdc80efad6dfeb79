/*
 * Keeps the reference objects of the loaded model files in step with the view. Add and Remove load
 * and unload whole files. ModifyState turns a visual state into the presentation style's object
 * state and tells the view. The colour methods keep custom colours, which reach the view as
 * materials. States and files always hold the same objects, and colors holds only objects that are
 * in them. The view is updated per file, so a colour change on one object resends every object of
 * its file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// The reference objects of the loaded models in the view, with their visual states and custom
    /// colours. Each visual state is drawn in the object state the presentation style gives it.
    /// </summary>
    internal sealed class WorkspaceObjects : WorkspaceVisualState<ReferenceObject>, IWorkspaceObjects
    {
        /// <summary>
        /// These layers are passed to the view as disabled on every add and update of a file.
        /// </summary>
        private static readonly string[] DisabledLayers = { IfcLayerNames.IfcCutErrors };

        private readonly View view;
        private readonly IPresentationStyle presentationStyle;
        /// <summary>
        /// The keys of this dictionary decide what Contains, Count and enumeration see.
        /// </summary>
        private readonly Dictionary<ReferenceObject, VisualState> states = new Dictionary<ReferenceObject, VisualState>();
        /// <summary>
        /// Maps each object to the file it came from. It is used to find a file's objects and the
        /// transform of an object's file.
        /// </summary>
        private readonly Dictionary<ReferenceObject, ReferenceFile> files = new Dictionary<ReferenceObject, ReferenceFile>();
        /// <summary>
        /// Only objects with a custom colour have an entry here; the rest are drawn in their own
        /// colours.
        /// </summary>
        private readonly Dictionary<ReferenceObject, Color> colors = new Dictionary<ReferenceObject, Color>();

        public WorkspaceObjects(View view, WorkspacePresentationStyle presentationStyle)
        {
            if (view == null)
                throw new ArgumentNullException("view");

            if (presentationStyle == null)
                throw new ArgumentNullException("presentationStyle");

            this.view = view;
            this.presentationStyle = presentationStyle;
            // A new style redraws every object in the object state of its visual state.
            presentationStyle.Changed += (s, e) =>
            {
                // Objects are grouped by visual state, so the view gets one call per state. ToList
                // fixes the groups before the view is called.
                foreach (var group in states.GroupBy(p => p.Value, p => p.Key).ToList())
                {
                    view.SetReferenceObjectStates(group.ToList(), ToObjectState(group.Key));
                }
            };
        }

        public int Count
        {
            get { return states.Count; }
        }

        public void Clear()
        {
            // Distinct gives one pass per file. ToList copies the files first, because Remove
            // takes entries out of files while the loop runs.
            foreach (var referenceFile in files.Values.Distinct().ToList())
            {
                Remove(referenceFile);
            }
        }

        /// <summary>
        /// The objects come in visible. Adding a file that is already in only moves it.
        /// </summary>
        public void Add(ReferenceFile referenceFile, AffineTransform3 transform)
        {
            if (referenceFile == null)
                throw new ArgumentNullException("referenceFile");

            // A file that is already loaded only gets the new transform, and no visual state event
            // is raised.
            if (files.ContainsValue(referenceFile))
            {
                Update(referenceFile, transform);
                return;
            }

            // Grid objects are left out as the model leaves them out; WorkspaceGrids draws the grid lines.
            var added = referenceFile.ReferenceObjectCollection.Where(o =>
                o.ReferenceObjectClass == null || o.ReferenceObjectClass.TypeInFormat.ToString() != "Grid").ToList();
            // Materials are null because newly added objects have no custom colours yet.
            view.AddReferenceObjects(referenceFile, transform, added, DisabledLayers, null);
            foreach (var referenceObject in added)
            {
                states[referenceObject] = VisualState.Visible;
                files[referenceObject] = referenceFile;
            }

            // Added objects start Visible, so they are drawn in the style's normal object state.
            view.SetReferenceObjectStates(added, presentationStyle.NormalObjects);
            // Added objects go in the first slot of RaiseChanged. Update puts changed objects in
            // the second slot, and Remove puts removed ones in the third.
            RaiseChanged(added, null, null);
            RaiseVisualStateChanged(null, added, null, null, null, null);
        }

        public void Remove(ReferenceFile referenceFile)
        {
            // A file that is not loaded gives an empty list, and the method returns without
            // telling the view or raising anything.
            var removed = ObjectsOf(referenceFile);
            if (removed.Count == 0)
                return;

            view.RemoveReferenceObjects(removed);
            foreach (var referenceObject in removed)
            {
                states.Remove(referenceObject);
                files.Remove(referenceObject);
                // The custom colour goes with the object, so loading the file again brings the
                // object back without it.
                colors.Remove(referenceObject);
            }

            RaiseChanged(null, null, removed);
        }

        public void Update(ReferenceFile referenceFile, AffineTransform3 transform)
        {
            var changed = ObjectsOf(referenceFile);
            if (changed.Count == 0)
                return;

            // Custom colours are resent as materials, so moving a file keeps them.
            view.UpdateReferenceObjects(referenceFile, transform, changed, DisabledLayers, MaterialsOf(changed));
            RaiseChanged(null, changed, null);
        }

        public bool Contains(ReferenceObject referenceObject)
        {
            return referenceObject != null && states.ContainsKey(referenceObject);
        }

        /// <summary>
        /// The box of the object moved by the transform of its file.
        /// </summary>
        public bool GetBoundingBox(ReferenceObject referenceObject, out AxisAlignedBox3 boundingBox)
        {
            ReferenceFile referenceFile;
            if (referenceObject == null || !files.TryGetValue(referenceObject, out referenceFile))
            {
                boundingBox = default(AxisAlignedBox3);
                return false;
            }

            // The transform comes from the view's properties for the object's file, not from the
            // object itself.
            boundingBox = referenceObject.BoundingBox.Transform(view.ReferenceFileProperties[referenceFile].Transform);
            return true;
        }

        /// <summary>
        /// Only a custom colour is reported; an object drawn in its own colour gives false.
        /// </summary>
        public bool GetColor(ReferenceObject referenceObject, out Color color)
        {
            color = Color.Empty;
            return referenceObject != null && colors.TryGetValue(referenceObject, out color);
        }

        public IEnumerable<KeyValuePair<ReferenceObject, Color>> GetColor(IEnumerable<ReferenceObject> items)
        {
            var result = new List<KeyValuePair<ReferenceObject, Color>>();
            foreach (var item in items)
            {
                Color color;
                if (GetColor(item, out color))
                {
                    result.Add(new KeyValuePair<ReferenceObject, Color>(item, color));
                }
            }

            return result;
        }

        /// <summary>
        /// An empty colour, or colorChanged false, takes the custom colour away.
        /// </summary>
        public void SetColor(Color color, IEnumerable<ReferenceObject> items, bool colorChanged)
        {
            // Objects that are not loaded are skipped, which keeps colors limited to loaded
            // objects.
            var changed = items.Where(Contains).ToList();
            foreach (var item in changed)
            {
                // With colorChanged false the colour is cleared even if one is given:
                // SetColor(Red, items, false) removes the custom colour from items.
                if (colorChanged && !color.IsEmpty)
                    colors[item] = color;
                else
                    colors.Remove(item);
            }

            ApplyColors(changed);
        }

        public void SetColor(IEnumerable<KeyValuePair<ReferenceObject, Color>> referenceObjectsAndColors)
        {
            // The previously coloured objects stay in changed, so objects that lose their colour
            // are redrawn too. An empty input clears every custom colour.
            var changed = colors.Keys.ToList();
            colors.Clear();
            foreach (var pair in referenceObjectsAndColors.Where(p => Contains(p.Key) && !p.Value.IsEmpty))
            {
                colors[pair.Key] = pair.Value;
                changed.Add(pair.Key);
            }

            ApplyColors(changed);
        }

        public bool IsDefaultColor(ReferenceObject referenceObject, Color color)
        {
            var defaultColor = GetDefaultColor(referenceObject);
            // Comparing ARGB values makes a named colour equal to an unnamed one with the same
            // value. An empty default colour never matches.
            return !defaultColor.IsEmpty && defaultColor.ToArgb() == color.ToArgb();
        }

        /// <summary>
        /// The fixed surface colour that the object's current state draws it in (the yellow of a
        /// selected object, for example), or Color.Empty when the state keeps the object's colours.
        /// </summary>
        public Color GetDefaultColor(ReferenceObject referenceObject)
        {
            ColorPresentationSettings settings;
            // Only a fixed surface colour counts. An object that is not loaded, a state with no
            // customization, or another kind of surface colour gives Color.Empty.
            if (Contains(referenceObject)
                && view.ColorPresentationCustomizations.TryGetValue(view.GetReferenceObjectState(referenceObject), out settings)
                && settings.SurfaceColor is ColorPresentationFixed)
            {
                return ((ColorPresentationFixed)settings.SurfaceColor).Color;
            }

            return Color.Empty;
        }

        public override bool GetState(ReferenceObject item, out VisualState state)
        {
            // An object that is not loaded reports Hidden and false.
            state = VisualState.Hidden;
            return item != null && states.TryGetValue(item, out state);
        }

        public override IEnumerable<ReferenceObject> WhereState(Func<VisualState, bool> predicate)
        {
            // The query reads states lazily, so changing states while its result is being
            // enumerated throws.
            return states.Where(p => predicate(p.Value)).Select(p => p.Key);
        }

        public override IEnumerator<ReferenceObject> GetEnumerator()
        {
            return states.Keys.GetEnumerator();
        }

        protected override void ModifyState(VisualState state, IEnumerable<ReferenceObject> items)
        {
            // Objects that are not loaded are left out. The view is told before states is updated.
            var list = items.Where(Contains).ToList();
            view.SetReferenceObjectStates(list, ToObjectState(state));
            foreach (var item in list)
            {
                states[item] = state;
            }
        }

        private ReferenceObjectState ToObjectState(VisualState state)
        {
            switch (state)
            {
                case VisualState.Visible:
                    return presentationStyle.NormalObjects;
                case VisualState.VisibleSelected:
                    return presentationStyle.SelectedObjects;
                case VisualState.VisibleHighlighted:
                    return presentationStyle.HighlightedObjects;
                case VisualState.VisibleHighlightedSelected:
                    return presentationStyle.HighlightedSelectedObjects;
                default:
                    // Hidden, and any value not listed above, maps to the hidden object state.
                    return presentationStyle.HiddenObjects;
            }
        }

        private List<ReferenceObject> ObjectsOf(ReferenceFile referenceFile)
        {
            // Scans every loaded object, so the cost grows with the total number of objects, not
            // with the size of the file.
            return files.Where(p => p.Value == referenceFile).Select(p => p.Key).ToList();
        }

        private List<KeyValuePair<ReferenceObject, Material>> MaterialsOf(IEnumerable<ReferenceObject> referenceObjects)
        {
            // Only objects with a custom colour get a material, with that colour as both of its
            // first two arguments. The rest keep their own colours.
            return referenceObjects.Where(colors.ContainsKey)
                .Select(o => new KeyValuePair<ReferenceObject, Material>(o, new Material(colors[o], colors[o], MaterialShininess.Medium, true, true, true, false)))
                .ToList();
        }

        /// <summary>
        /// The files of the changed objects are set again in the view with the new materials.
        /// </summary>
        private void ApplyColors(IEnumerable<ReferenceObject> changed)
        {
            var changedList = changed.ToList();
            // Every object in changed must be loaded, since files[o] throws for one that is not.
            // Both callers pass only objects that are, or were until now, in colors.
            foreach (var referenceFile in changedList.Select(o => files[o]).Distinct().ToList())
            {
                var properties = view.ReferenceFileProperties[referenceFile];
                var objects = ObjectsOf(referenceFile);
                // The whole file is resent: colouring one object of a 1000-object file sends 1000
                // objects, one of them with a material.
                view.UpdateReferenceObjects(referenceFile, properties.Transform, objects, DisabledLayers, MaterialsOf(objects));
            }

            // Nothing is raised when none of the given objects is loaded.
            if (changedList.Count > 0)
            {
                RaiseChanged(null, changedList, null);
            }
        }
    }
}
