/*
 * Builds the view model for one grid set: a display name made from the set's name and tags, and a
 * GridVM for each grid that has an elevation name, highest elevation first. The set's visibility
 * is derived from its grids, and any grid's IsVisible change is re-raised as the set's own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel.Grids
{
    public class GridsetVM : Tekla.BIM.Toolkit.BindingSource
    {
        public GridsetVM(string gridsetName, string tags, IEnumerable<IGrid> grids, QuantityUnitSettings settings)
        {
            var finalName = string.Format("{0} {1}", gridsetName, tags);

            // Only long names are shortened. A 22-character name with tags "ABCD" gives 27
            // characters, which is over 25, so the name becomes its first 20 characters plus
            // "..."; with tags "A" it gives 24 characters and stays whole.
            if (finalName.Length > 25 && gridsetName.Length > 20)
            {
                gridsetName = gridsetName.Substring(0, 20) + "...";
            }

            this.Name = string.Format("{0} {1}", gridsetName, tags);
            this.Grids = new ObservableCollection<GridVM>();

            foreach (var gridDTO in grids.Where(g => g.ElevationName != null).OrderByDescending(g => g.Elevation))
            {
                var grid = new GridVM(gridDTO, settings);

                // IsVisible has no backing field, so this relay is how bindings learn that the
                // computed value may have changed.
                grid.AddPropertyChangedHandler((s, e) =>
                {
                    if(e.PropertyName.Equals("IsVisible"))
                        this.RaisePropertyChanged("IsVisible");
                });

                this.Grids.Add(grid);
            }
        }

        /// <summary>
        /// Passes new unit settings to each grid; the set's own name is not rebuilt.
        /// </summary>
        public void Update(QuantityUnitSettings quantityUnitSettings)
        {
            foreach(var gridVM in this.Grids)
            {
                gridVM.Update(quantityUnitSettings);
            }
        }

        string name;
        public string Name
        {
            get { return name; }
            set
            {
                // Strings compare by value here, so assigning an equal name raises no
                // notification.
                if (value != name)
                {
                    name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        ObservableCollection<GridVM> grids;
        public ObservableCollection<GridVM> Grids
        {
            get { return grids; }
            set
            {
                if (value != grids)
                {
                    grids = value;
                    this.RaisePropertyChanged("Grids");
                }
            }
        }

        public bool IsVisible
        {
            // Returns false when the set has no grids.
            get { return this.Grids.Any(t => t.IsVisible); }
        }
    }
}
