namespace Tekla.Reviewer.Primitives
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml.Serialization;
    using Tekla.BIM.Quantities;

    /// <summary>
    /// Primitive for project.
    /// </summary>
    public sealed class Project : PreviewablePrimitive
    {
        /// <summary>
        /// Name of this library in Reviewers data structure.
        /// </summary>
        public static readonly string LibraryName = "projects";

        /// <summary>
        /// Used for an exact culture match only. Other English cultures fall back to meters.
        /// </summary>
        private static readonly CultureInfo UnitedStatesCulture = new CultureInfo("en-US");

        /// <summary>
        /// This is the links subfolder where the original model files are now stored.
        /// </summary>
        public static readonly string FilesDirectoryName = "files";

        /// <summary>
        /// The default folder for the app.
        /// </summary>
        public static readonly string DefaultFolder = Path.Combine(DefaultRootFolder, LibraryName);

        /// <summary>
        /// The backup folder for the app.
        /// </summary>
        public static readonly string BackupFolder = Path.Combine(DefaultRootFolder, "projects.backup");

        /// <summary>
        /// Identifier for latest schema construct created by this sw.
        /// </summary>
        public static readonly string CurrentProjectIdentifier = Primitive.FormatIdentifier(LibraryName, "4170ae75-6b22-4c73-93e1-5f28de3270d8");

        public static readonly string CacheFolder = "cache";

        private string userName;

        private string projectModelFolder;

        private string _sharedProjectFolder;

        private DateTime lastModelUpdateTimeUtc;

        private LengthUnit unitType = DefaultDistanceUnitType;

        private string dataFolderName = "ProjectData";

        /// <summary>
        /// Initializes a new instance of the <see cref="Project"/> class.
        /// </summary>
        public Project()
            : base(CreateIdentifier(LibraryName))
        {
        }

        /// <summary>
        /// Copies identity and all settings, so the target becomes the same project. The preview
        /// image is cloned so the two do not share one bitmap.
        /// </summary>
        public void CopyFrom(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            this.Identifier = project.Identifier;
            this.SchemaVersion = project.SchemaVersion;
            this.Owner = project.Owner;
            this.Timestamp = project.Timestamp;
            this.Status = project.Status;
            this.Tags = project.Tags;

            this.Name = project.Name;
            this.UserName = project.UserName;
            // Throws if the source has no preview image.
            this.PreviewImage = project.PreviewImage.Clone() as System.Drawing.Bitmap;

            // Unit formatting
            this.DistanceMeasurementUnit = project.DistanceMeasurementUnit;

            this.LengthUnit = project.LengthUnit;
            this.LengthUnitFormat = project.LengthUnitFormat;

            this.AreaUnit = project.AreaUnit;
            this.AreaUnitFormat = project.AreaUnitFormat;

            this.VolumeUnit = project.VolumeUnit;
            this.VolumeUnitFormat = project.VolumeUnitFormat;

            this.MassUnit = project.MassUnit;
            this.MassUnitFormat = project.MassUnitFormat;

            this.LengthMeasurementUnit = project.LengthMeasurementUnit;
            this.LengthMeasurementUnitFormat = project.LengthMeasurementUnitFormat;

            this.ProjectModelFolder = project.ProjectModelFolder;
            this.SharedProjectFolder = project.SharedProjectFolder;
        }

        /// <summary>
        /// Accepts either slash in the stored path and drops leading separators, so Path.Combine
        /// does not treat the result as rooted.
        /// </summary>
        public static string ConvertRelativePathToAbsolute(string pathToProjectDirectory, string relativePath)
        {
            if (pathToProjectDirectory == null)
            {
                throw new ArgumentNullException("pathToProjectDirectory");
            }

            if (relativePath == null)
            {
                throw new ArgumentNullException("relativePath");
            }

            if (Path.IsPathRooted(relativePath))
            {
                throw new ArgumentException("Specified path is not relative.", "relativePath");
            }

            // For example, "files/a.ifc" under "C:\P" gives "C:\P\files\a.ifc".
            return Path.Combine(pathToProjectDirectory, relativePath.Replace('/', '\\').TrimStart('\\'));
        }

        public static string ConvertAbsolutePathToRelative(string pathToProjectDirectory, string absolutePath)
        {
            if (pathToProjectDirectory == null)
            {
                throw new ArgumentNullException("pathToProjectDirectory");
            }

            if (absolutePath == null)
            {
                throw new ArgumentNullException("absolutePath");
            }

            // A plain, case-insensitive prefix test. A sibling folder such as "C:\P2" also passes
            // for "C:\P".
            if (!absolutePath.StartsWith(pathToProjectDirectory, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException("Specified file or directory is not located in the project directory.", "absolutePath");
            }

            // Produces a forward-slash path with no leading separator, the form
            // ConvertRelativePathToAbsolute accepts. For example, "C:\P\files\a.ifc" gives
            // "files/a.ifc".
            return absolutePath.Remove(0, pathToProjectDirectory.Length).Replace('\\', '/').TrimStart('/');
        }

        public static string GetBackupPath(string path)
        {
            string backupPath = Path.Combine(BackupFolder, Path.GetFileName(path));
            int suffix = 1;

            // Checks only for existing directories. Names become "name", then "name.1", "name.2"
            // and so on until one is free.
            while (Directory.Exists(backupPath))
            {
                backupPath = Path.Combine(BackupFolder, string.Format("{0}.{1}", Path.GetFileName(path), suffix++));
            }

            return backupPath;
        }

        /// <summary>
        /// Gets the default distance unit type for projects.
        /// </summary>
        public static LengthUnit DefaultDistanceUnitType
        {
            get
            {
                if (CultureInfo.CurrentCulture.Equals(UnitedStatesCulture))
                {
                    return global::Tekla.BIM.Quantities.LengthUnit.Foot;
                }
                else
                {
                    return global::Tekla.BIM.Quantities.LengthUnit.Meter;
                }
            }
        }

        /// <summary>
        /// Gets the project folder for this instance.
        /// </summary>
        public string DirectoryPath
        {
            get
            {
                // The folder is always under the default root, keyed by ShortIdentifier.
                // SharedProjectFolder and ProjectModelFolder do not affect it.
                return Path.Combine(DefaultFolder, this.ShortIdentifier);
            }
        }

        /// <summary>
        /// Gets the path of the project file: the file in the project folder named by the short identifier.
        /// </summary>
        public string GetPathToFile()
        {
            return Path.Combine(this.DirectoryPath, this.ShortIdentifier);
        }

        /// <summary>
        /// Gets the folder the original model files are stored.
        /// </summary>
        public string FilesDirectoryPath
        {
            get
            {
                return Path.Combine(this.DirectoryPath, FilesDirectoryName);
            }
        }

        /// <summary>
        /// Gets or sets the project's username.
        /// </summary>
        /// <value>The username.</value>
        public string UserName
        {
            get
            {
                return this.userName;
            }

            set
            {
                if (this.userName != value)
                {
                    this.userName = value;
                    this.Raise(_ => this.UserName);
                }
            }
        }

        /// <summary>
        /// Serialized under the element name "UnitType", which keeps the stored element name
        /// separate from the property name.
        /// </summary>
        [XmlElement("UnitType")]
        public LengthUnit DistanceMeasurementUnit
        {
            get { return unitType; }
            set
            {
                if (unitType != value)
                {
                    unitType = value;
                    this.Raise(_ => DistanceMeasurementUnit);
                }
            }
        }

        /// <summary>
        /// These plain properties raise no change events.
        /// </summary>
        public string LengthUnit { get; set; }
        public string LengthUnitFormat { get; set; }
        public string AreaUnit { get; set; }
        public string AreaUnitFormat { get; set; }
        public string VolumeUnit { get; set; }
        public string VolumeUnitFormat { get; set; }
        public string MassUnit { get; set; }
        public string MassUnitFormat { get; set; }
        public string LengthMeasurementUnit { get; set; }
        public string LengthMeasurementUnitFormat { get; set; }

        /// <summary>
        /// Gets or sets the project model folder.
        /// </summary>
        /// <value>The project model folder.</value>
        public string ProjectModelFolder
        {
            get
            {
                return projectModelFolder;
            }

            set
            {
                projectModelFolder = value;
                this.Raise(_ => this.ProjectModelFolder);
            }
        }

        public string SharedProjectFolder
        {
            get
            {
                return _sharedProjectFolder;
            }

            set
            {
                if (_sharedProjectFolder != value)
                {
                    _sharedProjectFolder = value;
                    this.Raise(_ => this.SharedProjectFolder);
                }
            }
        }

        public string DataFolderName
        {
            get { return dataFolderName; }
        }

        public DateTime LastModelUpdateTimeUtc
        {
            get
            {
                return lastModelUpdateTimeUtc;
            }

            set
            {
                if (lastModelUpdateTimeUtc != value)
                {
                    lastModelUpdateTimeUtc = value;
                    Raise(_ => LastModelUpdateTimeUtc);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating if the recent field updates made are enough to set the default cache folder for this project.
        /// This is helpful as way back the schema did not have necessary fields for default folder.
        /// </summary>
        public bool SchemaEnoughForDefaultFolder
        {
            get
            {
                // Projects saved with schema version 5 or later carry the fields needed to derive
                // the default folder.
                if (this.SchemaVersion >= 5)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
