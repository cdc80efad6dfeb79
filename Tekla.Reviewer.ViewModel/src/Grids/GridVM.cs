using System.Globalization;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.ViewModel.Settings;

namespace Tekla.Reviewer.ViewModel.Grids
{
    /// <summary>
    /// One grid of a grid set: its name, elevation in the chosen length unit, and visibility.
    /// </summary>
    public class GridVM : Tekla.BIM.Toolkit.BindingSource
    {
        private QuantityUnitSettings settings;

        public GridVM(IGrid grid, QuantityUnitSettings settings)
        {
            this.Grid = grid;
            this.settings = settings;
        }

        public IGrid Grid { get; private set; }

        public string Name
        {
            get { return this.Grid.ElevationName; }
        }

        public string Elevation
        {
            get { return this.Grid.Elevation.ToString(this.settings.LengthUnit, this.settings.LengthUnitFormat.FormatString, CultureInfo.CurrentCulture); }
        }

        public bool IsVisible
        {
            get { return this.Grid.IsVisible; }
        }

        /// <summary>
        /// Shows the elevation in the new units and reads the grid's visibility again.
        /// </summary>
        public void Update(QuantityUnitSettings quantityUnitSettings)
        {
            this.settings = quantityUnitSettings;
            this.RaisePropertyChanged("Elevation");
            this.RaisePropertyChanged("IsVisible");
        }
    }
}
