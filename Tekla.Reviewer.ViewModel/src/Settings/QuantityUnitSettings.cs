/*
 * Holds the display unit and precision format for five quantities (length, area, volume, mass and
 * a separate length for measurements) and exposes them as bindable string properties for a
 * settings dialog. Each quantity pairs a unit with a format. Picking a unit by name resets its
 * format to that unit's default, and each accepted change raises property-changed notifications so
 * option lists and the derived unit-system name refresh. The unit-system name is found by
 * comparing all ten stored references with each predefined system, and falls back to a localized
 * custom label. LoadSettings reads string keys from a Project, and SaveSettings writes them back
 * only when any differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using Tekla.BIM.Quantities;
using Tekla.BIM.Toolkit;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Settings
{
    /// <summary>
    /// Exported through MEF under its own type, so importers ask for this concrete class rather
    /// than an interface.
    /// </summary>
    [Export(typeof(QuantityUnitSettings))]
    public class QuantityUnitSettings : BindingSource
    {
        /// <summary>
        /// Label shown when the current choices match no predefined system. It is read once through
        /// Application.Current when the type is first initialized, so the application object must
        /// already exist by then.
        /// </summary>
        private static readonly string CustomUnitSystem = Application.Current.FindStringResource("SettingsDialog.ProjectSettingsTab.Custom");
        /// <summary>
        /// Only this exact culture switches the constructor to the US imperial fractional defaults.
        /// </summary>
        private static readonly CultureInfo UnitedStatesCulture = new CultureInfo("en-US");
        /// <summary>
        /// Defaults are the European system's units, each with its unit's default format. The
        /// constructor may replace all ten before any other member runs.
        /// </summary>
        private QuantityUnit<LengthUnit> length = QuantityUnitSystem.European.Length;
        private QuantityUnitFormat lengthFormat = QuantityUnitSystem.European.Length.DefaultFormat;
        private QuantityUnit<AreaUnit> area = QuantityUnitSystem.European.Area;
        private QuantityUnitFormat areaFormat = QuantityUnitSystem.European.Area.DefaultFormat;
        private QuantityUnit<VolumeUnit> volume = QuantityUnitSystem.European.Volume;
        private QuantityUnitFormat volumeFormat = QuantityUnitSystem.European.Volume.DefaultFormat;
        private QuantityUnit<MassUnit> mass = QuantityUnitSystem.European.Mass;
        private QuantityUnitFormat massFormat = QuantityUnitSystem.European.Mass.DefaultFormat;
        /// <summary>
        /// A second length unit kept apart from length, so measurements can use a different unit
        /// than other lengths. MatchUnitSystem still requires it to equal the system's Length.
        /// </summary>
        private QuantityUnit<LengthUnit> lengthMeasurement = QuantityUnitSystem.European.Length;
        private QuantityUnitFormat lengthMeasurementFormat = QuantityUnitSystem.European.Length.DefaultFormat;

        public QuantityUnitSettings()
        {
            // Any culture other than en-US, including other English cultures, keeps the European
            // defaults set on the fields.
            if (CultureInfo.CurrentCulture.Equals(UnitedStatesCulture))
            {
                var system = QuantityUnitSystem.UsImperialFractional;

                length = system.Length;
                lengthFormat = system.Length.DefaultFormat;
                area = system.Area;
                areaFormat = system.Area.DefaultFormat;
                volume = system.Volume;
                volumeFormat = system.Volume.DefaultFormat;
                mass = system.Mass;
                massFormat = system.Mass.DefaultFormat;
                lengthMeasurement = system.Length;
                lengthMeasurementFormat = system.Length.DefaultFormat;
            }
        }

        /// <summary>
        /// Each key is resolved on its own, and a key that matches no entry keeps the current
        /// value, so a partly filled project only changes what it names. Formats are looked up in
        /// the global decimal and fraction lists, not in the unit's own Formats, so a loaded format
        /// need not be one the unit offers. Notifications are raised even when nothing changed. The
        /// unit-system pair is raised last because it depends on all ten fields.
        /// </summary>
        public void LoadSettings(Project project)
        {
            // A null project throws here, before any field is changed.
            length = GetLengthUnit(project.LengthUnit) ?? length;
            lengthFormat = GetFormat(project.LengthUnitFormat) ?? lengthFormat;

            RaisePropertyChanged(new[] { "LengthPrecisionOptions", "LengthPrecision", "Length" });

            area = GetAreaUnit(project.AreaUnit) ?? area;
            areaFormat = GetFormat(project.AreaUnitFormat) ?? areaFormat;

            RaisePropertyChanged(new[] { "AreaPrecisionOptions", "AreaPrecision", "Area" });

            volume = GetVolumeUnit(project.VolumeUnit) ?? volume;
            volumeFormat = GetFormat(project.VolumeUnitFormat) ?? volumeFormat;

            RaisePropertyChanged(new[] { "VolumePrecisionOptions", "VolumePrecision", "Volume" });

            mass = GetMassUnit(project.MassUnit) ?? mass;
            massFormat = GetFormat(project.MassUnitFormat) ?? massFormat;

            RaisePropertyChanged(new[] { "MassPrecisionOptions", "MassPrecision", "Mass" });

            lengthMeasurement = GetLengthUnit(project.LengthMeasurementUnit) ?? lengthMeasurement;
            lengthMeasurementFormat = GetFormat(project.LengthMeasurementUnitFormat) ?? lengthMeasurementFormat;

            RaisePropertyChanged(new[]
            {
                "LengthMeasurementPrecisionOptions",
                "LengthMeasurementPrecision",
                "LengthMeasurement"
            });

            RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem" });
        }

        /// <summary>
        /// Writes all ten keys together, and only when at least one differs, so an unchanged
        /// project is not assigned. Units persist by Key and formats by Name, which is what
        /// LoadSettings looks up.
        /// </summary>
        public void SaveSettings(Project project)
        {
            if (!MatchSettings(project))
            {
                project.LengthUnit = GetKey(length);
                project.LengthUnitFormat = GetKey(lengthFormat);
                project.AreaUnit = GetKey(area);
                project.AreaUnitFormat = GetKey(areaFormat);
                project.VolumeUnit = GetKey(volume);
                project.VolumeUnitFormat = GetKey(volumeFormat);
                project.MassUnit = GetKey(mass);
                project.MassUnitFormat = GetKey(massFormat);
                project.LengthMeasurementUnit = GetKey(lengthMeasurement);
                project.LengthMeasurementUnitFormat = GetKey(lengthMeasurementFormat);
            }
        }

        /// <summary>
        /// Returns the same string SaveSettings would store for the measurement unit.
        /// </summary>
        public string GetLenghtMeasurementUnitKey()
        {
            return GetKey(lengthMeasurement);
        }

        public string GetLenghtMeasurementUnitFormatKey()
        {
            return GetKey(lengthMeasurementFormat);
        }

        /// <summary>
        /// An unknown key falls back to the current measurement unit instead of returning null.
        /// </summary>
        public QuantityUnit<LengthUnit> GetLenghtMeasurementUnit(string key)
        {
            return GetLengthUnit(key) ?? lengthMeasurement;
        }

        /// <summary>
        /// With no format key, the choice depends on the unit. For millimeters it returns the
        /// current format only when the current measurement unit is also millimeters; otherwise it
        /// returns the millimeter default format. For any other unit it returns that unit's default
        /// format, or the meter default when the unit is not listed.
        /// </summary>
        public QuantityUnitFormat GetLenghtMeasurementUnitFormat(string formatKey, LengthUnit unit)
        {
            // A non-empty key skips the unit checks and goes straight to the global lookup at the
            // end, so the returned format may belong to another unit.
            if (string.IsNullOrEmpty(formatKey))
            {
                if (unit == LengthUnit.Millimeter)
                {
                    if (lengthMeasurement.Unit == LengthUnit.Millimeter)
                    {
                        return lengthMeasurementFormat;
                    }

                    // If LengthUnits.All has no millimeter entry, control falls through to the
                    // final lookup with the same empty key. That returns a format with a matching
                    // name, or else the current measurement format.
                    var millimeterUnit = LengthUnits.All.FirstOrDefault(p => p.Unit == unit);

                    if (millimeterUnit != null)
                    {
                        return millimeterUnit.DefaultFormat;
                    }
                }
                else
                {
                    var currentUnit = LengthUnits.All.FirstOrDefault(p => p.Unit == unit);

                    if (currentUnit != null)
                    {
                        return currentUnit.DefaultFormat;
                    }

                    return LengthUnits.Meter.DefaultFormat;
                }
            }

            // Example: a key found in neither Decimals nor Fractions returns
            // lengthMeasurementFormat, whatever unit was passed.
            return GetFormat(formatKey) ?? lengthMeasurementFormat;
        }

        /// <summary>
        /// A format's key is its display Name, while units use a separate Key, so renaming a format
        /// changes what is stored.
        /// </summary>
        private static string GetKey(QuantityUnitFormat format)
        {
            return format.Name;
        }

        private static string GetKey<T>(QuantityUnit<T> unit)
        {
            return unit.Key;
        }

        /// <summary>
        /// Decimals are searched first, so a name present in both lists resolves to the decimal
        /// entry. Returns null when neither list matches.
        /// </summary>
        private static QuantityUnitFormat GetFormat(string key)
        {
            return QuantityUnitFormat.Decimals.FirstOrDefault(i => i.Name == key) ??
                QuantityUnitFormat.Fractions.FirstOrDefault(i => i.Name == key);
        }

        /// <summary>
        /// Returns null on no match. Every caller supplies a fallback with ??.
        /// </summary>
        private static QuantityUnit<LengthUnit> GetLengthUnit(string key)
        {
            return LengthUnits.All.FirstOrDefault(i => i.Key == key);
        }

        private static QuantityUnit<AreaUnit> GetAreaUnit(string key)
        {
            return AreaUnits.All.FirstOrDefault(i => i.Key == key);
        }

        private static QuantityUnit<VolumeUnit> GetVolumeUnit(string key)
        {
            return VolumeUnits.All.FirstOrDefault(i => i.Key == key);
        }

        private static QuantityUnit<MassUnit> GetMassUnit(string key)
        {
            return MassUnits.All.FirstOrDefault(i => i.Key == key);
        }

        /// <summary>
        /// Compares persisted string keys, unlike MatchUnitSystem, which compares object
        /// references.
        /// </summary>
        private bool MatchSettings(Project project)
        {
            return project.LengthUnit == GetKey(length) &&
                   project.LengthUnitFormat == GetKey(lengthFormat) &&
                   project.AreaUnit == GetKey(area) &&
                   project.AreaUnitFormat == GetKey(areaFormat) &&
                   project.VolumeUnit == GetKey(volume) &&
                   project.VolumeUnitFormat == GetKey(volumeFormat) &&
                   project.MassUnit == GetKey(mass) &&
                   project.MassUnitFormat == GetKey(massFormat) &&
                   project.LengthMeasurementUnit == GetKey(lengthMeasurement) &&
                   project.LengthMeasurementUnitFormat == GetKey(lengthMeasurementFormat);
        }

        /// <summary>
        /// Uses reference equality, so a choice matches only when it is the very instance the
        /// system exposes, not just an equal one. Any non-default format breaks the match; for
        /// example, changing LengthPrecision alone turns the system name into the custom label.
        /// Both length and lengthMeasurement must equal the system's Length.
        /// </summary>
        private bool MatchUnitSystem(QuantityUnitSystem unitSystem)
        {
            return ReferenceEquals(length, unitSystem.Length) &&
                   ReferenceEquals(lengthFormat, unitSystem.Length.DefaultFormat) &&
                   ReferenceEquals(area, unitSystem.Area) &&
                   ReferenceEquals(areaFormat, unitSystem.Area.DefaultFormat) &&
                   ReferenceEquals(volume, unitSystem.Volume) &&
                   ReferenceEquals(volumeFormat, unitSystem.Volume.DefaultFormat) &&
                   ReferenceEquals(mass, unitSystem.Mass) &&
                   ReferenceEquals(massFormat, unitSystem.Mass.DefaultFormat) &&
                   ReferenceEquals(lengthMeasurement, unitSystem.Length) &&
                   ReferenceEquals(lengthMeasurementFormat, unitSystem.Length.DefaultFormat);
        }

        /// <summary>
        /// Yields every predefined system name, then appends the custom label only if none matched.
        /// So the custom entry is listed exactly when UnitSystem returns it. Once the flag is true,
        /// the || stops MatchUnitSystem from being called for later systems. The iterator is lazy
        /// and runs again on each enumeration, which is why every change raises UnitSystemOptions.
        /// </summary>
        public IEnumerable<string> UnitSystemOptions
        {
            get
            {
                var hasCustomUnits = false;

                foreach (var unitSystem in QuantityUnitSystem.All)
                {
                    hasCustomUnits = hasCustomUnits || MatchUnitSystem(unitSystem);

                    yield return unitSystem.Name;
                }

                if (!hasCustomUnits)
                {
                    yield return CustomUnitSystem;
                }
            }
        }

        public string UnitSystem
        {
            get
            {
                // If several systems match, the first in QuantityUnitSystem.All wins.
                return QuantityUnitSystem.All
                    .Where(MatchUnitSystem)
                    .Select(i => i.Name)
                    .FirstOrDefault() ?? CustomUnitSystem;
            }
            // The custom label or an unknown name finds no system and does nothing. Re-selecting
            // the system that already matches also does nothing. Otherwise all five quantities
            // switch to the system's units with their default formats.
            set
            {
                var system = QuantityUnitSystem.All.FirstOrDefault(i => i.Name == value);

                if (system != null && !MatchUnitSystem(system))
                {
                    length = system.Length;
                    lengthFormat = system.Length.DefaultFormat;

                    RaisePropertyChanged(new[] { "LengthPrecisionOptions", "LengthPrecision", "Length" });

                    area = system.Area;
                    areaFormat = system.Area.DefaultFormat;

                    RaisePropertyChanged(new[] { "AreaPrecisionOptions", "AreaPrecision", "Area" });

                    volume = system.Volume;
                    volumeFormat = system.Volume.DefaultFormat;

                    RaisePropertyChanged(new[] { "VolumePrecisionOptions", "VolumePrecision", "Volume" });

                    mass = system.Mass;
                    massFormat = system.Mass.DefaultFormat;

                    RaisePropertyChanged(new[] { "MassPrecisionOptions", "MassPrecision", "Mass" });

                    lengthMeasurement = system.Length;
                    lengthMeasurementFormat = system.Length.DefaultFormat;

                    RaisePropertyChanged(new[] { "LengthMeasurementPrecisionOptions", "LengthMeasurementPrecision", "LengthMeasurement" });

                    // Raised after every field is updated, so the re-read system name and options
                    // reflect the finished switch.
                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem" });
                }
            }
        }

        /// <summary>
        /// Offers every listed length unit by name. The Length setter accepts only these names.
        /// </summary>
        public IEnumerable<string> LengthOptions
        {
            get { return LengthUnits.All.Select(i => i.Name); }
        }

        public string Length
        {
            get { return length.Name; }
            // Unknown names and the current unit are ignored. UnitSystemOptions and UnitSystem are
            // raised because one unit change can move the combination into or out of a predefined
            // system.
            set
            {
                var unit = LengthUnits.All.FirstOrDefault(i => i.Name == value);

                if (unit != null && !ReferenceEquals(length, unit))
                {
                    length = unit;
                    // Resetting the format is needed because the old format may not be among the
                    // new unit's Formats. Any precision chosen earlier is lost.
                    lengthFormat = unit.DefaultFormat;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "LengthPrecisionOptions", "LengthPrecision", "Length" });
                }
            }
        }

        /// <summary>
        /// Depends on the current length unit, so it is raised whenever Length changes.
        /// </summary>
        public IEnumerable<string> LengthPrecisionOptions
        {
            get { return length.Formats.Select(i => i.Name); }
        }

        public string LengthPrecision
        {
            get { return lengthFormat.Name; }
            // Only names in the current unit's Formats are accepted. After Length changes, a name
            // from the previous unit's list is ignored unless the new unit also has it.
            set
            {
                var format = length.Formats.FirstOrDefault(i => i.Name == value);

                if (format != null && !ReferenceEquals(lengthFormat, format))
                {
                    lengthFormat = format;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "LengthPrecision" });
                }
            }
        }

        /// <summary>
        /// Not named in any notification here, so consumers read it when they need it.
        /// </summary>
        public LengthUnit LengthUnit
        {
            get { return length.Unit; }
        }

        public QuantityUnitFormat LengthUnitFormat
        {
            get { return lengthFormat; }
        }

        public IEnumerable<string> AreaOptions
        {
            get { return AreaUnits.All.Select(i => i.Name); }
        }

        /// <summary>
        /// Works like Length: a new area unit resets areaFormat to its default and refreshes the
        /// unit-system pair.
        /// </summary>
        public string Area
        {
            get { return area.Name; }
            set
            {
                var unit = AreaUnits.All.FirstOrDefault(i => i.Name == value);

                if (unit != null && !ReferenceEquals(area, unit))
                {
                    area = unit;
                    areaFormat = unit.DefaultFormat;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "AreaPrecisionOptions", "AreaPrecision", "Area" });
                }
            }
        }

        public IEnumerable<string> AreaPrecisionOptions
        {
            get { return area.Formats.Select(i => i.Name); }
        }

        /// <summary>
        /// Accepts only formats of the current area unit. Any accepted change can turn the system
        /// name into the custom label.
        /// </summary>
        public string AreaPrecision
        {
            get { return areaFormat.Name; }
            set
            {
                var format = area.Formats.FirstOrDefault(i => i.Name == value);

                if (format != null && !ReferenceEquals(areaFormat, format))
                {
                    areaFormat = format;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "AreaPrecision" });
                }
            }
        }

        public AreaUnit AreaUnit
        {
            get { return area.Unit; }
        }

        public QuantityUnitFormat AreaUnitFormat
        {
            get { return areaFormat; }
        }

        public IEnumerable<string> VolumeOptions
        {
            get { return VolumeUnits.All.Select(i => i.Name); }
        }

        /// <summary>
        /// Same pattern as Length, applied to the volume unit and volumeFormat.
        /// </summary>
        public string Volume
        {
            get { return volume.Name; }
            set
            {
                var unit = VolumeUnits.All.FirstOrDefault(i => i.Name == value);

                if (unit != null && !ReferenceEquals(volume, unit))
                {
                    volume = unit;
                    volumeFormat = unit.DefaultFormat;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "VolumePrecisionOptions", "VolumePrecision", "Volume" });
                }
            }
        }

        public IEnumerable<string> VolumePrecisionOptions
        {
            get { return volume.Formats.Select(i => i.Name); }
        }

        /// <summary>
        /// A name not among the volume unit's Formats leaves volumeFormat unchanged and raises
        /// nothing.
        /// </summary>
        public string VolumePrecision
        {
            get { return volumeFormat.Name; }
            set
            {
                var format = volume.Formats.FirstOrDefault(i => i.Name == value);

                if (format != null && !ReferenceEquals(volumeFormat, format))
                {
                    volumeFormat = format;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "VolumePrecision" });
                }
            }
        }

        public VolumeUnit VolumeUnit
        {
            get { return volume.Unit; }
        }

        public QuantityUnitFormat VolumeUnitFormat
        {
            get { return volumeFormat; }
        }

        public IEnumerable<string> MassOptions
        {
            get { return MassUnits.All.Select(i => i.Name); }
        }

        /// <summary>
        /// Same pattern as Length, applied to the mass unit and massFormat.
        /// </summary>
        public string Mass
        {
            get { return mass.Name; }
            set
            {
                var unit = MassUnits.All.FirstOrDefault(i => i.Name == value);

                if (unit != null && !ReferenceEquals(mass, unit))
                {
                    mass = unit;
                    massFormat = unit.DefaultFormat;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "MassPrecisionOptions", "MassPrecision", "Mass" });
                }
            }
        }

        public IEnumerable<string> MassPrecisionOptions
        {
            get { return mass.Formats.Select(i => i.Name); }
        }

        /// <summary>
        /// Only formats offered by the current mass unit are accepted. The unit-system pair is
        /// raised because precision takes part in MatchUnitSystem.
        /// </summary>
        public string MassPrecision
        {
            get { return massFormat.Name; }
            set
            {
                var format = mass.Formats.FirstOrDefault(i => i.Name == value);

                if (format != null && !ReferenceEquals(massFormat, format))
                {
                    massFormat = format;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "MassPrecision" });
                }
            }
        }

        public MassUnit MassUnit
        {
            get { return mass.Unit; }
        }

        public QuantityUnitFormat MassUnitFormat
        {
            get { return massFormat; }
        }

        /// <summary>
        /// Same list as LengthOptions, but selection here sets only the measurement unit.
        /// </summary>
        public IEnumerable<string> LengthMeasurementOptions
        {
            get { return LengthUnits.All.Select(i => i.Name); }
        }

        public string LengthMeasurement
        {
            get { return lengthMeasurement.Name; }
            // Independent of Length: changing it leaves length untouched, but still affects
            // whether a predefined system matches.
            set
            {
                var unit = LengthUnits.All.FirstOrDefault(i => i.Name == value);

                if (unit != null && !ReferenceEquals(lengthMeasurement, unit))
                {
                    lengthMeasurement = unit;
                    lengthMeasurementFormat = unit.DefaultFormat;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "LengthMeasurementPrecisionOptions", "LengthMeasurementPrecision", "LengthMeasurement" });
                }
            }
        }

        public IEnumerable<string> LengthMeasurementPrecisionOptions
        {
            get { return lengthMeasurement.Formats.Select(i => i.Name); }
        }

        /// <summary>
        /// Precision names are drawn from the current measurement unit's Formats, which
        /// LengthMeasurementPrecisionOptions also lists.
        /// </summary>
        public string LengthMeasurementPrecision
        {
            get { return lengthMeasurementFormat.Name; }
            set
            {
                var format = lengthMeasurement.Formats.FirstOrDefault(i => i.Name == value);

                if (format != null && !ReferenceEquals(lengthMeasurementFormat, format))
                {
                    lengthMeasurementFormat = format;

                    RaisePropertyChanged(new[] { "UnitSystemOptions", "UnitSystem", "LengthMeasurementPrecision" });
                }
            }
        }

        /// <summary>
        /// The enum form of the measurement unit, the same value GetLenghtMeasurementUnitFormat
        /// checks for millimeters.
        /// </summary>
        public LengthUnit LengthMeasurementUnit
        {
            get { return lengthMeasurement.Unit; }
        }

        public QuantityUnitFormat LengthMeasurementUnitFormat
        {
            get { return lengthMeasurementFormat; }
        }
    }
}
