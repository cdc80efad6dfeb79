/*
 * Walks the camera in steps from joystick input by driving a ModalWalkBase subclass whose camera
 * changes are animated over 200 ms instead of applied directly. Initialize places a virtual
 * pointer at the view centre in device pixels. Each Action nudges that pointer and calls Walk with
 * it.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  /// <summary>
  /// Walk implementation
  /// </summary>
  [Export(typeof(IncrementalWalk))]
  public class IncrementalWalk: IJoystickAction
  {
		private Vector2 startVector;
		private IncrementalModalWalk modalWalk;

		private class IncrementalModalWalk : ModalWalkBase
		{
			private readonly TimeSpan duration = TimeSpan.FromMilliseconds(200);

			public IncrementalModalWalk(IWorkspace workspace, Vector2 position) : base(workspace, position)
			{
			}

			public override void ChangeCamera(IWorkspace workspace, ICamera camera)
			{
				workspace.Manipulator.AnimateCamera(camera, this.duration);
			}
		}

		public void Initialize(GeometryPoint geometry = null)
    {
			var original = this.Workspace.Manipulator.ViewSize / 2;
			var center = new Vector2(original.X, original.Y);
			// The rectangle spans 96 device-independent units, so its width is the number of
			// device pixels per 96 units: 144 at 150% scaling, which turns a centre X of 400 into
			// 600.
			var screenCenter = new Rect(Application.Current.MainWindow.PointToScreen(new Point()), Application.Current.MainWindow.PointToScreen(new Point(96, 96)));
			this.startVector = new Vector2(center.X * screenCenter.Width / 96, center.Y * screenCenter.Height / 96);
			this.modalWalk = new IncrementalModalWalk(this.Workspace, this.startVector);
    }

    public void Action(Vector2 direction)
    {
			// Only the sign of each input component counts, so each call moves the pointer 50
			// pixels on every nonzero axis, and the moves accumulate.
			this.startVector = new Vector2(this.startVector.X + Math.Sign(direction.X) * 50
				, this.startVector.Y + Math.Sign(direction.Y) * 50);
	    this.modalWalk.Walk(this.Workspace, this.startVector);
    }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { get; set; }

    [Import(typeof(IModelView))]
    public IModelView ModelView { get; set; }
  }
}
