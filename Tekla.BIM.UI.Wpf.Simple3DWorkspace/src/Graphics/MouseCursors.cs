/*
 * Holds the shared MouseCursor instances, each built once from a resource image, a Point and
 * Color.FromArgb(255, 0, 255). All fields are static readonly initializers, so they are created
 * together when the type is initialized. Touching any one cursor, for instance
 * MouseCursors.Default as returned by DefaultWorkspaceManipulator.MouseCursor, therefore
 * constructs all of them. The cursors fall into families that share a Point: the crosshair and
 * crosshair-area images use (8, 15), the redline pair uses (0, 24), hand, look-around and orbit
 * use (11, 11), and the zoom pair uses (8, 8).
 */
using System.Drawing;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public static class MouseCursors
    {
        // default mouse behaviors
        public static readonly MouseCursor Default = new MouseCursor(Resources.Crosshair, new Point(8, 15), Color.FromArgb(255, 0, 255));

        // crosshair mouse behaviors
        public static readonly MouseCursor CrosshairCursor = new MouseCursor(Resources.Crosshair, new Point(8, 15), Color.FromArgb(255, 0, 255));
        /// <summary>
        /// Each Disabled field is built from its own resource but with the same Point and Color as
        /// its enabled partner, so the pair differ only in image. Default and CrosshairCursor are
        /// separate objects built from identical arguments.
        /// </summary>
        public static readonly MouseCursor DisabledCrosshairCursor = new MouseCursor(Resources.CrosshairDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        /// <summary>
        /// The add, subtract, exclusive-or, measure and section variants reuse the crosshair Point
        /// and Color and change only the resource.
        /// </summary>
        public static readonly MouseCursor AddCrosshairCursor = new MouseCursor(Resources.CrosshairAdd, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor DisabledAddCrosshairCursor = new MouseCursor(Resources.CrosshairAddDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor SubtractCrosshairCursor = new MouseCursor(Resources.CrosshairSubtract, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor DisabledSubtractCrosshairCursor = new MouseCursor(Resources.CrosshairSubtractDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor ExclusiveOrCrosshairCursor = new MouseCursor(Resources.CrosshairExclusiveor, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor DisabledExclusiveOrCrosshairCursor = new MouseCursor(Resources.CrosshairExclusiveorDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor MeasureCrosshairCursor = new MouseCursor(Resources.CrosshairMeasure, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor DisabledMeasureCrosshairCursor = new MouseCursor(Resources.CrosshairMeasureDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor SectionCrosshairCursor = new MouseCursor(Resources.CrosshairSection, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor DisabledSectionCrosshairCursor = new MouseCursor(Resources.CrosshairSectionDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));

        // crosshair area mouse behaviors
        public static readonly MouseCursor CrosshairAreaCursor = new MouseCursor(Resources.CrosshairArea, new Point(8, 15), Color.FromArgb(255, 0, 255));
        /// <summary>
        /// The area family repeats the crosshair Point (8, 15) and the same Color; only the
        /// resource images differ.
        /// </summary>
        public static readonly MouseCursor DisabledCrosshairAreaCursor = new MouseCursor(Resources.CrosshairAreaDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor AddCrosshairAreaCursor = new MouseCursor(Resources.CrosshairAreaAdd, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor DisabledAddCrosshairAreaCursor = new MouseCursor(Resources.CrosshairAreaAddDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor SubtractCrosshairAreaCursor = new MouseCursor(Resources.CrosshairAreaSubtract, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor DisabledSubtractCrosshairAreaCursor = new MouseCursor(Resources.CrosshairAreaSubtractDisabled, new Point(8, 15), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor ExclusiveOrCrosshairAreaCursor = new MouseCursor(Resources.CrosshairAreaExclusiveor, new Point(8, 15), Color.FromArgb(255, 0, 255));

        // redline mouse behavior
        public static readonly MouseCursor RedlineCursor = new MouseCursor(Resources.RedlineEnabled, new Point(0, 24), Color.FromArgb(255, 0, 255));
        /// <summary>
        /// The redline pair is the only family that uses the Point (0, 24).
        /// </summary>
        public static readonly MouseCursor DisabledRedlineCursor = new MouseCursor(Resources.RedlineDisabled, new Point(0, 24), Color.FromArgb(255, 0, 255));

        // navigation mouse behaviors
        public static readonly MouseCursor HandCursor = new MouseCursor(Resources.Hand, new Point(11, 11), Color.FromArgb(255, 0, 255));
        /// <summary>
        /// HandCursor and DraggingHandCursor share (11, 11), so switching between them changes only
        /// the image.
        /// </summary>
        public static readonly MouseCursor DraggingHandCursor = new MouseCursor(Resources.HandDragging, new Point(11, 11), Color.FromArgb(255, 0, 255));
        /// <summary>
        /// LookAroundCursor and OrbitCursor reuse the hand Point (11, 11).
        /// </summary>
        public static readonly MouseCursor LookAroundCursor = new MouseCursor(Resources.LookAround, new Point(11, 11), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor OrbitCursor = new MouseCursor(Resources.Orbit, new Point(11, 11), Color.FromArgb(255, 0, 255));
        /// <summary>
        /// The zoom pair is the only family that uses (8, 8).
        /// </summary>
        public static readonly MouseCursor ZoomInCursor = new MouseCursor(Resources.ZoomIn, new Point(8, 8), Color.FromArgb(255, 0, 255));
        public static readonly MouseCursor ZoomOutCursor = new MouseCursor(Resources.ZoomOut, new Point(8, 8), Color.FromArgb(255, 0, 255));
    }
}
