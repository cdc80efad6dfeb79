namespace Tekla.Reviewer.Primitives
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using Tekla.Common.Geometry;
    using Tekla.Reviewer.Primitives.IfcParser;

    /// <summary>
    /// A referenced model file placed in the project. Its axis vectors carry both orientation and
    /// scale, and the length of AxisX is the scale.
    /// </summary>
    public sealed class ModelFile : ReferencePrimitive
    {
        /// <summary>
        /// Name of this library in Reviewers data structure.
        /// </summary>
        public static readonly string LibraryName = "modelreferences";

        /// <summary>
        /// Supported extensions.
        /// </summary>
        public static readonly string[] ModelFileExtensions = new[] { ".ifc", ".ifczip", ".ifcxml", ".dgn", ".dwg", ".igs", ".iges", ".skp", ".stp", ".step", ".xml", ".xmlzip", ".tczip" };

        private bool isUpdateAvailable;

        private string modelIdentifier = string.Empty;

        private Vector3 position = Vector3.Zero;

        private Vector3 axisX = Vector3.UnitX;

        private Vector3 axisY = Vector3.UnitY;

        private Vector3 axisZ = Vector3.UnitZ;

        private string[] parts = new string[0];

        private string[] fingerprints = new string[0];

        private string author;
        private string authoredWith;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelFile"/> class.
        /// </summary>
        public ModelFile()
            : base(CreateIdentifier(LibraryName))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelFile" /> class.
        /// </summary>
        /// <param name="location">The location as rooted path.</param>
        public ModelFile(string location)
            : base(CreateIdentifier(LibraryName), location)
        {
            // Header metadata is read only when the file exists at construction time. Otherwise
            // AuthoredWith, Author and ModelIdentifier keep their defaults.
            if (System.IO.File.Exists(location))
            {
                var platform = new IfcHeaderParser(location);
                this.AuthoredWith = platform.OriginatingSystem;
                this.Author = platform.Author;
                // Setting the identifier through the property also appends it to Fingerprints.
                this.ModelIdentifier = platform.Hashcode;
            }
        }

        /// <summary>
        /// Gets the transform from origin to Position using AxisX, AxisY (any vector will do as only the
        /// direction of the plane formed by AxixX and AxisY matters),and the scale of AxixX magnitude.
        /// </summary>
        public AffineTransform3 GetTransform()
        {
            Vector3 axisX = this.AxisX;

            // The axes are normalized here and the scale is passed separately, so GetTransform and
            // SetTransform together split length from direction.
            return
                new AffineTransform3(
                    axisX.GetNormalized(), this.AxisY.GetNormalized(), this.AxisZ.GetNormalized(), this.Position, this.Scale);
        }

        /// <summary>
        /// Sets the transform from origin to Position using AxisX, AxisY (any vector will do as only the
        /// direction of the plane formed by AxixX and AxisY matters) and the scale of AxixX magnitude.
        /// </summary>
        /// <param name="transform">The new transform.</param>
        /// <returns>False if there was no change, true otherwise.</returns>
        public bool SetTransform(AffineTransform3 transform)
        {
            // The stored axes are scaled unit axes. For example, scale 0.001 stores AxisX as
            // (0.001, 0, 0), and Scale reads 0.001 back from its length.
            Vector3 newAxisX = transform.AxisX * transform.Scale;
            Vector3 newAxisY = transform.AxisY * transform.Scale;
            Vector3 newAxisZ = transform.AxisZ * transform.Scale;
            Vector3 newPosition = transform.Origin;
            bool rotationOrScale = false;
            bool translation = false;

            // Fields are written directly rather than through the properties, so Scale is raised
            // at most once after all axes change.
            if (!newAxisX.Equals(this.axisX))
            {
                this.axisX = newAxisX;
                this.Raise(_ => this.AxisX);
                rotationOrScale = true;
            }

            if (!newAxisY.Equals(this.axisY))
            {
                this.axisY = newAxisY;
                this.Raise(_ => this.AxisY);
                rotationOrScale = true;
            }

            if (!newAxisZ.Equals(this.axisZ))
            {
                this.axisZ = newAxisZ;
                this.Raise(_ => this.AxisZ);
                rotationOrScale = true;
            }

            if (!newPosition.Equals(this.position))
            {
                this.position = newPosition;
                this.Raise(_ => this.Position);
                translation = true;
            }

            if (rotationOrScale)
            {
                this.Raise(_ => this.Scale);
            }

            // Returns true when anything changed, letting callers skip needless updates.
            if (rotationOrScale || translation)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the transform of this reference as a 4x4 matrix.
        /// </summary>
        /// <remarks>
        /// <code>
        /// +-              -+  +-    -+      +-   -+
        /// | x.x y.x z.x 0.0 |  | TCS.X |      |  .  |
        /// | x.y y.y z.y 0.0 |  | TCS.Y |      |  .  |
        /// | x.z y.z z.z 0.0 |  | TCS.Z |      |  .  |
        /// | 0.0 0.0 0.0 1.0 |  | 1.0   |      | 1.0 |
        /// +-              -+  +-    -+      +-   -+
        /// </code>
        /// </remarks>
        public Matrix4 GetTransformMatrix()
        {
            // Columns 0 to 2 are the stored axes, including their scale, and column 3 is the
            // position. The bottom row stays at identity.
            Matrix4 transform = Matrix4.Identity;

            transform[0, 0] = this.AxisX.X;
            transform[1, 0] = this.AxisX.Y;
            transform[2, 0] = this.AxisX.Z;

            transform[0, 1] = this.AxisY.X;
            transform[1, 1] = this.AxisY.Y;
            transform[2, 1] = this.AxisY.Z;

            transform[0, 2] = this.AxisZ.X;
            transform[1, 2] = this.AxisZ.Y;
            transform[2, 2] = this.AxisZ.Z;

            transform[0, 3] = this.Position.X;
            transform[1, 3] = this.Position.Y;
            transform[2, 3] = this.Position.Z;

            return transform;
        }

        /// <summary>
        /// Sets the transform of this reference as a 4x4 matrix.
        /// </summary>
        /// <remarks>
        /// <code>
        /// +-              -+  +-    -+      +-   -+
        /// | x.x y.x z.x 0.0 |  | TCS.X |      |  .  |
        /// | x.y y.y z.y 0.0 |  | TCS.Y |      |  .  |
        /// | x.z y.z z.z 0.0 |  | TCS.Z |      |  .  |
        /// | 0.0 0.0 0.0 1.0 |  | 1.0   |      | 1.0 |
        /// +-              -+  +-    -+      +-   -+
        /// </code>
        /// </remarks>
        /// <param name="transform">The new transform.</param>
        /// <returns>False if there was no change, true otherwise.</returns>
        public bool SetTransformMatrix(Matrix4 transform)
        {
            // The axes are read from columns and keep their length, so the matrix scale carries
            // over into Scale. The bottom row is ignored.
            Vector3 newAxisX = new Vector3(transform[0, 0], transform[1, 0], transform[2, 0]);
            Vector3 newAxisY = new Vector3(transform[0, 1], transform[1, 1], transform[2, 1]);
            Vector3 newAxisZ = new Vector3(transform[0, 2], transform[1, 2], transform[2, 2]);
            Vector3 newPosition = new Vector3(transform[0, 3], transform[1, 3], transform[2, 3]);
            bool rotationOrScale = false;
            bool translation = false;

            if (!newAxisX.Equals(this.axisX))
            {
                this.axisX = newAxisX;
                this.Raise(_ => this.AxisX);
                rotationOrScale = true;
            }

            if (!newAxisY.Equals(this.axisY))
            {
                this.axisY = newAxisY;
                this.Raise(_ => this.AxisY);
                rotationOrScale = true;
            }

            if (!newAxisZ.Equals(this.axisZ))
            {
                this.axisZ = newAxisZ;
                this.Raise(_ => this.AxisZ);
                rotationOrScale = true;
            }

            if (!newPosition.Equals(this.position))
            {
                this.position = newPosition;
                this.Raise(_ => this.Position);
                translation = true;
            }

            if (rotationOrScale)
            {
                this.Raise(_ => this.Scale);
            }

            if (rotationOrScale || translation)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the pathToFile's extension is supported.
        /// </summary>
        public static bool IsSupportedExtension(string pathToFile)
        {
            try
            {
                // GetExtension throws ArgumentException for paths with invalid characters, and
                // those are reported as unsupported. A null path gives a null extension, and
                // ToLowerInvariant then throws NullReferenceException, which is not caught.
                return ModelFileExtensions.Contains(System.IO.Path.GetExtension(pathToFile).ToLowerInvariant());
            }
            catch (System.ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies only the placement. Identity, location, parts and metadata are kept.
        /// </summary>
        public void CopyFrom(ModelFile source)
        {
            Require.ArgumentNotNull(source, "source");
            this.Position = source.Position;
            this.AxisX = source.AxisX;
            this.AxisY = source.AxisY;
            this.AxisZ = source.AxisZ;
        }

        /// <summary>
        /// Gets or sets model file's identifier hashcode.
        /// </summary>
        public string ModelIdentifier
        {
            get
            {
                return this.modelIdentifier;
            }

            set
            {
                if (this.modelIdentifier != value)
                {
                    this.modelIdentifier = value;
                    // Every distinct identifier ever assigned is appended, so Fingerprints keeps
                    // the history of model versions, including earlier ones.
                    this.Fingerprints = this.fingerprints.Concat(new[] { value }).ToArray();

                    this.Raise(_ => this.ModelIdentifier);
                }
            }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return this.position;
            }

            set
            {
                if (!object.Equals(value, this.position))
                {
                    this.position = value;
                    this.Raise(_ => this.Position);
                }
            }
        }

        /// <summary>
        /// Gets or sets the x axis.
        /// </summary>
        public Vector3 AxisX
        {
            get
            {
                return this.axisX;
            }

            set
            {
                // Axis setters raise Scale too, because Scale is derived from AxisX.
                if (!object.Equals(value, this.axisX))
                {
                    this.axisX = value;
                    this.Raise(_ => this.AxisX);
                    this.Raise(_ => this.Scale);
                }
            }
        }

        /// <summary>
        /// Gets or sets the y axis.
        /// </summary>
        public Vector3 AxisY
        {
            get
            {
                return this.axisY;
            }

            set
            {
                if (!object.Equals(value, this.axisY))
                {
                    this.axisY = value;
                    this.Raise(_ => this.AxisY);
                    this.Raise(_ => this.Scale);
                }
            }
        }

        /// <summary>
        /// Gets or sets the z axis.
        /// </summary>
        public Vector3 AxisZ
        {
            get
            {
                return this.axisZ;
            }

            set
            {
                if (!object.Equals(value, this.axisZ))
                {
                    this.axisZ = value;
                    this.Raise(_ => this.AxisZ);
                    this.Raise(_ => this.Scale);
                }
            }
        }

        /// <summary>
        /// Gets the model units to project units scale factor, only x axis is used in the calculation for y and z are ignored.
        /// </summary>
        public double Scale
        {
            // Only the length of AxisX counts. For example, AxisX (0, 3, 4) gives a scale of 5.
            get { return this.axisX.Length; }
        }

        /// <summary>
        /// Gets or sets representation item identifiers.
        /// </summary>
        public string[] Parts
        {
            get { return this.parts; }
            set
            {
                this.parts = value;
                this.Raise(_ => this.Parts);
            }
        }

        public string[] Fingerprints
        {
            get
            {
                return this.fingerprints;
            }

            set
            {
                this.fingerprints = value;
                this.Raise(_ => this.Fingerprints);
            }
        }

        /// <summary>
        /// Gets the model file's last modification time.
        /// </summary>
        /// <value>The model file's last modification time.</value>
        public DateTime OriginalModified
        {
            // Read from disk on each access. If the file is missing, GetLastWriteTimeUtc returns a
            // fixed sentinel time instead of throwing.
            get { return System.IO.File.GetLastWriteTimeUtc(this.Location); }
        }

        public event EventHandler UpdateAvailable;

        /// <summary>
        /// True indicates that the file which is referenced by this model
        /// has been modified, and this model can be updated enabled.
        /// </summary>
        [XmlIgnore]
        public bool IsUpdateAvailable
        {
            get { return this.isUpdateAvailable; }
            set
            {
                if (isUpdateAvailable != value)
                {
                    isUpdateAvailable = value;
                    // Raised only on an actual change of the flag, which is not serialized.
                    UpdateAvailable.Raise(this, EventArgs.Empty);
                }
            }
        }

        public string AuthoredWith
        {
            get
            {
                return this.authoredWith;
            }
            set
            {
                this.authoredWith = value;
                this.Raise(_ => this.AuthoredWith);
            }
        }

        public string Author
        {
            get
            {
                return this.author;
            }
            set
            {
                this.author = value;
                this.Raise(_ => this.Author);
            }
        }
    }
}
