/*
 * Keeps the list-entry state for one model file and shows it to WPF bindings, raising change
 * events only when a value really changes. The constructor wraps the file in a ModelFileViewModel
 * and subscribes to two events. When the model finishes loading, the Loaded handler checks for
 * matching grids and objects. When a newer version appears, the UpdateAvailable handler sets
 * NewVersionAvailable. Position, rotation and scale are shown as text in the units from
 * QuantityUnitSettings. Typed values are parsed and passed to ModelRelocation while isRelocating
 * is set, so ModelRelocated stays silent during that call. Outside code calls ModelRelocated and
 * SettingsChanged to make the five text properties refresh.
 */
using System;
using System.Globalization;
using System.Linq;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.BIM;
using Tekla.BIM.Quantities;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.Logic;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Models
{   
    /// <summary>
    /// Relies on BindingSource.RaisePropertyChanged, which can take several property names in one
    /// call, as ModelRelocated and SettingsChanged do.
    /// </summary>
    public class ModelListItem : BindingSource
    {
        private Double progressPercentage;
        private Int32 referenceObjectCount;
        private String status;
        private bool error;
        private Int64 length;
        private bool isGridsEnabled;
        /// <summary>
        /// Starts as true, so grids count as visible until the list sets this otherwise.
        /// </summary>
        private bool isGridsVisible = true;
        /// <summary>
        /// Starts as true and becomes false only if the Loaded handler finds no reference object
        /// with a nonzero bounding box.
        /// </summary>
        private bool hasObject = true;
        private bool loading;
        private bool enabled;
        private bool removing;
        private bool expanded;
        /// <summary>
        /// Nullable, so null is a third value next to true and false, and the IsVisible setter
        /// treats it as a change from either of them.
        /// </summary>
        private Boolean? visible;
        private bool isSelected;
        private bool isHighlighted;
        /// <summary>
        /// Is true only while a text setter is inside its ModelRelocation call. The finally blocks
        /// clear it again.
        /// </summary>
        private bool isRelocating;
        private bool newVersionAvailable;
        
        public ModelListItem(IWorkspace workspace, ModelFile modelFile, IModelParts modelParts, ModelRelocation modelRelocation, QuantityUnitSettings settings)
        {
            if (modelFile == null)
            {
                throw new ArgumentNullException("modelFile");
            }

            if (modelRelocation == null)
            {
                throw new ArgumentNullException("modelRelocation");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Every later read of ModelFile, Name, Position, AxisX and Scale goes through this
            // wrapper, not through modelFile directly.
            ModelFileViewModel = new ModelFileViewModel(modelFile);
            ModelRelocation = modelRelocation;
            Settings = settings;

            // The Loaded event fires for every model in modelParts, so the handler ignores it
            // unless the loaded model is the one for this file. The list disables the grids again
            // while the model is not loaded, so the grid check runs on each load, and enabling the
            // grids makes the list show or hide them as IsGridsVisible says.
            modelParts.Loaded += (s, e) =>
            {
                // GetModel can return null before this file's model exists, and the null check
                // keeps the handler from reading ReferenceFile in that case.
                var model = modelParts.GetModel(modelFile);
                // Once IsGridsEnabled is true, further Loaded events for the same model skip this
                // block until something sets it back to false.
                if (model != null && model == e.Value && model.ReferenceFile != null && !IsGridsEnabled)
                {
                    // Is true when at least one workspace grid shares this model's ReferenceFile.
                    // With no such grid it stays false and HasObject keeps its previous value.
                    IsGridsEnabled = workspace.Grids.Any(grid => grid.ReferenceFile == model.ReferenceFile);
                    if (IsGridsEnabled)
                    {
                        // An empty ReferenceObjects collection, or one where every bounding-box
                        // extent has length 0, sets HasObject to false.
                        HasObject = model.ReferenceObjects.Any(r => r.BoundingBox.Extents.Length > 0);
                    }
                }
            };

            // if the ModelFile changes once more after the model has been loaded
            modelFile.UpdateAvailable += (s, e) =>
            {
                // update the icon
                UpdateRefreshIcon(modelFile);
            };
        }

        /// <summary>
        /// The attribute ties this static method to the named command for ModelListItem targets. A
        /// null item is ignored, and any other item flips IsExpanded.
        /// </summary>
        [CommandHandler("ToggleModelListItemIsExpanded", typeof(ModelListItem))]
        public static void ToggleModelListItemIsExpanded(ModelListItem item)
        {
            if (item != null)
            {
                item.IsExpanded = !item.IsExpanded;
            }
        }

        // called when the model was relocated by a 3rd party (ie not by this ModelListItem)
        public void ModelRelocated()
        {
            // While one of the text setters below is in its ModelRelocation call, this raises
            // nothing. That setter then raises only its own property afterwards.
            if (!isRelocating)
            {
                // The getters recompute from ModelFileViewModel, so raising these names makes the
                // bindings show the new placement.
                RaisePropertyChanged("PositionXText", "PositionYText", "PositionZText", "RotationText", "ScaleText");
            }
        }

        public void UpdateRefreshIcon(ModelFile modelFile)
        {
            // Copies the file's current flag, so this can turn the refresh icon off as well as on.
            this.NewVersionAvailable = modelFile.IsUpdateAvailable;
        }

        private String MillimetersToString(Double millimeters)
        {
            // Converts from millimetres into the chosen length unit with the chosen format string,
            // such as "0.00" for Decimals2. Invariant culture keeps a point as the decimal
            // separator whatever the user's locale.
            return new Length(millimeters).ToString(Settings.LengthUnit, Settings.LengthUnitFormat.FormatString, CultureInfo.InvariantCulture);
        }

        private bool StringToMillimeters(String value, out Double result)
        {
            Length length;
            // The type name is written out in full because, in an expression inside this class,
            // the simple name Length would resolve to the Int64 Length property. The text is read
            // in Settings.LengthUnit and handed back in millimetres. On failure the result is 0
            // and false, and callers then skip the relocation.
            if (Tekla.BIM.Quantities.Length.TryParse(value, out length, Settings.LengthUnit, CultureInfo.InvariantCulture))
            {
                result = length.Millimeters;
                return true;
            }
            else
            {
                result = 0.0;
                return false;
            }
        }


        // called when settings change (ie length unit)
        public void SettingsChanged()
        {
            // RotationText and ScaleText do not depend on the length unit, but they are refreshed
            // along with the position texts.
            RaisePropertyChanged("PositionXText", "PositionYText", "PositionZText", "RotationText", "ScaleText");
        }
                
        public Model Model { get; set; }
        public ModelFileViewModel ModelFileViewModel { get; private set; } 
        /// <summary>
        /// Read through ModelFileViewModel, so it always matches the file passed to the
        /// constructor.
        /// </summary>
        public ModelFile ModelFile { get { return ModelFileViewModel.ModelFile; } } 
        public ModelListItemGroup Group { get; set; }
        public ModelRelocation ModelRelocation { get; private set; }

        public String Name
        {
            get { return ModelFileViewModel.Name; }
            // Unlike the properties below, this raises Name on every set, even when the value does
            // not change.
            set { ModelFileViewModel.Name = value; RaisePropertyChanged("Name"); }
        }

        /// <summary>
        /// This and the following flag properties share one pattern: assign and raise their own
        /// name only when the new value differs from the stored one.
        /// </summary>
        public Double ProgressPercentage
        {
            get { return progressPercentage; }
            set
            {
                if (progressPercentage != value)
                {
                    progressPercentage = value;
                    RaisePropertyChanged("ProgressPercentage");
                }
            }
        }

        public Int32 ReferenceObjectCount
        {
            get { return referenceObjectCount; }
            set
            {
                if (referenceObjectCount != value)
                {
                    referenceObjectCount = value;
                    RaisePropertyChanged("ReferenceObjectCount");
                }
            }
        }

        public String Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }
        
        public bool HasError
        {
            get { return error; }
            set
            {
                if (error != value)
                {
                    error = value;
                    RaisePropertyChanged("HasError");
                }
            }
        }

        public Int64 Length
        {
            get { return length; }
            set
            {
                if (length != value)
                {
                    length = value;
                    RaisePropertyChanged("Length");
                }
            }
        }

        /// <summary>
        /// Set by the Loaded handler and also from outside. The handler only ever re-checks while
        /// this is false.
        /// </summary>
        public bool IsGridsEnabled
        {
            get { return isGridsEnabled; }
            set
            {
                if (value != isGridsEnabled)
                {
                    isGridsEnabled = value;
                    RaisePropertyChanged("IsGridsEnabled");
                }
            }
        }

        public bool IsGridsVisible
        {
            get { return isGridsVisible; }
            set
            {
                if (value != isGridsVisible)
                {
                    isGridsVisible = value;
                    RaisePropertyChanged("IsGridsVisible");
                }
            }
        }

        public bool HasObject
        {
            get { return hasObject; }
            set
            {
                if (value != hasObject)
                {
                    hasObject = value;
                    RaisePropertyChanged("HasObject");
                }
            }
        }

        public bool IsLoading
        {
            get { return loading; }
            set
            {
                if (loading != value)
                {
                    loading = value;
                    RaisePropertyChanged("IsLoading");
                }
            }
        }

        public bool IsEnabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    RaisePropertyChanged("IsEnabled");
                }
            }
        }

        public bool NewVersionAvailable
        {
            get { return newVersionAvailable; }
            set
            {
                if (newVersionAvailable != value)
                {
                    newVersionAvailable = value;
                    RaisePropertyChanged("NewVersionAvailable");
                }
            }
        }

        public bool IsRemoving
        {
            get { return removing; }
            set
            {
                if (removing != value)
                {
                    removing = value;
                    RaisePropertyChanged("IsRemoving");
                }
            }
        }

        public bool IsExpanded
        {
            get { return expanded; }
            set
            {
                if (expanded != value)
                {
                    expanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Going from false to null, or from null to true, counts as a change and raises IsVisible.
        /// </summary>
        public Boolean? IsVisible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    RaisePropertyChanged("IsVisible");
                }
            }
        }

        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set
            {
                if (isHighlighted != value)
                {
                    isHighlighted = value;
                    RaisePropertyChanged("IsHighlighted");
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Set once by the constructor. Its LengthUnit and LengthUnitFormat drive both text
        /// conversions, and SettingsChanged is the hook for when they change.
        /// </summary>
        private QuantityUnitSettings Settings { get; set; }

        public String PositionXText
        {
            // Recomputed on every read from the current position, so it never caches text.
            get { return MillimetersToString(ModelFileViewModel.Position.X); }
            set
            {
                double milimeters;
                if (StringToMillimeters(value, out milimeters))
                {
                    try
                    {
                        // Only X is replaced. Y and Z are passed back as they were read.
                        var position = ModelFileViewModel.Position;
                        position.X = milimeters;
                        // Set just before the call and cleared in finally, even if SetPosition
                        // throws, so ModelRelocated is not left muted.
                        isRelocating = true;
                        ModelRelocation.SetPosition(ModelFileViewModel.ModelFile, position);
                    }
                    finally
                    {
                        isRelocating = false;
                    }
                }
                // Raised even when parsing fails. The binding then re-reads the getter, so typing
                // "abc" shows the current formatted X again instead of the rejected text.
                RaisePropertyChanged("PositionXText");
            }
        }

        /// <summary>
        /// Same flow as PositionXText, for the Y coordinate.
        /// </summary>
        public String PositionYText
        {
            get { return MillimetersToString(ModelFileViewModel.Position.Y); }
            set
            {
                double milimeters;
                if (StringToMillimeters(value, out milimeters))
                {
                    try
                    {
                        var position = ModelFileViewModel.Position;
                        position.Y = milimeters;
                        isRelocating = true;
                        ModelRelocation.SetPosition(ModelFileViewModel.ModelFile, position);
                    }
                    finally
                    {
                        isRelocating = false;
                    }
                }
                RaisePropertyChanged("PositionYText");
            }
        }

        /// <summary>
        /// Same flow as PositionXText, for the Z coordinate.
        /// </summary>
        public String PositionZText
        {
            get { return MillimetersToString(ModelFileViewModel.Position.Z); }
            set
            {
                double milimeters;
                if (StringToMillimeters(value, out milimeters))
                {
                    try
                    {
                        var position = ModelFileViewModel.Position;
                        position.Z = milimeters;
                        isRelocating = true;
                        ModelRelocation.SetPosition(ModelFileViewModel.ModelFile, position);
                    }
                    finally
                    {
                        isRelocating = false;
                    }
                }
                RaisePropertyChanged("PositionZText");
            }
        }

        public String RotationText
        {
            get 
            { 
                var x = ModelFileViewModel.AxisX;
                // Gives the direction of AxisX in the XY plane, in degrees from -180 to 180, with
                // at most two decimals. For example, AxisX (0, 1) gives Atan2(1, 0) = 90°, shown
                // as "90", and (1, 1) gives "45".
                return Math.Atan2(x.Y, ModelFileViewModel.AxisX.X).ToDegrees().ToString("0.##", CultureInfo.InvariantCulture); 
            }
            set
            {
                double rotation;
                // Degrees are parsed with invariant culture and passed on unchanged. Unlike scale,
                // no range is applied.
                if (Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out rotation))
                {
                    try
                    {
                        isRelocating = true;
                        ModelRelocation.SetRotation(ModelFileViewModel.ModelFile, rotation);
                    }
                    finally
                    {
                        isRelocating = false;
                    }
                }
                RaisePropertyChanged("RotationText");
            }
        }

        public String ScaleText
        {
            // Shown as a percentage: a Scale of 1 gives "100" and 0.5 gives "50".
            get { return (ModelFileViewModel.Scale * 100).ToString("0.##", CultureInfo.InvariantCulture); }
            set
            {
                double scale;
                if (Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
                {
                    try
                    {
                        isRelocating = true;
                        // The percentage is clamped to the range 0.01 to 100000 and then
                        // multiplied by 0.01. Typing 250 gives 2.5, 0 gives 0.0001, and 200000
                        // gives 1000.
                        ModelRelocation.SetScale(ModelFileViewModel.ModelFile, Math.Max(0.01, Math.Min(scale, 100000)) * 0.01);
                    }
                    finally
                    {
                        isRelocating = false;
                    }
                }
                RaisePropertyChanged("ScaleText");
            }
        }        
    }
}
