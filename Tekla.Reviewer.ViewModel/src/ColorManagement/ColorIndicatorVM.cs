/*
 * Works out the swatch brush of one list row by collecting the row's reference objects and
 * comparing the custom colours the workspace reports for them. Load subscribes to workspace
 * changes and refreshes at once, and Unload unsubscribes. Between the two, every workspace change
 * rebuilds ItemBrush, whose setter raises the change notification. GetDefaultColor asks the
 * workspace for the default colour of the row's first object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.ViewModel.Entities;
using Tekla.Reviewer.ViewModel.Models;

using DrawingColor = System.Drawing.Color;

namespace Tekla.Reviewer.ViewModel.ColorManagement
{
    /// <summary>
    /// The colour swatch of a row of the object or model list: the custom colour all the row's
    /// objects share in the 3D view, or a see-through swatch when they share none.
    /// </summary>
    public class ColorIndicatorVM : Tekla.BIM.Toolkit.BindingSource
    {
        private readonly IWorkspace workspace;
        private readonly ModelList modelList;
        private SolidColorBrush itemBrush;

        public ColorIndicatorVM(IWorkspace workspace, ModelList modelList, object item)
        {
            this.workspace = workspace;
            this.modelList = modelList;
            Item = item;
        }

        /// <summary>
        /// The row: a part, an object group, a model or a model group.
        /// </summary>
        public object Item { get; private set; }

        public SolidColorBrush ItemBrush
        {
            get { return itemBrush; }
            private set
            {
                itemBrush = value;
                RaisePropertyChanged("ItemBrush");
            }
        }

        /// <summary>
        /// Picks the objects by the row's runtime type. Models that are not loaded add nothing, so
        /// an unloaded model, a group of unloaded models or any other item type gives an empty set.
        /// </summary>
        public IEnumerable<ReferenceObject> GetColoredParts()
        {
            var part = Item as ModelPart;
            if (part != null)
                return part.ReferenceObjects;

            var group = Item as EntityGroup;
            if (group != null)
                return group.Parts.SelectMany(p => p.ReferenceObjects);

            var model = Item as ModelListItem;
            if (model != null)
                return model.Model.IsLoaded() ? model.Model.ReferenceObjects : Enumerable.Empty<ReferenceObject>();

            var modelGroup = Item as ModelListItemGroup;
            if (modelGroup != null)
                return modelList.GetItems(modelGroup.ModelGroup).Where(i => i.Model.IsLoaded()).SelectMany(i => i.Model.ReferenceObjects);

            return Enumerable.Empty<ReferenceObject>();
        }

        public DrawingColor GetDefaultColor()
        {
            var first = GetColoredParts().FirstOrDefault();
            // A row with no objects has nothing to ask about, so its default is Color.Empty.
            return first == null ? DrawingColor.Empty : workspace.Objects.GetDefaultColor(first);
        }

        public void Load()
        {
            // Pair each Load with an Unload. Each Load adds one more handler, so repeated Loads
            // would refresh once per handler on every change.
            workspace.Changed += OnWorkspaceChanged;
            Refresh();
        }

        public void Unload()
        {
            workspace.Changed -= OnWorkspaceChanged;
        }

        private void OnWorkspaceChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            var objects = GetColoredParts().ToList();
            // These are the distinct ARGB values among the colour entries the workspace returns
            // for the row's objects.
            var colors = workspace.Objects.GetColor(objects).Select(p => p.Value.ToArgb()).Distinct().ToList();
            // A colour shows only when there is exactly one distinct value and the number of
            // entries equals the number of objects. For example, 3 objects with 2 red entries
            // gives counts 2 and 3, so the swatch is Empty.
            var color = colors.Count == 1 && workspace.Objects.GetColor(objects).Count() == objects.Count ? DrawingColor.FromArgb(colors[0]) : DrawingColor.Empty;
            // Color.Empty has all four channels at zero, so alpha 0 makes the swatch see-through.
            ItemBrush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
        }
    }
}
