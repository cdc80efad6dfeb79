/*
 * Keeps the mouse cursor of a 3D viewport in step with the current interaction mode. The
 * constructor builds a fixed set of viewport cursor handles from bitmap resources. SetCursor2D
 * then picks one handle per mode, and while a selection mode is active, RefreshCursor and
 * SetSelectionCursor choose among the selection cursors based on the item and clipping plane under
 * the mouse. Zoom and pan steps show a cursor briefly, and a 0.25 second dispatcher timer then
 * restores the earlier one. A forced cursor, set through TrySetDefaultCursor from a handle made by
 * CreateDefaultCursor, wins wherever _forcedCursor is checked until ClearDefaultCursor resets it.
 */
namespace Tekla.Reviewer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Threading;
    using Common.Geometry;
    using ModelSharingFoundation.Interactor;
    using ModelSharingFoundation.Wpf;

    /// <summary>
    /// Every cursor is an int handle returned by the viewport, and every change of the active
    /// handle goes through the CurrentCursor setter.
    /// </summary>
    internal class InteractorCursor : IInteractorCursor
    {
        #region Internal methods

        /// <summary>
        /// Initializes a new instance of the <see cref="InteractorCursor"/> class.
        /// </summary>
        /// <param name="interactor">Selection interactor.</param>
        /// <param name="viewport3D">Viewport3D instance.</param>
        internal InteractorCursor(ViewportInteractive interactor, Viewport3D viewport3D)
        {
            _interactor = interactor;
            _viewport3D = viewport3D;
            // Must run before the assignments below, which read _cursorSelection; until then all
            // handle fields are still 0.
            InitializeCursors();

            // Works as a one-shot revert timer: CursorTransition stops it on its first tick, so
            // each Start yields one restore about 0.25 s later on the dispatcher thread.
            _transitionTimer = new DispatcherTimer(DispatcherPriority.Normal) { Interval = TimeSpan.FromSeconds(0.25) };
            _transitionTimer.Tick += CursorTransition;

            // Unless this handle is 0, it differs from the initial _currentCursor and so reaches
            // the viewport.
            CurrentCursor = _cursorSelection;

            _defaultCursor = _cursorSelection;
            // 0 stands for no forced cursor; every check of _forcedCursor compares against 0.
            _forcedCursor = 0;
        }

        private void InitializeCursors()
        {
            // Each call passes the hot spot x and y, the bitmap and a red, green, blue
            // transparency color key, the same argument order CreateDefaultCursor uses; all
            // crosshair cursors share hot spot (8, 15).
            _cursorSelection = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_default), 255, 0, 255);
            _cursorSelectionDisabled = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_default_disabled), 255, 0, 255);
            _cursorSelectionAdd = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_add), 255, 0, 255);
            _cursorSelectionExclusiveOrDisabled = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_exclusiveor_disabled), 255, 0, 255);
            _cursorSelectionSubtract = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_subtract), 255, 0, 255);

            // Handles made here are not added to _cursors, so TrySetDefaultCursor rejects them.
            _cursorAreaSelectorMode = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_area), 255, 0, 255);
            _cursorAreaSelectorActive = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_area), 255, 0, 255);
            _cursorAreaSelectorAdd = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_area_add), 255, 0, 255);
            _cursorAreaSelectorExclusiveOr = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_area_exclusiveor), 255, 0, 255);
            _cursorAreaSelectorRemove = _viewport3D.CreateCursorFromBitmap(8, 15, new Bitmap(Resources.crosshair_area_subtract), 255, 0, 255);

            // Redline cursors use hot spot (0, 24) instead of the crosshair's (8, 15).
            _cursorRedlineEnabled = _viewport3D.CreateCursorFromBitmap(0, 24, new Bitmap(Resources.RedlineEnabled), 255, 0, 255);
            _cursorRedlineDisabled = _viewport3D.CreateCursorFromBitmap(0, 24, new Bitmap(Resources.RedlineDisabled), 255, 0, 255);

            // Zoom cursors use hot spot (8, 8).
            _cursorZoomIn = _viewport3D.CreateCursorFromBitmap(8, 8, new Bitmap(Resources.zoom_in), 255, 0, 255);
            _cursorZoomOut = _viewport3D.CreateCursorFromBitmap(8, 8, new Bitmap(Resources.zoom_out), 255, 0, 255);

            // Pan and rotate cursors use hot spot (11, 11).
            _cursorPanMode = _viewport3D.CreateCursorFromBitmap(11, 11, new Bitmap(Resources.hand_default), 255, 0, 255);
            _cursorPanActive = _viewport3D.CreateCursorFromBitmap(11, 11, new Bitmap(Resources.hand_dragging), 255, 0, 255);

            // Three rotate handles come from one bitmap; of these, SetCursor2D selects only
            // _cursorRotateActive.
            _cursorRotateMode = _viewport3D.CreateCursorFromBitmap(11, 11, new Bitmap(Resources.orbit), 255, 0, 255);
            _cursorRotateTolerate = _viewport3D.CreateCursorFromBitmap(11, 11, new Bitmap(Resources.orbit), 255, 0, 255);
            _cursorRotateActive = _viewport3D.CreateCursorFromBitmap(11, 11, new Bitmap(Resources.orbit), 255, 0, 255);

            _cursorCameraRotateActive = _viewport3D.CreateCursorFromBitmap(11, 11, new Bitmap(Resources.look_around), 255, 0, 255);
        }

        /// <summary>
        /// Timer tick: ends a transient zoom or pan cursor by returning to the forced cursor if one
        /// is set, otherwise to the cursor saved in CursorBeforeTransition.
        /// </summary>
        private void CursorTransition(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot and lets CursorBeforeTransition accept a new
            // value for the next transition.
            _transitionTimer.Stop();
            CurrentCursor = _forcedCursor != 0 ? _forcedCursor : CursorBeforeTransition;
        }

        /// <summary>
        /// Refreshes the mouse cursor.
        /// </summary>
        public void RefreshCursor()
        {
            // Skipped while a forced cursor is set or a non-selection mode is active, so a refresh
            // cannot overwrite those cursors.
            if ((_forcedCursor == 0) && _isSingleSelectionActive)
            {
                // Extended mode is inferred from the current cursor: anything other than the two
                // plain crosshairs counts as extended. Example: after ExtendSelect showed the add
                // cursor, the test yields true and the cursor is chosen again by the extended
                // rules.
                SetSelectionCursor(CurrentCursor != _cursorSelection && CurrentCursor != _cursorSelectionDisabled);
            }
        }

        /// <summary>
        /// Sets the mouse cursor.
        /// </summary>
        /// <param name="cursor2D">Operation mode.</param>
        public void SetCursor2D(Cursor2D cursor2D)
        {
            // Cleared first, so every mode other than SingleSelect and ExtendSelect switches
            // RefreshCursor off.
            _isSingleSelectionActive = false;
            switch (cursor2D)
            {
                case Cursor2D.SingleSelect:
                    _isSingleSelectionActive = true;
                    SetSelectionCursor(false);
                    break;

                case Cursor2D.ExtendSelect:
                    _isSingleSelectionActive = true;
                    SetSelectionCursor(true);
                    break;

                case Cursor2D.ZoomIn:
                    // Saves the cursor to return to; the setter ignores this while the timer runs,
                    // so a burst of zoom steps still returns to the cursor shown before the first
                    // one.
                    CursorBeforeTransition = CurrentCursor;
                    CurrentCursor = _cursorZoomIn;
                    // CursorTransition restores the saved cursor when the timer ticks.
                    _transitionTimer.Start();
                    break;

                case Cursor2D.ZoomOut:
                    CursorBeforeTransition = CurrentCursor;
                    CurrentCursor = _cursorZoomOut;
                    _transitionTimer.Start();
                    break;

                case Cursor2D.PanMode:
                    CurrentCursor = _cursorPanMode;
                    break;

                case Cursor2D.PanActive:
                // RotateTolerate shares the dragging-hand cursor; stopping the timer keeps a
                // pending transition from replacing it.
                case Cursor2D.RotateTolerate:
                    CurrentCursor = _cursorPanActive;
                    _transitionTimer.Stop();
                    break;

                case Cursor2D.Pan:
                    // A single pan step works like zoom: the pan-mode hand shows only until the
                    // timer ticks.
                    CursorBeforeTransition = CurrentCursor;
                    CurrentCursor = _cursorPanMode;
                    _transitionTimer.Start();
                    break;

                case Cursor2D.RotateActive:
                    CurrentCursor = _cursorRotateActive;
                    break;

                case Cursor2D.CameraRotateActive:
                    CurrentCursor = _cursorCameraRotateActive;
                    break;

                case Cursor2D.AreaSelectMode:
                    CurrentCursor = _cursorAreaSelectorMode;
                    break;

                case Cursor2D.AreaSelectActive:
                    CurrentCursor = _cursorAreaSelectorActive;
                    break;

                case Cursor2D.AreaSelectAdd:
                    CurrentCursor = _cursorAreaSelectorAdd;
                    break;

                case Cursor2D.AreaSelectExclusiveOr:
                    CurrentCursor = _cursorAreaSelectorExclusiveOr;
                    break;

                case Cursor2D.AreaSelectRemove:
                    CurrentCursor = _cursorAreaSelectorRemove;
                    break;

                case Cursor2D.RedlineEnabled:
                    CurrentCursor = _cursorRedlineEnabled;
                    break;

                case Cursor2D.RedlineDisabled:
                    CurrentCursor = _cursorRedlineDisabled;
                    break;

                default:
                    _transitionTimer.Stop();
                    // Any other value cancels a pending transition and shows the forced cursor if
                    // set, otherwise the selection crosshair held in _defaultCursor.
                    CurrentCursor = _forcedCursor != 0 ? _forcedCursor : _defaultCursor;
                    break;
            }
        }

        /// <summary>
        /// Sets a cursor based on a set of lines formed from a cone intersected from the cursor position.
        /// </summary>
        /// <param name="cursorLines">A set of colored 3D lines.</param>
        public void SetCursorLines3D(IEnumerable<Segment3> cursorLines)
        {
            // A null argument becomes an empty list, so the viewport always receives a non-null
            // sequence.
            if (cursorLines == null)
            {
                var segment3s = new List<Segment3>();
                _viewport3D.SetCustomCursorLines(segment3s);
            }
            else
            {
                _viewport3D.SetCustomCursorLines(cursorLines);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sets the mouse cursor for default active mode.
        /// </summary>
        /// <param name="extended">is extended selection active.</param>
        private void SetSelectionCursor(bool extended)
        {
            // Leaves the cursor unchanged while a forced cursor is set or a dynamic clipping plane
            // is under the mouse.
            if (_forcedCursor == 0 && _interactor.DynamicClippingPlaneUnderMouse == null)
            {
                var selectableItemUnderMouse = _interactor.SelectableItemUnderMouse;

                if (extended)
                {
                    if (selectableItemUnderMouse != null)
                    {
                        // In extended selection, a selected item shows the subtract cursor and an
                        // unselected one shows add; empty space shows the exclusive-or-disabled
                        // cursor.
                        CurrentCursor = selectableItemUnderMouse.IsSelected ? _cursorSelectionSubtract : _cursorSelectionAdd;
                    }
                    else
                    {
                        CurrentCursor = _cursorSelectionExclusiveOrDisabled;
                    }
                }
                else
                {
                    // In single selection, the plain crosshair means an item is under the mouse
                    // and the disabled one means none is.
                    CurrentCursor = selectableItemUnderMouse != null ? _cursorSelection : _cursorSelectionDisabled;
                }
            }
        }

        /// <summary>
        /// Creates default cursor from a device independed bitmap.
        /// </summary>
        /// <param name="bitmap">Cursor bitmap.</param>
        /// <param name="hotSpotX">Cursor hot spot X coordinate.</param>
        /// <param name="hotSpotY">Cursor hot spot Y coordinate.</param>
        /// <param name="transparentColorKeyRed">Transparency color Red value.</param>
        /// <param name="transparentColorKeyGreen">Transparency color Green value.</param>
        /// <param name="transparentColorKeyBlue">Transparency color Blue value.</param>
        /// <returns>Created cursor.</returns>
        internal int CreateDefaultCursor(
            Bitmap bitmap,
            int hotSpotX, 
            int hotSpotY,
            int transparentColorKeyRed,
            int transparentColorKeyGreen,
            int transparentColorKeyBlue)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }

            int cursor;

            // The cache is keyed by the bitmap object, so a second call with the same bitmap
            // returns the first handle, even if the hot spot or color key arguments differ.
            if (!_cursors.TryGetValue(bitmap, out cursor))
            {
                cursor = _viewport3D.CreateCursorFromBitmap(hotSpotX, hotSpotY, bitmap, transparentColorKeyRed, transparentColorKeyGreen, transparentColorKeyBlue);
                // Registering the handle here is what lets TrySetDefaultCursor accept it.
                _cursors.Add(bitmap, cursor);
            }

            return cursor;
        }

        /// <summary>
        /// Sets default mouse cursor.
        /// </summary>
        /// <param name="cursorId">New default cursor.</param>
        /// <returns>Returns true if default cursor has been replaced, otherwise - false.</returns>
        internal bool TrySetDefaultCursor(int cursorId)
        {
            // If the id is already shown, returns true without touching _forcedCursor or checking
            // the cache.
            if (CurrentCursor != cursorId)
            {
                // Only handles from CreateDefaultCursor pass; passing _cursorPanMode, for example,
                // returns false and changes nothing.
                if (!_cursors.ContainsValue(cursorId)) 
                {
                    return false;
                }

                // From here on, SetSelectionCursor and RefreshCursor stop changing the cursor, and
                // timer ticks and the default case of SetCursor2D return to this handle.
                _forcedCursor = cursorId;
                CurrentCursor = _forcedCursor;
            }

            return true;
        }

        /// <summary>
        /// Clear default mouse cursor.
        /// </summary>
        internal void ClearDefaultCursor()
        {
            // Must be reset before SetSelectionCursor, which does nothing while _forcedCursor is
            // nonzero.
            _forcedCursor = 0;
            SetSelectionCursor(false);
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Single write path for the active cursor: the viewport is called only when the handle
        /// changes, so assigning the same cursor again makes no viewport call.
        /// </summary>
        private int CurrentCursor
        {
            get { return _currentCursor; }
            set
            {
                if (_currentCursor != value)
                {
                    _currentCursor = value;
                    _viewport3D.SetCursor(_currentCursor);
                }
            }
        }

        private int CursorBeforeTransition
        {
            get { return _cursorBeforeTransition; }
            set
            {
                // Writes are dropped while the timer runs, so the first saved cursor survives
                // overlapping transitions. Example: ZoomIn then ZoomOut within 0.25 s saves the
                // crosshair once, and the second write, which would have saved the zoom-in cursor,
                // is ignored.
                if (!_transitionTimer.IsEnabled)
                {
                    _cursorBeforeTransition = value;
                }
            }
        }

        #endregion

        private readonly ViewportInteractive _interactor;
        private readonly Viewport3D _viewport3D;
        private readonly DispatcherTimer _transitionTimer;
        private readonly int _defaultCursor;
        /// <summary>
        /// Cursors created through CreateDefaultCursor, keyed by bitmap; its values are the only
        /// ids TrySetDefaultCursor accepts.
        /// </summary>
        private readonly Dictionary<Bitmap, int> _cursors = new Dictionary<Bitmap, int>();

        /// <summary>
        /// True only after SingleSelect or ExtendSelect, until the next SetCursor2D call.
        /// </summary>
        private bool _isSingleSelectionActive;

        private int _cursorBeforeTransition = 0;
        /// <summary>
        /// Handle forced by TrySetDefaultCursor, or 0 when there is none.
        /// </summary>
        private int _forcedCursor;

        private int _cursorSelection;
        private int _cursorSelectionDisabled;
        private int _cursorSelectionAdd;
        private int _cursorSelectionExclusiveOrDisabled;
        private int _cursorSelectionSubtract;

        private int _cursorRedlineEnabled;
        private int _cursorRedlineDisabled;

        private int _cursorZoomIn;
        private int _cursorZoomOut;

        private int _cursorPanMode;
        private int _cursorPanActive;

        private int _cursorRotateMode;
        private int _cursorRotateTolerate;
        private int _cursorRotateActive;

        private int _cursorCameraRotateActive;

        private int _cursorAreaSelectorMode;
        private int _cursorAreaSelectorActive;
        private int _cursorAreaSelectorAdd;
        private int _cursorAreaSelectorExclusiveOr;
        private int _cursorAreaSelectorRemove;

        /// <summary>
        /// Starts at 0, so the first nonzero assignment through CurrentCursor reaches the viewport.
        /// </summary>
        private int _currentCursor = 0;
    }
}
