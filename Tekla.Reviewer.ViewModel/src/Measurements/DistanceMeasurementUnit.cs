/*
 * Exposes the active project's distance unit to the user interface as three boolean flags, one per
 * unit, for binding. Reads fall back to the project type's default unit when no project is active.
 * Writes go to the active project and are dropped when there is none. Changing the active project,
 * or setting a unit through Current, raises change notifications for all three flags so bound
 * controls read them again.
 */
namespace Tekla.Reviewer.ViewModel.Measurements
{
    using System.ComponentModel.Composition;
    using Tekla.BIM.Quantities;
    using Tekla.BIM.Toolkit;

    /// <summary>
    /// Specifies a distance measurement unit for the user interface
    /// </summary>
    [Export(typeof(DistanceMeasurementUnit))]
    public sealed class DistanceMeasurementUnit : BindingSource, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Gets or sets the projects.
        /// </summary>
        /// <value>
        /// The projects.
        /// </value>
        [Import(typeof(IProjects))]
        public IProjects Projects { get; set; }

        #region IPartImportsSatisfiedNotification Members

        public void OnImportsSatisfied()
        {
            Projects.ActiveProjectChanged += delegate { RaisePropertyChanged("IsMeter", "IsMillimeter", "IsInch"); };
        }

        #endregion

        public LengthUnit Current
        {
            get
            {
                var currentProject = Projects.ActiveProject;
                return currentProject != null ? currentProject.DistanceMeasurementUnit : Primitives.Project.DefaultDistanceUnitType;
            }
            set
            {
                var currentProject = Projects.ActiveProject;
                
                // With no active project the value is discarded and no notification is raised, so
                // the getter goes on returning the default unit.
                if (currentProject != null)
                {
                    currentProject.DistanceMeasurementUnit = value;
                    RaisePropertyChanged("IsMeter", "IsMillimeter", "IsInch");
                }
            }
        }

        #region IsMeter

        public bool IsMeter 
        {
            get { return Current == LengthUnit.Meter; }
            // Setting a flag to false selects the next unit in the cycle Meter, Millimeter, Inch,
            // Meter. For example, IsMeter = false while Inch is current switches the project to
            // Millimeter.
            set { Current = value ? LengthUnit.Meter : LengthUnit.Millimeter; }
        }

        #endregion

        #region IsMillimeter

        public bool IsMillimeter
        {
            get { return Current == LengthUnit.Millimeter; }
            set { Current = value ? LengthUnit.Millimeter : LengthUnit.Inch; }
        }

        #endregion

        #region IsInch

        public bool IsInch
        {
            get { return Current == LengthUnit.Inch; }
            set { Current = value ? LengthUnit.Inch : LengthUnit.Meter; }
        }

        #endregion
    }
}
