/*
 * Implements IWorkspaceManipulator as a singleton that accepts every call and changes nothing.
 * Input observers, input providers, animations and switch values are discarded as they arrive.
 * Picking, hit testing and under-mouse or under-touch queries answer with null or an empty
 * sequence, and view conversions return default-constructed vectors, rays and boxes. PickOne is
 * the only member that calls another: it takes the first result of PickAll.
 * DefaultWorkspace.Manipulator returns this Instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal sealed class DefaultWorkspaceManipulator : IWorkspaceManipulator
    {
        /// <summary>
        /// Represents the singleton instance of the DefaultWorkspaceManipulator class.
        /// </summary>
        public static readonly DefaultWorkspaceManipulator Instance = new DefaultWorkspaceManipulator();

        /// <summary>
        /// Private so that Instance stays the only object of this type.
        /// </summary>
        private DefaultWorkspaceManipulator()
        {
        }

        /// <summary>
        /// Observers are not stored, so detaching one that was never attached is harmless and no
        /// observer ever receives input.
        /// </summary>
        public void AttachInputObserver(IInputObserver inputObserver)
        {
        }

        public void DetachInputObserver(IInputObserver inputObserver)
        {
        }

        /// <summary>
        /// The window is neither retained nor hooked, so no input events reach this manipulator.
        /// </summary>
        public void AttachInputProvider(System.Windows.Window window)
        {
        }

        public void DeattachInputProvider()
        {
        }

        public void Animate()
        {
        }

        public void AnimateCamera(ICamera target, TimeSpan duration)
        {
        }

        public IDisposable Timeout(object target, TimeSpan dueTime)
        {
            // A new token is returned on each call, so the result is never null; nothing is
            // scheduled for the target or due time.
            return new DisposableToken(null);
        }

        public TValue GetSwitch<TValue>(WorkspaceSwitch<TValue> key)
        {
            // Yields the type default whatever the key, e.g. false for a bool switch, 0 for an int
            // and null for a reference type. SetSwitch keeps nothing, so a value set there never
            // comes back here.
            return default(TValue);
        }

        public void SetSwitch<TValue>(WorkspaceSwitch<TValue> key, TValue value)
        {
        }

        public ReferenceObjectHitTestContext HitTestObject(Vector2 point)
        {
            return null;
        }

        public MarkupEntityHitTestContext HitTestMarkup(Vector2 point)
        {
            return null;
        }

        public object PickOne(Vector2 point)
        {
            // Going through PickAll keeps the two in step: FirstOrDefault on the empty sequence
            // gives null, and if PickAll returned items, PickOne would return the first.
            return PickAll(point).FirstOrDefault();
        }

        public IEnumerable<object> PickAll(Vector2 point)
        {
            return Enumerable.Empty<object>();
        }

        public IMarkup PickMarkup(Vector2 point)
        {
            return null;
        }

        public IEnumerable<IMarkup> PickMarkups(IEnumerable<IClipPlane> clipPlanes, PickingMode pickingMode)
        {
            // As an iterator, this body runs only when enumerated and never reads its arguments,
            // so even null clip planes produce an empty sequence without an exception.
            yield break;
        }

        public IEnumerable<IMarkup> PickMarkups(Vector2 upperLeftCorner, Vector2 lowerRightCorner, PickingMode pickingMode)
        {
            yield break;
        }

        public ReferenceObject PickObject(Vector2 point)
        {
            return null;
        }

        public IEnumerable<ReferenceObject> PickObjects(System.Collections.Generic.IEnumerable<IClipPlane> clipPlanes, PickingMode pickingMode)
        {
            yield break;
        }

        public IEnumerable<ReferenceObject> PickObjects()
        {
            yield break;
        }

        public IEnumerable<ReferenceObject> PickObjects(Vector2 upperLeftCorner, Vector2 lowerRightCorner, PickingMode pickingMode)
        {
            yield break;
        }

        public IClipPlane PickClipPlane(Vector2 point)
        {
            return null;
        }

        public GeometryPoint PickGeometry(Vector2 point)
        {
            return null;
        }

        public GeometryPoint PickGeometry(ICamera camera)
        {
            return null;
        }

        public object GetObjectUnderTouch(int manipulatorId)
        {
            return null;
        }

        public GeometryPoint GetGeometryUnderTouch(int manipulatorId)
        {
            return null;
        }

        public GeometryPoint GetGridGeometryUnderTouch(int manipulatorId)
        {
            return null;
        }

        public Vector2 WorldToView(Vector3 point)
        {
            // The input point is ignored, and every point maps to the same default Vector2.
            return new Vector2();
        }

        public Ray3 ViewToWorld(Vector2 point)
        {
            return new Ray3();
        }

        public MouseCursor MouseCursor
        {
            // The setter discards its value, so this always reads back as MouseCursors.Default.
            get { return MouseCursors.Default; }
            set { }
        }

        public Vector2? MousePosition
        {
            get { return null; }
        }

        public object ObjectUnderMouse
        {
            get { return null; }
        }

        public GeometryPoint GeometryUnderMouse
        {
            get { return null; }
        }

        public GeometryPoint GridGeometryUnderMouse
        {
            get { return null; }
        }

        public GeometryPoint GeometryOnMiddlePoint
        {
            get { return null; }
        }

        public GeometryPoint GeometryUnderCamera
        {
            get { return null; }
        }

        public AxisAlignedBox3 WorldBoundingBox
        {
            // A new default box is built on every read.
            get { return new AxisAlignedBox3(); }
        }

        public Matrix4 ViewMatrix
        {
            get { return Matrix4.Identity; }
            set { }
        }

        public Vector2 ViewSize
        {
            get { return new Vector2(); }
        }

        /// <summary>
        /// This is an explicit implementation, so Visual is reachable only through an
        /// IWorkspaceManipulator reference; there is no element to host.
        /// </summary>
        UIElement IWorkspaceManipulator.Visual
        {
            get { return null; }
        }

        public bool IsHighPriority
        {
            get { return false; }
            set { }
        }

        public bool IsSensitiveMouse
        {
            get { return false; }
            set { }
        }

        public bool TouchEnabled
        {
            // Touch is reported as unavailable, consistent with the under-touch queries returning
            // null for any manipulator id.
            get { return false; }
        }
    }
}
