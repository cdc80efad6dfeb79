/*
 * Captures the state of a 3D workspace so it can be restored: part models and per-part byte data,
 * clipping planes, measurements, visible grids, camera, render modes and category filter flags,
 * plus the inherited preview image. Unlike the other primitives, every setter here assigns and
 * calls Raise unconditionally, even when the new value equals the old. Array fields default to
 * empty, except VisibleGrids, which stays null until set and never raises.
 */
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;

namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Subclasses choose their identifier library by passing its name to the constructor.
    /// </summary>
    public abstract class SnapshotBase : PreviewablePrimitive
    {
        /// <summary>
        /// Empty-array defaults let a new snapshot be enumerated without null checks.
        /// </summary>
        private string[] partModels = new string[] { };

        /// <summary>
        /// Jagged: each outer entry is its own byte array, and this class does not tie their count
        /// to PartModels.
        /// </summary>
        private byte[][] partColors = new byte[][] { };

        private byte[][] visibleParts = new byte[][] { };

        private byte[][] selectedParts = new byte[][] { };

        private byte[][] highlightedParts = new byte[][] { };

        private ClipPlane[] clippingPlanes = new ClipPlane[] { };

        private Measurement[] measurements = new Measurement[] { };

        /// <summary>
        /// Created here so Camera is non-null before any assignment.
        /// </summary>
        private Camera camera = new Camera();

        private bool ghost;

        private bool transparent;

        private bool wireframe;

        private bool _isNewEnabled;

        private bool _isPendingEnabled;

        private bool _isAssignedEnabled;

        private bool _isCriticalEnabled;

        private bool _isResolvedEnabled;

        private bool _isIgnoredEnabled;

        private bool _isNotesEnabled;

        private bool _isDocumentsEnabled;

        private float _transparencyLevel;

        /// <summary>
        /// The library name goes to CreateIdentifier, so View, for example, gets an identifier
        /// built from "views".
        /// </summary>
        protected SnapshotBase(string libraryName)
            : base(CreateIdentifier(libraryName))
        {
        }

        /// <summary>
        /// Flattens each grid into a two-string pair of its Guid text and model file name, so two
        /// grids give a 2×2 jagged array. Select is lazy, and ToArray fixes the result at call
        /// time. A null array throws ArgumentNullException. The auto-property is assigned directly,
        /// so Raise is not called.
        /// </summary>
        public void CreateVisibleGrids(IGrid[] grids)
        {
            VisibleGrids = grids.Select(g => new[] { g.Guid.ToString(), g.ModelFileName }).ToArray();
        }

        public string[] PartModels
        {
            get
            {
                return partModels;
            }
            set
            {
                // No equality check: assigning the same array again still calls Raise, so
                // listeners may see repeated notifications.
                partModels = value;
                Raise(_ => PartModels);
            }
        }

        public byte[][] PartColors
        {
            get
            {
                return partColors;
            }
            set
            {
                partColors = value;
                Raise(_ => PartColors);
            }
        }

        public byte[][] VisibleParts
        {
            get
            {
                return visibleParts;
            }
            set
            {
                visibleParts = value;
                Raise(_ => VisibleParts);
            }
        }

        public byte[][] SelectedParts
        {
            get
            {
                return selectedParts;
            }
            set
            {
                selectedParts = value;
                Raise(_ => SelectedParts);
            }
        }

        public byte[][] HighlightedParts
        {
            get
            {
                return highlightedParts;
            }
            set
            {
                highlightedParts = value;
                Raise(_ => HighlightedParts);
            }
        }

        public ClipPlane[] ClippingPlanes
        {
            get
            {
                return clippingPlanes;
            }
            set
            {
                clippingPlanes = value;
                Raise(_ => ClippingPlanes);
            }
        }

        /// <summary>
        /// Auto-property with no Raise and no initializer, so it is null on a new snapshot until it
        /// is set or CreateVisibleGrids runs.
        /// </summary>
        public string[][] VisibleGrids { get; set; }

        public Measurement[] Measurements
        {
            get
            {
                return measurements;
            }
            set
            {
                measurements = value;
                Raise(_ => Measurements);
            }
        }

        //
        // notice that here value.Clone() needs to be called because we have other objests that
        // hold references to the camera object, and assigning by reference would cause strange
        // dependencies between the camera of the snapshot and the workspace the camera might be
        // from.
        //
        public Camera Camera
        {
            get
            {
                return camera;
            }
            set
            {
                // Each assignment swaps in a new Camera object, so references taken from the
                // getter earlier no longer follow this snapshot.
                camera = value.Clone();
                Raise(_ => Camera);
            }
        }

        /// <summary>
        /// Ghost, Transparent and Wireframe are independent flags; nothing here makes them
        /// exclusive.
        /// </summary>
        public bool Ghost
        {
            get
            {
                return ghost;
            }
            set
            {
                ghost = value;
                Raise(_ => Ghost);
            }
        }

        public bool Transparent
        {
            get
            {
                return transparent;
            }
            set
            {
                transparent = value;
                Raise(_ => Transparent);
            }
        }

        public bool Wireframe
        {
            get
            {
                return wireframe;
            }
            set
            {
                wireframe = value;
                Raise(_ => Wireframe);
            }
        }

        /// <summary>
        /// The eight Is…Enabled flags default to false and are independent; each assignment calls
        /// Raise once.
        /// </summary>
        public bool IsNewEnabled
        {
            get
            {
                return _isNewEnabled;
            }
            set
            {
                _isNewEnabled = value;
                Raise(_ => IsNewEnabled);
            }
        }

        public bool IsPendingEnabled
        {
            get
            {
                return _isPendingEnabled;
            }
            set
            {
                _isPendingEnabled = value;
                Raise(_ => IsPendingEnabled);
            }
        }

        public bool IsAssignedEnabled
        {
            get
            {
                return _isAssignedEnabled;
            }
            set
            {
                _isAssignedEnabled = value;
                Raise(_ => IsAssignedEnabled);
            }
        }

        public bool IsCriticalEnabled
        {
            get
            {
                return _isCriticalEnabled;
            }
            set
            {
                _isCriticalEnabled = value;
                Raise(_ => IsCriticalEnabled);
            }
        }

        public bool IsResolvedEnabled
        {
            get
            {
                return _isResolvedEnabled;
            }
            set
            {
                _isResolvedEnabled = value;
                Raise(_ => IsResolvedEnabled);
            }
        }

        public bool IsIgnoredEnabled
        {
            get
            {
                return _isIgnoredEnabled;
            }
            set
            {
                _isIgnoredEnabled = value;
                Raise(_ => IsIgnoredEnabled);
            }
        }

        public bool IsNotesEnabled
        {
            get
            {
                return _isNotesEnabled;
            }
            set
            {
                _isNotesEnabled = value;
                Raise(_ => IsNotesEnabled);
            }
        }

        public bool IsDocumentsEnabled
        {
            get
            {
                return _isDocumentsEnabled;
            }
            set
            {
                _isDocumentsEnabled = value;
                Raise(_ => IsDocumentsEnabled);
            }
        }

        /// <summary>
        /// Stored as given, with no range enforced; it defaults to 0.
        /// </summary>
        public float TransparencyLevel
        {
            get
            {
                return _transparencyLevel;
            }
            set
            {
                _transparencyLevel = value;
                Raise(_ => TransparencyLevel);
            }
        }
    }
}
