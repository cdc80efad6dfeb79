/*
 * Extension helpers that send picking and markup bookkeeping to the view's orthogonal or
 * perspective call, chosen by the camera's projection type, passing either view scale or view
 * angle. The markup helpers detach or swap a markup's entity on the view and keep the caller's
 * attached dictionary, keyed by entity, in step with what the view holds, then record the visual
 * state on the markup. The pick helpers either pass a tolerance through or compare the distance
 * the view reports against it. CreateCursor and CreateMarkupEntity turn workspace objects into the
 * arguments the viewport and view accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Toolkit;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Wpf;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
	static class Extensions
	{
		/// <summary>
		/// Hands the hot spot, bitmap and the transparent colour's red, green and blue channels to
		/// the viewport and returns its int result unchanged.
		/// </summary>
		public static int CreateCursor(this IViewportCursor viewportCursor, MouseCursor mouseCursor)
		{
			return
				viewportCursor.CreateCursorFromBitmap(
				  mouseCursor.HotSpot.X,
				  mouseCursor.HotSpot.Y,
				  mouseCursor.CursorBitmap,
				  mouseCursor.TransparentColor.R,
				  mouseCursor.TransparentColor.G,
				  mouseCursor.TransparentColor.B);
		}

		/// <summary>
		/// Builds one markup entity from 2D segments given in view pixels, with Y growing downward,
		/// by re-centring every end point and anchoring the set in front of the camera.
		/// </summary>
		public static MarkupEntity CreateMarkupEntity(this ICamera camera, Vector2 viewSize, 
			IEnumerable<Segment2> segments)
		{
			var markupEntity = new MarkupEntityMultiMaterial(null);
			// The segments are anchored at a point 10000 units from the camera along its view
			// direction.
			var cameraLocation = new PositionVector(camera.Location + 10000 * camera.Direction);

			// Moves the origin to the view centre and flips Y so up is positive: in an 800×600
			// view, (100, 50) becomes (-300, 250) and (0, 0) becomes (-400, 300).
			Func<Vector2, Vector2> transform =
				point => new Vector2(point.X - viewSize.X / 2, viewSize.Y / 2 - point.Y);

			markupEntity.AddSegments2(
				cameraLocation,
				from s in segments
				select new Segment2(transform(s.PositiveEnd), transform(s.NegativeEnd)));

			return markupEntity;
		}

		/// <summary>
		/// Detaches only this markup's current entity and drops it from attached; a markup with no
		/// entity leaves both view and dictionary untouched.
		/// </summary>
		public static void DetachMarkup(this View view, WorkspaceMarkup markup,
			IDictionary<MarkupEntity, WorkspaceMarkup> attached)
		{
			var markupEntity = markup.GetMarkupEntity();
			if (markupEntity == null)
				return;

			var markupEntities = new List<MarkupEntity> { markupEntity };
			view.DetachMarkupEntities(markupEntities, false);
			attached.Remove(markupEntity);
		}

		/// <summary>
		/// The state is set even when the markup had no entity to detach.
		/// </summary>
		public static void DetachMarkup(this View view, WorkspaceMarkup markup, VisualState visualState,
			IDictionary<MarkupEntity, WorkspaceMarkup> attached)
		{
			view.DetachMarkup(markup, attached);
			markup.State = visualState;
		}

		/// <summary>
		/// Detaches the entities of all markups that have one in a single view call, then removes
		/// each of them from attached.
		/// </summary>
		public static void DetachMarkups(this View view, IEnumerable<WorkspaceMarkup> markups,
			IDictionary<MarkupEntity, WorkspaceMarkup> attached)
		{
			var markupEntities =
				from m in markups
				where m.GetMarkupEntity() != null
				select m.GetMarkupEntity();

			view.DetachMarkupEntities(markupEntities, true);
			// markupEntities is a deferred query, so this loop runs it again and calls
			// GetMarkupEntity again for each markup.
			foreach (var markupEntity in markupEntities)
				if (markupEntity != null)
					attached.Remove(markupEntity);
		}

		/// <summary>
		/// Unlike the overload above, entities are detached in one view call per markup Type, and
		/// every markup gets the new state, including those without an entity.
		/// </summary>
		public static void DetachMarkups(this View view, IEnumerable<WorkspaceMarkup> markups, 
			VisualState visualState, IDictionary<MarkupEntity, WorkspaceMarkup> attached)
		{
			var markupEntities =
				from markup in markups
				select new { markup, markup.Type };

			markupEntities =
				from c in markupEntities
				where c.markup.GetMarkupEntity() != null
				select c;

			// Each group holds the entities of one markup Type: two markups of type A and one of
			// type B give two DetachMarkupEntities calls.
			var markupsByTypeEntities =
				from c in markupEntities
				group c.markup by c.Type into typeGroup
				select from m in typeGroup
					   select m.GetMarkupEntity();

			foreach (var meg in markupsByTypeEntities)
			{
				view.DetachMarkupEntities(meg, true);

				foreach (var markupEntity in meg.Where(markupEntity => markupEntity != null))
				{
					attached.Remove(markupEntity);
				}
			}

			markups.ForEach(m => m.State = visualState);
		}

		/// <summary>
		/// Moves a markup to a new visual state: if that state selects a different entity, the old
		/// one is detached and leaves attached, and the new one is attached under the markup's Type
		/// and added to attached.
		/// </summary>
		public static void SetMarkupState(this View view, WorkspaceMarkup markup, VisualState visualState,
			MarkupEntityState markupEntityState, IDictionary<MarkupEntity, WorkspaceMarkup> attached)
		{
			var oldMarkupEntity = markup.GetMarkupEntity();
			var newMarkupEntity = markup.GetMarkupEntity(visualState);

			if (oldMarkupEntity != newMarkupEntity)
			{
				if (oldMarkupEntity != null)
				{
					var markupEntities = new List<MarkupEntity> { oldMarkupEntity };
					view.DetachMarkupEntities(markupEntities, false);
					attached.Remove(oldMarkupEntity);
				}

				if (newMarkupEntity != null)
				{
					var markupEntities = new List<MarkupEntity> { newMarkupEntity };
					view.AttachMarkupEntities(markup.Type, markupEntities, false);
					// Add on an IDictionary throws if the entity is already a key, so the entity
					// must not be registered beforehand.
					attached.Add(newMarkupEntity, markup);
				}
			}

			// The entity state is applied to the new entity whether or not it was just swapped in.
			if (newMarkupEntity != null)
			{
				var markupEntities = new List<MarkupEntity> { newMarkupEntity };
				view.SetMarkupStates(markupEntities, markupEntityState);
			}

			// The markup's State is only updated after the view and attached have been changed.
			markup.State = visualState;
		}

		/// <summary>
		/// Puts item into bitSet or bitCleared according to how the masked bits differ between
		/// source and target; if they match, nothing is added. Only a source holding every mask bit
		/// counts as cleared: with a one-bit mask, source with the bit and target without goes to
		/// bitCleared, and the reverse goes to bitSet.
		/// </summary>
		public static void AddToList<T>(this T item, VisualState source, VisualState target, VisualState mask, 
			List<T> bitSet, List<T> bitCleared)
		{
			var sourceBits = source & mask;
			var targetBits = target & mask;

			if (sourceBits == targetBits)
				return;

			if (sourceBits == mask)
				bitCleared.Add(item);
			else
				bitSet.Add(item);
		}

		/// <summary>
		/// A KeyNotFoundException from the view is caught and only logged, so removing a file that
		/// is not in the view does not throw.
		/// </summary>
		public static void RemoveReferenceFile(this View view, ReferenceFile referenceFile)
		{
			try
			{
				view.RemoveReferenceObjects(referenceFile.ReferenceObjectCollection);
			}
			catch(KeyNotFoundException)
			{
				DebugOutput.WriteLine(view, "ReferenceFile not found in the view.");
			}
		}

		/// <summary>
		/// Tries the general markup hit test first, and if it hits nothing or too far away, retries
		/// with the Segment3 test. With tolerance 5, a first hit at distance 7 is replaced by a
		/// segment hit at 3, which is returned.
		/// </summary>
		public static MarkupEntityHitTestContext HitTestMarkupEntity(this View view, ICamera camera, Vector2 point,
			Vector2 viewSize, double tolerance)
		{

			double distance;
			MarkupEntityHitTestContext hit =
				camera.ProjectionType == ProjectionType.Orthogonal
					? view.HitTestMarkupEntityOrthogonal(camera.Location,
														 camera.Direction,
														 camera.Up,
														 point,
														 viewSize,
														 camera.ViewScale,
														 out distance)
					: view.HitTestMarkupEntityPerspective(camera.Location,
														  camera.Direction,
														  camera.Up,
														  point,
														  viewSize,
														  camera.ViewAngle,
														  out distance);
			// The second call overwrites distance, so the final check below judges only the
			// retry's result.
			if (hit == null || distance >= tolerance)
				hit = camera.ProjectionType == ProjectionType.Orthogonal
						  ? view.HitTestMarkupEntitySegment3Orthogonal(camera.Location,
																	   camera.Direction,
																	   camera.Up,
																	   point,
																	   viewSize,
																	   camera.ViewScale,
																	   out distance)
						  : view.HitTestMarkupEntitySegment3Perspective(camera.Location,
																		camera.Direction,
																		camera.Up,
																		point,
																		viewSize,
																		camera.ViewAngle,
																		out distance);

			// The comparison is strict, so a hit exactly at the tolerance is dropped.
			return distance < tolerance ? hit : null;
		}

		public static MarkupEntity PickMarkupEntity(this View view, ICamera camera, Vector2 point,
			Vector2 viewSize, double tolerance)
		{
			var hitTestContext = view.HitTestMarkupEntity(camera, point, viewSize, tolerance);
			if (hitTestContext == null)
				return null;

			return hitTestContext.MarkupEntity;
		}

		/// <summary>
		/// Area pick: the perspective call takes the view angle, the orthogonal call the view
		/// scale.
		/// </summary>
		public static IEnumerable<MarkupEntity> PickMarkupEntities(this View view, ICamera camera, 
			Vector2 viewSize, bool inclusive, IEnumerable<DynamicClippingPlane> planes)
		{
			return camera.ProjectionType == ProjectionType.Perspective ?
				view.MarkupEntityPickPerspective(
				camera.Location, camera.Direction, camera.Up, camera.ViewAngle, viewSize, inclusive, planes) :
				view.MarkupEntityPickOrthogonal(
				camera.Location, camera.Direction, camera.Up, camera.ViewScale, viewSize, inclusive, planes);
		}

		public static ReferenceObject PickReferenceObject(this View view, ICamera camera, Vector2 point,
			Vector2 viewSize, double tolerance)
		{
			return camera.ProjectionType == ProjectionType.Perspective
					 ? view.HitTestReferenceObjectPerspective(camera.Location,
															  camera.Direction,
															  camera.Up,
															  point,
															  viewSize,
															  camera.ViewAngle,
															  tolerance).ReferenceObject
					 : view.HitTestReferenceObjectOrthogonal(camera.Location,
															 camera.Direction,
															 camera.Up,
															 point,
															 viewSize,
															 camera.ViewScale,
															 tolerance).ReferenceObject;
		}

		/// <summary>
		/// The orthogonal call gets no view size, and inclusive comes before the view size here,
		/// unlike the markup area pick.
		/// </summary>
		public static IEnumerable<ReferenceObject> PickReferenceObjects(this View view, ICamera camera,
			Vector2 viewSize, bool inclusive, IEnumerable<DynamicClippingPlane> planes)
		{
			return camera.ProjectionType == ProjectionType.Perspective
					 ? view.ReferenceObjectPickPerspective(camera.Location, camera.Direction, 
														   camera.Up, inclusive, viewSize, 
														   camera.ViewAngle, planes)
					 : view.ReferenceObjectPickOrthogonal(camera.Location, camera.Direction,
														  camera.Up, inclusive, camera.ViewScale, planes);
		}

		/// <summary>
		/// Returns the nearest clipping plane hit, or null when the reported distance reaches the
		/// tolerance.
		/// </summary>
		public static DynamicClippingPlane PickDynamicClippingPlane(this View view, ICamera camera, Vector2 point,
			Vector2 viewSize, double tolerance)
		{
			double distance;

			var hit
				= camera.ProjectionType == ProjectionType.Perspective
					  ? view.HitTestDynamicClippingPlanesPerspective(camera.Location,
																	 camera.Direction,
																	 camera.Up,
																	 point,
																	 viewSize,
																	 camera.ViewAngle,
																	 out distance)
					  : view.HitTestDynamicClippingPlanesOrthogonal(camera.Location,
																	camera.Direction,
																	camera.Up,
																	point,
																	viewSize,
																	camera.ViewScale,
																	out distance);

			return distance >= tolerance ? null : hit;
		}

		/// <summary>
		/// Any exception from the hit test is logged and swallowed, so callers receive null rather
		/// than an exception.
		/// </summary>
		public static IEnumerable<RebarGeometry> PickReinforcingObjects(this View view, ICamera camera, 
			Vector2 point, Vector2 viewSize, double tolerance)
		{
			try
			{
				return camera.ProjectionType == ProjectionType.Perspective ?
					view.HitTestRebarGeometriesPerspective(camera.Location, camera.Direction, 
					 camera.Up, point, viewSize, camera.ViewAngle, tolerance) :
					view.HitTestRebarGeometriesOrthogonal(camera.Location, camera.Direction, 
					 camera.Up, point, viewSize, camera.ViewScale, tolerance);
			}
			catch (Exception ex)
			{
				DebugOutput.WriteLine("PickReinforcingObject crashed:", ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Hit-tests every grid plane and pairs each hit line with its plane. The plane chosen is
		/// the one whose line has a closest point to the pick ray nearest the camera. It returns
		/// that plane, all of its hit lines and that point, or null when nothing is hit.
		/// </summary>
		public static GridHitTestContext PickGridLines(this View view, ICamera camera, Vector2 point,
			Vector2 viewSize, double tolerance)
		{
			// The perspective test gets the angle as an Angle and the tolerance cast to int, so
			// 2.9 becomes 2; the orthogonal test keeps the double.
			var lines = view.GridPlanes.SelectMany(
			 gridPlane => camera.ProjectionType == ProjectionType.Perspective ?
				   gridPlane.HitTestGridLinesPerspective(camera.Location, camera.Direction,
				   camera.Up, point, viewSize, Angle.FromDegrees(camera.ViewAngle), (int)tolerance) :
				   gridPlane.HitTestGridLinesOrthogonal(camera.Location, camera.Direction,
				   camera.Up, point, viewSize, camera.ViewScale, tolerance),
				   (gridPlane, hit) => new Tuple<GridLine, GridPlane>(hit, gridPlane));

			// lines is a deferred SelectMany, so Any, the loop below and the final query each run
			// the hit tests again.
			if (!lines.Any())
				return null;

			var distance = double.PositiveInfinity;
			var ray = camera.ViewToWorld(point, viewSize);
			var result = new Vector3();
			GridPlane selectedGrid = null;
			foreach (var l in lines)
			{
				var gridLineSegment = l.Item1 as GridLineSegment;
				// The pick ray comes from ViewToWorld; p is the point on the grid segment closest
				// to that ray.
				var p = Tekla.Common.Geometry.DistanceSegment3.ClosestPointTo(gridLineSegment.Segment, ray);
				var d = Tekla.Common.Geometry.DistanceVector3.DistanceTo(camera.Location, p);
				// The strict comparison keeps the first of equally distant lines.
				if (d < distance)
				{
					result = p;
					distance = d;
					selectedGrid = l.Item2;
				}
			}

			// Every hit line of the selected plane is returned, not only the nearest one.
			return new GridHitTestContext(
				selectedGrid, from l in lines where l.Item2 == selectedGrid select l.Item1, result);
		}

		/// <summary>
		/// Returns the picked point and optional normal, or null when the view's pick reports
		/// failure.
		/// </summary>
		public static GeometryPoint PickGeometry(this View view, ICamera camera, Vector2 point, Vector2 viewSize)
		{

			Vector3 pickPoint;
			UnitVector3? pickNormal;

			var result =
				camera.ProjectionType == ProjectionType.Perspective
					? view.GeometryPickPerspective(camera.Location,
												   camera.Direction,
												   camera.Up,
												   point,
												   viewSize,
												   camera.ViewAngle,
												   true,
												   out pickPoint,
												   out pickNormal)
					: view.GeometryPickOrthogonal(camera.Location,
												  camera.Direction,
												  camera.Up,
												  point,
												  viewSize,
												  camera.ViewScale,
												  true,
												  out pickPoint,
												  out pickNormal);

			return result ? new GeometryPoint(pickPoint, pickNormal) : null;
		}

		public static ReferenceObjectHitTestContext HitTestReferenceObject(this View view, ICamera camera, 
			Vector2 point,
			Vector2 viewSize, 
			double tolerance)
		{
			return camera.ProjectionType == ProjectionType.Perspective
					 ? view.HitTestReferenceObjectPerspective(camera.Location,
															  camera.Direction,
															  camera.Up,
															  point,
															  viewSize,
															  camera.ViewAngle,
															  tolerance)
					 : view.HitTestReferenceObjectOrthogonal(camera.Location,
															 camera.Direction,
															 camera.Up,
															 point,
															 viewSize,
															 camera.ViewScale,
															 tolerance);
		}

		/// <summary>
		/// Maps a pixel offset to angles: the full view angle spans the longer side, and the other
		/// axis uses the angle scaled by the aspect ratio. In an 800×400 view with angle 60, (400,
		/// 100) gives x = 30, then the angle becomes 30 and y = 7.5.
		/// </summary>
		private static Vector2 ToDegrees(this Vector2 point, double viewAngle, Vector2 viewSize)
		{
			double x, y;

			if (viewSize.X > viewSize.Y)
			{
				x = ((point.X) / viewSize.X) * viewAngle;
				viewAngle = viewAngle * (viewSize.Y / viewSize.X);
				y = ((point.Y) / viewSize.Y) * viewAngle;
			}
			else
			{
				y = ((point.Y) / viewSize.Y) * viewAngle;
				viewAngle = viewAngle * (viewSize.X / viewSize.Y);
				x = ((point.X) / viewSize.Y) * viewAngle;
			}
			return new Vector2(x, y);
		}
	}
}
