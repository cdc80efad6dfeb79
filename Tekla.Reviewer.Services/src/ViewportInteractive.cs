/*
 * Connects a 3D viewport to an interactor so that mouse movement, clicks and double clicks drive
 * hover highlighting, selection, zooming, rotation and an interactive point-pick mode. The
 * constructor wires interactor events, the model's bounding-box event and the camera observer, and
 * Dispose removes those event handlers again. Mouse moves flow from OnRolloverHighlight into
 * OnMouseMoved, which refreshes the cached markup, entity and clipping plane under the mouse and,
 * while a pick is active, hit-tests and draws the current snap candidate. A pick starts with Pick,
 * keeps its callbacks in shared fields, and ends through AcceptPick or CancelPick, which clear
 * that state before invoking the callback.
 */
namespace Tekla.Reviewer.Services
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Input;
	using Tekla.ModelSharingFoundation.Data;
	using Tekla.Common.Geometry;
	using Tekla.ModelSharingFoundation.GeometricModel;
	using Tekla.ModelSharingFoundation.Interactor;
	using Tekla.Reviewer.Services.MeasurementGraphics;

	public class ViewportInteractive : IViewportInteractive, IRedlineMarker, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Pick types requested by the active pick; passed to each HitTestResults and reset to None
		/// when picking ends.
		/// </summary>
		private PickTypes _pick;
		/// <summary>
		/// Latest hit test made during picking; stays null until the first mouse move after
		/// BeginPicking, so AcceptPick does nothing before then.
		/// </summary>
		private HitTestResults _hitTestResults;
		private Action<PickResult> _pickCallback;
		/// <summary>
		/// Optional filter applied to every candidate; a false result makes GetPickResult return
		/// null, so the candidate is neither drawn nor accepted.
		/// </summary>
		private Func<PickResult, bool> _previewSnapResult;
		/// <summary>
		/// Optional veto checked only in AcceptPick; a false result leaves picking active.
		/// </summary>
		private Func<PickResult, bool> _previewPickResult;

		/// <summary>
		/// Temporary graphics from the last draw; the stored reference is what
		/// RemoveDrawnPickResults removes, so it must be removed before being replaced.
		/// </summary>
		private MarkupEntityMultiMaterial _edgeGraphics;
		private MarkupEntityMultiMaterial _faceGraphics;
		/// <summary>
		/// Symbol instance ids, created once in the constructor and reused by every pick; they are
		/// shown by moving them and hidden by moving them away.
		/// </summary>
		private readonly int _facePointSymbol;
		private readonly int _cornerPointSymbol;
		private readonly int _edgePointSymbol;
		private readonly int _edgeStartPointSymbol;
		private readonly int _edgeEndPointSymbol;
		private readonly int _edgeMiddlePointSymbol;
		private bool _isMarkerActive = false;

		/// <summary>
		/// Throws ArgumentException when the viewport or its context is null, before any event is
		/// hooked.
		/// </summary>
		public ViewportInteractive(Viewport viewport)
		{
			if (viewport == null)
			{
				throw new ArgumentException("Invalid view.", "viewport");
			}

			if (viewport.ViewportContext == null)
			{
				throw new ArgumentException("Invalid view context.", "viewport.context");
			}

			View = viewport;
			Context = View.ViewportContext;

			Interactor = new Tekla.ModelSharingFoundation.Interactor.Interactor();
			InteractorCursors = new InteractorCursor(this, View.Viewport3D);
			Interactor.InteractorCursors.Add(InteractorCursors);

			View model = Context.Content.Model;
			// Subscribed so the interactor's bounding box follows later model changes; Dispose
			// removes the same handler.
			model.BoundingBoxChanged = (View.EventBoundingBoxChanged)System.Delegate.Combine(model.BoundingBoxChanged, new View.EventBoundingBoxChanged(this.OnBoundingBoxChanged));

			// Seeds the interactor with the current world bounding box, since the change event
			// only covers later changes.
			Interactor.UpdateBoundingBox(Context.InteractorCamera, Context.Content.Model.CalculateWorldBoundingBox());

			Interactor.CustomAreaSelector = new CustomAreaSelector(viewport.ViewportContext);
			((CustomAreaSelector)Interactor.CustomAreaSelector).PropertyChanged += this.OnCustomAreaSelectorPropertyChanged;

			Context.InteractorCamera.AttachObserver(Interactor);
			// Attaching alone does not push camera state, so observers are updated once right
			// away.
			Context.InteractorCamera.UpdateObservers();

			this.MouseEventRouter = new MouseEventRouter(View.Viewport3D, Interactor, this.Context.InteractorCamera);

			Interactor.RollOverHighlight = (EventRollOverHighlight)System.Delegate.Combine(Interactor.RollOverHighlight, new EventRollOverHighlight(this.OnRolloverHighlight));
			Interactor.LeftMouseDoubleClick = (EventLeftMouseDoubleClick)System.Delegate.Combine(Interactor.LeftMouseDoubleClick, new EventLeftMouseDoubleClick(this.OnMouseLeftDoubleClick));
			Interactor.SingleSelector = (EventSingleSelector)System.Delegate.Combine(Interactor.SingleSelector, new EventSingleSelector(this.OnObjectSelected));

			// Tolerance passed to every markup, object and clipping-plane lookup under the mouse,
			// to the toleration context of the hit test and to the clipping-plane drag.
			SnapTolerance = 16;
			SymbolLibrary = Context.Content.Model.SymbolLibrary2D;
			// Each of the six symbols gets its own instance from its own template of the same
			// texture, so each can be placed independently during one draw.
			_facePointSymbol = SymbolLibrary.CreateSymbolInstance(SymbolLibrary.CreateTexturedTemplate(Resources.TolerationMark,Vector2.Zero));
			_cornerPointSymbol = SymbolLibrary.CreateSymbolInstance(SymbolLibrary.CreateTexturedTemplate(Resources.TolerationMark,Vector2.Zero));
			_edgePointSymbol = SymbolLibrary.CreateSymbolInstance(SymbolLibrary.CreateTexturedTemplate(Resources.TolerationMark,Vector2.Zero));
			_edgeStartPointSymbol = SymbolLibrary.CreateSymbolInstance(SymbolLibrary.CreateTexturedTemplate(Resources.TolerationMark,Vector2.Zero));
			_edgeEndPointSymbol = SymbolLibrary.CreateSymbolInstance(SymbolLibrary.CreateTexturedTemplate(Resources.TolerationMark,Vector2.Zero));
			_edgeMiddlePointSymbol = SymbolLibrary.CreateSymbolInstance(SymbolLibrary.CreateTexturedTemplate(Resources.TolerationMark,Vector2.Zero));
		}

		/// <summary>
		/// Disposes the mouse router first so no mouse input reaches the handlers while they are
		/// being removed.
		/// </summary>
		public void Dispose()
		{
			this.MouseEventRouter.Dispose();

			View model = Context.Content.Model;
			// Delegate.Remove with a freshly created delegate works because delegates over the
			// same target and method compare equal.
			model.BoundingBoxChanged = (View.EventBoundingBoxChanged)System.Delegate.Remove(model.BoundingBoxChanged, new View.EventBoundingBoxChanged(this.OnBoundingBoxChanged));

			Interactor.RollOverHighlight = (EventRollOverHighlight)System.Delegate.Remove(Interactor.RollOverHighlight, new EventRollOverHighlight(this.OnRolloverHighlight));
			Interactor.LeftMouseDoubleClick = (EventLeftMouseDoubleClick)System.Delegate.Remove(Interactor.LeftMouseDoubleClick, new EventLeftMouseDoubleClick(this.OnMouseLeftDoubleClick));
			Interactor.SingleSelector = (EventSingleSelector)System.Delegate.Remove(Interactor.SingleSelector, new EventSingleSelector(this.OnObjectSelected));
			((CustomAreaSelector)Interactor.CustomAreaSelector).PropertyChanged -= this.OnCustomAreaSelectorPropertyChanged;

			// After this point members that use Context, View or Interactor throw; the
			// IsAreaSelecting setter checks Interactor and becomes a no-op.
			View = null;
			Context = null;
			Interactor = null;
			SymbolLibrary = null;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler<SelectableItemEventArgs> SelectableItemRightClicked;
		public event EventHandler<SelectableItemEventArgs> SelectableItemLeftDblClicked;


		/// <summary>
		/// Called by the interactor on hover; cleared means the hover ended, so highlights are
		/// dropped instead of recomputed.
		/// </summary>
		private void OnRolloverHighlight(IInteractorCamera camera, Vector2 mousePosition, Vector2 viewSize, bool cleared)
		{
			if (cleared)
			{
				Context.HighlightedItems.Clear();
			}
			else
			{
				OnMouseMoved(mousePosition, viewSize);
				// Refreshed after OnMouseMoved so the cursor reflects the newly cached objects
				// under the mouse.
				InteractorCursors.RefreshCursor();
			}
		}

		private void OnMouseMoved(Vector2 mousePosition, Vector2 viewSize)
		{
			// Highlights are rebuilt only when the object under the mouse changed, which avoids
			// churn on every small move.
			if (UpdatedObjectsUnderMouse(mousePosition, viewSize))
			{
				UpdateHighlightedItems(mousePosition, viewSize);
			}

			if (IsPicking)
			{
				// While picking, the hit test runs on every move and is stored so AcceptPick and
				// CyclePickResults can reuse it.
				_hitTestResults = HitTest(mousePosition, viewSize);
				DrawPickResult(GetPickResult(_hitTestResults), viewSize);
			}
		}

		private void OnBoundingBoxChanged(Tekla.Common.Geometry.AxisAlignedBox3 boundingBox)
		{
			Interactor.UpdateBoundingBox(Context.InteractorCamera, boundingBox);
		}

		/// <summary>
		/// Ignored while picking so a double click cannot zoom or rotate in the middle of a pick.
		/// </summary>
		protected void OnMouseLeftDoubleClick(IInteractorCamera camera, Vector2 mousePosition, Vector2 viewSize)
		{
			if (IsPicking)
			{
				return;
			}

			if (this.SelectableItemUnderMouse != null)
			{
				if (this.SelectableEntityUnderMouse != null)
				{
					// Alt turns the camera to face the surface under the mouse; without it the
					// view zooms to the entity's bounding box.
					if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
					{
						RotateToItemUnderMouse();
					}
					else
					{
						this.ZoomTo(new ISelectableEntity[1] { this.SelectableEntityUnderMouse });
					}
				}

				// raise command after rotation and zooming -> if markup moved emphasize stays
				this.SelectableItemLeftDblClicked.Raise(this, new SelectableItemEventArgs(mousePosition, viewSize, this.SelectableItemUnderMouse));
			}
		}

		/// <summary>
		/// While picking, any selector type except Intersect accepts the current candidate;
		/// Intersect is the type that raises SelectableItemRightClicked elsewhere.
		/// </summary>
		private void OnObjectSelected(IInteractorCamera camera, Vector2 mousePosition, Vector2 viewSize, SelectorType selectorType)
		{
			if (IsPicking)
			{
				if (selectorType != SelectorType.Intersect)
				{
					AcceptPick();
				}
			}
			else
			{
				// Selection only applies while one of these five primary commands is active; other
				// commands leave the selection untouched.
				if (Interactor.PrimaryCommand == Interactor.PrimaryCommandEnum.Selector || Interactor.PrimaryCommand == Interactor.PrimaryCommandEnum.MarkupImage || Interactor.PrimaryCommand == Interactor.PrimaryCommandEnum.MarkupModel || Interactor.PrimaryCommand == Interactor.PrimaryCommandEnum.MarkupRedliner || Interactor.PrimaryCommand == Interactor.PrimaryCommandEnum.Zoom)
				{
					// Refreshed here because the click may come without a preceding hover update
					// at this position.
					UpdatedObjectsUnderMouse(mousePosition, viewSize);

					if (this.DynamicClippingPlaneUnderMouse != null)
					{
						// On a clipping plane only Intersect does anything; every other selector
						// type returns without changing the selection.
						if (selectorType != SelectorType.Intersect)
						{
							return;
						}

						// Wraps the plane with the world bounding box so handlers of the event get
						// the model's extent along with the plane.
						SelectableClippingPlane selectableClippingPlane = new SelectableClippingPlane(this.DynamicClippingPlaneUnderMouse, Context.Content.Model.CalculateWorldBoundingBox());
						SelectableItemEventArgs secondarySelectionArgs = new SelectableItemEventArgs(mousePosition, viewSize, selectableClippingPlane);
						this.SelectableItemRightClicked.Raise(this, secondarySelectionArgs);
					}
					else
					{
						// A markup linked to an entity yields both, so the set operation below
						// changes them together.
						var selectableItemsUnderMouse = GetAllLinkedSelectableItems(this.SelectableItemUnderMouse);
						switch (selectorType)
						{
							case SelectorType.AdditionIntersect:
								Context.SelectedItems.IntersectUnionWith(selectableItemsUnderMouse);
								break;
							case SelectorType.Add:
								Context.SelectedItems.UnionWith(selectableItemsUnderMouse);
								break;
							case SelectorType.Xor:
								Context.SelectedItems.SymmetricExceptWith(selectableItemsUnderMouse);
								break;
							case SelectorType.Remove:
								Context.SelectedItems.ExceptWith(selectableItemsUnderMouse);
								break;
							case SelectorType.Intersect:
								// Selection is changed only when it does not already strictly
								// contain the clicked items, so an Intersect click inside a larger
								// selection keeps that selection for the event.
								if (!Context.SelectedItems.IsProperSupersetOf(selectableItemsUnderMouse))
								{
									Context.SelectedItems.IntersectUnionWith(selectableItemsUnderMouse);
								}
								if (this.SelectableItemUnderMouse != null)
								{
									SelectableItemEventArgs secondarySelectionArgs = new SelectableItemEventArgs(mousePosition, viewSize, this.SelectableItemUnderMouse);
									this.SelectableItemRightClicked.Raise(this, secondarySelectionArgs);
								}
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// A clipping plane under the mouse takes over hover: a pan drag is pushed at the plane
		/// position instead of highlighting items.
		/// </summary>
		private void UpdateHighlightedItems(Vector2 mousePosition, Vector2 viewSize)
		{
			if (this.DynamicClippingPlaneUnderMouse != null)
			{
				DynamicClippingPlanePan customDrag = new DynamicClippingPlanePan(this.DynamicClippingPlaneUnderMouse);
				Interactor.PushPrimaryCommandCustomDrag(customDrag, this.DynamicClippingPlaneUnderMouse.Position, this.SnapTolerance);
			}
			else
			{
				var newHighlightedItems = GetAllLinkedSelectableItems(this.SelectableItemUnderMouse);
				// Order-sensitive comparison; since the linked list is built in a fixed order for
				// a given item, the same hover gives an equal sequence.
				bool areHighlightedItemsEqual = Context.HighlightedItems.SequenceEqual(newHighlightedItems);

				// Clearing only on a change keeps existing highlights when the mouse stays on the
				// same item.
				if (Context.HighlightedItems.Count > 0 && ! areHighlightedItemsEqual)
				{
					Context.HighlightedItems.Clear();
				}
				
				// Don't highlight everything together to real slow
				if (! areHighlightedItemsEqual && newHighlightedItems.Count() < 10)
				{
					foreach (var item in newHighlightedItems)
					{
						Context.HighlightedItems.Add(item);
					}

				}
				else
				{
					Context.HighlightedItems.IntersectUnionWith(newHighlightedItems);
				}
			}
		}

		/// <summary>
		/// Returns true when any of the three cached objects differs from what is under the mouse
		/// now, and then replaces all three together; two nulls count as unchanged. Example: markup
		/// unchanged but entity moved from A to null sets updated, and all three fields are
		/// rewritten.
		/// </summary>
		private bool UpdatedObjectsUnderMouse(Vector2 mousePosition, Vector2 viewSize)
		{
			bool updated = false;

			ISelectableMarkup selectableMarkup = GetSelectableMarkupUnderMouse(mousePosition, viewSize);
			ISelectableEntity selectableEntity = GetSelectableEntityUnderMouse(mousePosition, viewSize);
			var dynamicClippingPlaneUnderMouse = GetDynamicClippingPlaneUnderMouse(mousePosition, viewSize);

			if ((selectableMarkup != null && this.SelectableMarkupUnderMouse == null) || (this.SelectableMarkupUnderMouse != null && !this.SelectableMarkupUnderMouse.Equals(selectableMarkup)))
			{
				updated = true;
			}

			if ((selectableEntity != null && this.SelectableEntityUnderMouse == null) || (this.SelectableEntityUnderMouse != null && !this.SelectableEntityUnderMouse.Equals(selectableEntity)))
			{
				updated = true;
			}

			if ((dynamicClippingPlaneUnderMouse != null && this.DynamicClippingPlaneUnderMouse == null) || (this.DynamicClippingPlaneUnderMouse != null && !this.DynamicClippingPlaneUnderMouse.Equals(dynamicClippingPlaneUnderMouse)))
			{
				updated = true;
			}

			if (updated)
			{
				this.SelectableMarkupUnderMouse = selectableMarkup;
				this.SelectableEntityUnderMouse = selectableEntity;
				this.DynamicClippingPlaneUnderMouse = dynamicClippingPlaneUnderMouse;
			}

			return updated;
		}

		private ISelectableMarkup GetSelectableMarkupUnderMouse(Vector2 mousePosition, Vector2 viewSize)
		{
			// markups have priority
			var markupEntity = Context.InteractorCamera.GetMarkupEntity(mousePosition, viewSize, SnapTolerance);
			if (markupEntity != null)
			{
				return Context.GetSelectableMarkup(markupEntity);
			}

			return null;
		}

		/// <summary>
		/// Returns null both when nothing is hit and when the hit object has no selectable
		/// counterpart.
		/// </summary>
		private ISelectableEntity GetSelectableEntityUnderMouse(Vector2 mousePosition, Vector2 viewSize)
		{
			var referenceObject = Context.InteractorCamera.GetForeignObject(mousePosition, viewSize, SnapTolerance);
			if (referenceObject != null)
			{
				ISelectableEntity selectableEntity = Context.GetSelectableEntity(referenceObject);
				if (selectableEntity != null)
				{
					return selectableEntity;
				}
			}

			return null;
		}

		/// <summary>
		/// Examples: null gives an empty list; an entity gives [entity]; a markup whose DataObject
		/// is a SelectableEntity gives [markup, entity].
		/// </summary>
		private static IEnumerable<ISelectableItem> GetAllLinkedSelectableItems(ISelectableItem item)
		{
			List<ISelectableItem> selectableItems = new List<ISelectableItem>();
			if(item != null)
			{
				selectableItems.Add(item);
			}

			SelectableMarkup markup = item as SelectableMarkup;
			if (markup != null)
			{
				SelectableEntity entity = markup.DataObject as SelectableEntity;
				if(entity != null)
				{
					selectableItems.Add(entity);
				}
			}

			return selectableItems;
		}

		/// <summary>
		/// Throws for PickTypes.None or a null callback; an active pick is cancelled first, so its
		/// callback receives an empty PickResult before the new pick starts.
		/// </summary>
		public void Pick(PickTypes pickTypes, Action<PickResult> callback, Func<PickResult, bool> previewSnapResult = null, Func<PickResult, bool> previewPickResult = null)
		{
			if (pickTypes == PickTypes.None)
			{
				throw new ArgumentException("Invalid pick type.", "pickTypes");
			}

			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}

			if (IsPicking)
			{
				CancelPick();
			}

			BeginPicking(pickTypes, callback, previewSnapResult, previewPickResult);
		}

		/// <summary>
		/// Builds the result from the last hit test, then applies the snap filter and the pick
		/// veto; if any check fails, picking continues unchanged.
		/// </summary>
		public void AcceptPick()
		{
			if (_hitTestResults != null && _pickCallback != null)
			{
				PickResult pickResult = GetPickResult(_hitTestResults);
				if (pickResult != null)
				{
					if (_previewPickResult == null || _previewPickResult(pickResult))
					{
						// The callback is copied because EndPicking nulls the field, and it is
						// called after EndPicking so it can start a new Pick without that pick
						// being wiped.
						Action<PickResult> callback = _pickCallback;
						EndPicking();
						callback(pickResult);
					}
				}
			}
		}

		/// <summary>
		/// An empty PickResult tells the callback the pick was cancelled; with no pick active this
		/// only resets state and hides drawn marks.
		/// </summary>
		public void CancelPick()
		{
			Action<PickResult> callback = _pickCallback;
			EndPicking();
			if (callback != null)
			{
				callback(new PickResult());
			}
		}

		/// <summary>
		/// Cycles at most Count times to find the next candidate the snap filter accepts and draws
		/// the first one found. Example: Count 3, first cycled result rejected, second accepted:
		/// two cycles, then stop. If none passes, the drawing stays as it was.
		/// </summary>
		public bool CyclePickResults()
		{
			if (_hitTestResults != null)
			{
				for (int i = 0; i < _hitTestResults.Count; ++i)
				{
					_hitTestResults.Cycle();
					PickResult pickResult = GetPickResult(_hitTestResults);
					if (pickResult != null)
					{
						DrawPickResult(pickResult, View.Viewport3D.ViewSize);
						break;
					}
				}
			}

			// Result reports whether picking is active, not whether a candidate was found.
			return IsPicking;
		}

		private void BeginPicking(PickTypes pickTypes, Action<PickResult> callback, Func<PickResult, bool> previewSnapResult, Func<PickResult, bool> previewPickResult)
		{
			// Selection and highlights are cleared so they do not compete with the pick marks.
			Context.SelectedItems.Clear();
			Context.HighlightedItems.Clear();

			_pick = pickTypes;
			_pickCallback = callback;
			_previewSnapResult = previewSnapResult;
			_previewPickResult = previewPickResult;
			_hitTestResults = null;

			IsPicking = true;
			RemoveDrawnPickResults();
		}

		private void EndPicking()
		{
			_pick = PickTypes.None;
			_pickCallback = null;
			_previewSnapResult = null;
			_previewPickResult = null;
			_hitTestResults = null;

			IsPicking = false;
			RemoveDrawnPickResults();
		}

		private HitTestResults HitTest(Vector2 mousePosition, Vector2 viewSize)
		{
			// Stays null when the geometry pick fails or yields no normal, so the hit test then
			// has no surface plane.
			Plane3? planeGeometryPickOutput = null;
			Vector3 position;
			UnitVector3? normal;
			if (Context.InteractorCamera.GeometryPickWithNormal(mousePosition, viewSize, out position, out normal) && normal.HasValue)
			{
				planeGeometryPickOutput = new Plane3(normal.Value, position);
			}

			Vector3? cursorRay = null;
			Vector3 cursorPosition;
			UnitVector3 cursorDirection;
			if (Context.InteractorCamera.ConvertViewToWorld(ref mousePosition, ref viewSize, out cursorPosition, out cursorDirection))
			{
				// A point 1000 units along the cursor ray from its origin; stays null if
				// view-to-world conversion fails.
				cursorRay = cursorPosition + cursorDirection * 1000.0;
			}

			return new HitTestResults(_pick, planeGeometryPickOutput, position, cursorRay, Context.InteractorCamera.GetTolerationContext(mousePosition, viewSize, SnapTolerance));
		}

		/// <summary>
		/// Hides all six symbols and removes both temporary graphics, whichever were shown before.
		/// </summary>
		private void RemoveDrawnPickResults()
		{
			RemoveSymbol(_cornerPointSymbol);
			RemoveSymbol(_edgePointSymbol);
			RemoveSymbol(_edgeStartPointSymbol);
			RemoveSymbol(_edgeEndPointSymbol);
			RemoveSymbol(_edgeMiddlePointSymbol);
			RemoveSymbol(_facePointSymbol);
			Context.Content.RemoveTemporaryGraphics(_edgeGraphics);
			Context.Content.RemoveTemporaryGraphics(_faceGraphics);
		}

		/// <summary>
		/// Old marks are removed first, so at most one candidate is shown; a null result only
		/// clears.
		/// </summary>
		private void DrawPickResult(PickResult pickResult, Vector2 viewSize)
		{
			RemoveDrawnPickResults();

			if (pickResult != null)
			{
				switch (pickResult.PointType)
				{
					case PickResultPointType.CornerPoint:
						AddSymbol(_cornerPointSymbol, pickResult.Point.Value);
						break;
					case PickResultPointType.EdgePoint:
						AddSymbol(_edgePointSymbol, pickResult.Point.Value);
						break;
					case PickResultPointType.EdgeMiddlePoint:
						AddSymbol(_edgeMiddlePointSymbol, pickResult.Point.Value);
						break;
				}

				// An edge shows its two end symbols plus the segment itself as temporary graphics.
				if (pickResult.LineSegmentType == PickResultLineSegmentType.Edge)
				{
					AddSymbol(_edgeStartPointSymbol, pickResult.LineSegment.Value.NegativeEnd);
					AddSymbol(_edgeEndPointSymbol, pickResult.LineSegment.Value.PositiveEnd);
					_edgeGraphics = new MarkupEntityMultiMaterial();
					_edgeGraphics.AddSegments3(new[] { pickResult.LineSegment.Value }, MarkupMaterialType.Basic);
					Context.Content.AddTemporaryGraphics(_edgeGraphics);
				}

				if (pickResult.PointType == PickResultPointType.FacePoint)
				{
					if (pickResult.PlaneType == PickResultPlaneType.Face)
					{
						// The highlight is scaled by the camera scale factor at that point times
						// 20, so its on-screen size stays about the same at any zoom.
						double scaleFactor = GraphicsHelper.CalculateScaleFactor(Context.InteractorCamera, viewSize, pickResult.Point.Value);
						var planeHighlight = GraphicsHelper.GeneratePlaneHighlight(pickResult.Point.Value, pickResult.Plane.Value.Normal, scaleFactor * 20);
						_faceGraphics = new MarkupEntityMultiMaterial();
						_faceGraphics.AddSegments3(planeHighlight, MarkupMaterialType.Basic);
						Context.Content.AddTemporaryGraphics(_faceGraphics);
					}
					else
					{
						AddSymbol(_facePointSymbol, pickResult.Point.Value);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the snap filter rejects the candidate, which callers treat as no
		/// result.
		/// </summary>
		private PickResult GetPickResult(HitTestResults hitTestResults)
		{
			PickResult pickResult = hitTestResults.ToPickResult();
			if (_previewSnapResult == null || _previewSnapResult(pickResult))
			{
				return pickResult;
			}

			return null;
		}

		public int CreateDefaultCursor(Bitmap bitmap, int hotSpotX, int hotSpotY, int transparentColorKeyRed, int transparentColorKeyGreen, int transparentColorKeyBlue)
		{
			return InteractorCursors.CreateDefaultCursor(bitmap, hotSpotX, hotSpotY, transparentColorKeyRed, transparentColorKeyGreen, transparentColorKeyBlue);
		}

		public bool TrySetDefaultCursor(int cursorId)
		{
			return InteractorCursors.TrySetDefaultCursor(cursorId);
		}

		public void ClearDefaultCursor()
		{
			InteractorCursors.ClearDefaultCursor();
		}

		/// <summary>
		/// Positions are divided by 1000 before reaching the symbol library. Example: (2500, 0,
		/// 1000) becomes (2.5, 0, 1).
		/// </summary>
		private void AddSymbol(int symbol, Vector3 position)
		{
			SymbolLibrary.SetPosition(symbol, position / 1000.0);
		}

		private void RemoveSymbol(int symbol)
		{
			// Hides a symbol by moving it to a distant fixed point rather than deleting it, so the
			// same id can be shown again by AddSymbol.
			SymbolLibrary.SetPosition(symbol, new Vector3(9e10, 9e10, 9e10));
		}

		private DynamicClippingPlane GetDynamicClippingPlaneUnderMouse(Vector2 mousePosition, Vector2 viewSize)
		{
			return Context.InteractorCamera.GetClippingPlane(mousePosition, viewSize, SnapTolerance);
		}

		/// <summary>
		/// Throws on null; an empty sequence leaves the camera unchanged, since Aggregate needs at
		/// least one box.
		/// </summary>
		public void ZoomTo(IEnumerable<ISelectableItem> selectableItems)
		{
			if (selectableItems == null)
			{
				throw new ArgumentNullException("selectableItems");
			}

			if (selectableItems.Any())
			{
				AxisAlignedBox3 boundingBox = selectableItems.Select(i => i.BoundingBox).Aggregate((merged, next) => merged.CreateMergedWith(next));
				ZoomToBoundingBox(boundingBox);
			}
		}

		public void ZoomToSelectedItems()
		{
			ZoomTo(Context.SelectedItems);
		}

		public void ZoomToWorldArea()
		{
			ZoomToBoundingBox(Context.Content.Model.CalculateWorldBoundingBox());
		}

		/// <summary>
		/// Builds a copy of the current camera, changes it and assigns it back, so the change
		/// applies in one step; the cast needs the interactor camera to be a ViewportCamera.
		/// </summary>
		private void ZoomToBoundingBox(AxisAlignedBox3 boundingBox)
		{
			var camera = new ViewportCamera((ViewportCamera)Context.InteractorCamera);
			if (camera.ProjectionType == ProjectionTypeEnum.Orthographic)
			{
				Vector2 minimum = new Vector2(0, 0);
				Vector2 maximum = new Vector2(0, 0);

				var viewSize = View.Viewport3D.ViewSize;
				// Bits of i choose min or max per axis to visit the eight box corners. Example: i
				// = 5 (binary 101) gives MinX, MaxY, MinZ.
				for (int i = 0; i < 8; ++i)
				{
					Vector3 position = new Vector3(0, 0, 0);
					position.X = ((i & 1) == 1) ? boundingBox.MinX : boundingBox.MaxX;
					position.Y = ((i & 2) == 2) ? boundingBox.MinY : boundingBox.MaxY;
					position.Z = ((i & 4) == 4) ? boundingBox.MinZ : boundingBox.MaxZ;

					Vector2 viewPosition;
					Context.InteractorCamera.ConvertWorldToView(ref position, ref viewSize, out viewPosition);

					// The first corner seeds both bounds so the min/max start from a real
					// projected point rather than zero.
					if (i == 0)
					{
						minimum = viewPosition;
						maximum = viewPosition;
					}

					minimum.X = Math.Min(minimum.X, viewPosition.X);
					maximum.X = Math.Max(maximum.X, viewPosition.X);
					minimum.Y = Math.Min(minimum.Y, viewPosition.Y);
					maximum.Y = Math.Max(maximum.Y, viewPosition.Y);
				}

				var extent = maximum - minimum;
				// Extent and view size are both kept at 10 or more, so a flat box or tiny view
				// does not give a zero or extreme ratio.
				extent.X = Math.Max(10, extent.X);
				extent.Y = Math.Max(10, extent.Y);

				viewSize.X = Math.Max(10, viewSize.X);
				viewSize.Y = Math.Max(10, viewSize.Y);

				// Scales by the larger of width and height ratio with a 1.25 margin. Example:
				// extent 400x200 in an 800x600 view gives ratios 0.5 and 0.33, so ViewScale is
				// multiplied by 0.625.
				camera.ViewScale *= 1.25 * Math.Max(extent.X / viewSize.X, extent.Y / viewSize.Y);

				Plane3 attachmentPlane = new Plane3(Context.Camera.Direction, Context.Camera.Location);
				Line3 line = new Line3(boundingBox.Center, Context.Camera.Direction);
				// Moves the camera within its current view plane onto the line through the box
				// center, recentering without changing depth.
				camera.Location = IntersectionPlane3.IntersectionWith(attachmentPlane, line).GetValueOrDefault();
			}
			else
			{
				// The largest box extent stands in for the radius; distance = radius / tan(angle /
				// 2) * 2.5. Example: extent 10 and a view angle of pi/3 give about 17.3 * 2.5 =
				// 43.3.
				double boundingSphereRadius = Math.Max(boundingBox.ExtentX, Math.Max(boundingBox.ExtentY, boundingBox.ExtentZ));
				double distance = (boundingSphereRadius / Math.Tan(camera.ViewAngle / 2.0)) * 2.5;
				camera.Location = boundingBox.Center - camera.Direction * distance;
			}

			Context.Camera = camera;
		}

		/// <summary>
		/// Uses the viewport's current mouse position; does nothing if the geometry pick fails or
		/// returns no normal.
		/// </summary>
		public void RotateToItemUnderMouse()
		{
			Vector3 position;
			UnitVector3? normal;
			if (Context.InteractorCamera.GeometryPickWithNormal(this.View.Viewport3D.ViewMousePosition, View.Viewport3D.ViewSize, out position, out normal))
			{
				if (normal.HasValue)
				{
					RotateTo(normal.Value, position);
				}
			}
		}

		/// <summary>
		/// Keeps the current distance to the point, places the camera along direction from it and
		/// looks back at it.
		/// </summary>
		public void RotateTo(UnitVector3 direction, Vector3 position)
		{
			var camera = new ViewportCamera((ViewportCamera)Context.InteractorCamera);
			var distance = (position - Context.InteractorCamera.Location).Length;

			camera.Location = position + distance * direction;
			camera.Direction = (direction * -1).GetNormalized();

			if (!camera.Direction.IsParallel(UnitVector3.UnitZ))
			{
				// For a unit direction d, d x (Z x d) equals Z minus its component along d, so up
				// is world Z projected onto the view plane.
				camera.VectorUp = camera.Direction.UnitCross(UnitVector3.UnitZ.UnitCross(camera.Direction));
			}
			else
			{
				// Looking straight along Z has no projection of world Z, so the horizontal part of
				// the move from new to old location, with its sign flipped by its Z sign, is used
				// as up instead.
				var right = Context.InteractorCamera.Location - camera.Location;
				var vectorUp = new Vector3(Math.Sign(right.Z) * right.X, Math.Sign(right.Z) * right.Y, 0);
				camera.VectorUp = camera.Direction.UnitCross(vectorUp.Cross((Vector3)camera.Direction));
			}

			Context.InteractorCamera.SetCamera(camera, true);
		}

		/// <summary>
		/// Forwards only the IsAreaSelecting change from the area selector, so bindings on this
		/// object see selector-driven changes too.
		/// </summary>
		private void OnCustomAreaSelectorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsAreaSelecting")
			{
				this.PropertyChanged.Raise(this, "IsAreaSelecting");
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			this.PropertyChanged.Raise(this, propertyName);
		}

		public Viewport View { get; private set; }
		public ViewportContext Context { get; private set; }

		public ICommandCustomMarkupEvents RedlineMarker
		{
			get
			{
				return Interactor.CustomMarkupFreehand;
			}
			set
			{
				Interactor.CustomMarkupFreehand = value;
			}
		}

		private SymbolLibrary2D SymbolLibrary { get; set; }
		private Interactor Interactor { get; set; }
		private InteractorCursor InteractorCursors { get; set; }
		private MouseEventRouter MouseEventRouter { get; set; }
		public bool IsAreaSelecting
		{
			get
			{
				// True when area selection is forced or the custom selector is currently dragging
				// an area.
				return Interactor.ForceAreaSelection || ((CustomAreaSelector)Interactor.CustomAreaSelector).IsAreaSelecting;
			}
			set
			{
				if (Interactor != null)
				{
					// Raises the change only when the forced flag actually changes, avoiding
					// redundant notifications.
					if (Interactor.ForceAreaSelection != value)
					{
						Interactor.ForceAreaSelection = value;
						RaisePropertyChanged("IsAreaSelecting");
					}
				}
			}
		}
		public bool IsRedlineMarkerActive
		{
			get
			{
				return _isMarkerActive;
			}
			set
			{
				// Notifies first, then begins or ends freehand drawing on the interactor, so
				// setting the same value twice does not start freehand twice.
				if (value != _isMarkerActive)
				{
					_isMarkerActive = value;

					RaisePropertyChanged("IsRedlineMarkerActive");

					if (_isMarkerActive)
					{
						Interactor.BeginFreehand();
					}
					else
					{
						Interactor.EndFreehand();
					}
				}
			}
		}

		public double SnapTolerance { get; set; }

		public ISelectableItem SelectableItemUnderMouse
		{
			get
			{
				// Markup wins over entity when both are under the mouse.
				return SelectableMarkupUnderMouse == null ? SelectableEntityUnderMouse : SelectableMarkupUnderMouse;
			}
		}

		public ISelectableEntity SelectableEntityUnderMouse { get; private set; }
		public ISelectableMarkup SelectableMarkupUnderMouse { get; private set; }
		public DynamicClippingPlane DynamicClippingPlaneUnderMouse { get; private set; }

		/// <summary>
		/// Set only by BeginPicking and EndPicking; it decides whether mouse moves hit-test and
		/// whether clicks accept a pick.
		/// </summary>
		internal bool IsPicking { get; private set; }
	}
}
