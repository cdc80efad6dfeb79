using System;
using System.Drawing;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
	/// <summary>
	/// Defines a workspace for undo-capable graphics presentation.
	/// </summary>
	/// <threadsafety static="true" instance="true"/>
	public interface IWorkspace : Tekla.Undo.IUndo
	{
		/// <summary>
		/// Causes invocation of the specified <see cref="Action"/> without triggering the associated <see cref="Changed"/> event.
		/// </summary>
		/// <param name="action">The <see cref="Action"/> to invoke.</param>
		/// <remarks>
		/// This method is useful e.g. for initialization purposes where the initial events are not interesting to anyone.
		/// </remarks>
		/// <exception cref="ArgumentNullException">The <paramref name="action"/> is <b>null</b>.</exception>
		void SuppressChanges(Action action);

		/// <summary>
		/// Renders the workspace contents using another camera than the real camera.
		/// </summary>
		/// <param name="size">The size of the image, in pixels.</param>
		/// <param name="camera">The camera to use for rendering. If not specified, the real <see cref="ICamera"/> is used of the <see cref="IWorkspace"/> on which this method is called.</param>
		/// <returns>The rasterized image.</returns>
		/// <exception cref="ArgumentException">The <paramref name="size"/> does not represent a valid size.</exception>
		Bitmap RenderToBitmap(Size size, ICamera camera = null);

		/// <summary>
		/// Gets the name associated with this object.
		/// </summary>
		///<remarks> This member overrides  <see cref="Object.ToString()">Object.ToString</see>. </remarks>
		///<inheritdoc />
		///<returns> A <see cref="String"/> containing a fully qualified type name. </returns>
		string ToString();

		/// <summary>
		/// Gets camera properties of the current view.
		/// </summary>
		ICamera Camera { get; }

		/// <summary>
		/// Gets a picker for object and geometry picking.
		/// </summary>
		IPicker Picker { get; }

		/// <summary>
		/// Gets presentation style of the current view.
		/// </summary>
		IPresentationStyle PresentationStyle { get; }

		/// <summary>
		/// Gets the collection of currently contained reference objects.
		/// </summary>
		/// <remarks>
		/// No write operations whatsoever are supported while this collection is being enumerated and a write operation will cause InvalidOperationException.
		/// </remarks>
		IWorkspaceObjects Objects { get; }

		/// <summary>
		/// Gets the collection of currently contained markups.
		/// </summary>
		/// <remarks>
		/// No write operations whatsoever are supported while this collection is being enumerated and a write operation will cause InvalidOperationException.
		/// </remarks>
		IWorkspaceMarkups Markups { get; }

		/// <summary>
		/// Gets the collection of currently contained graphics items.
		/// </summary>
		/// <remarks>
		/// No write operations whatsoever are supported while this collection is being enumerated and a write operation will cause InvalidOperationException.
		/// </remarks>
		IWorkspaceGraphics Graphics { get; }

		/// <summary>
		/// Gets the collection of currently contained clip planes.
		/// </summary>
		/// <remarks>
		/// No write operations whatsoever are supported while this collection is being enumerated and a write operation will cause InvalidOperationException.
		/// </remarks>
		IWorkspaceClipPlanes ClipPlanes { get; }

		/// <summary>
		/// Gets a manipulator for animating things.
		/// </summary>
		IWorkspaceManipulator Manipulator { get; }

		/// <summary>
		/// Gets registered input observers.
		/// </summary>
		IWorkspaceBehaviors Behaviors { get; }

		/// <summary>
		/// Gets or sets the state of transparency in the view [0..1].
		/// </summary>
		float TransparencyLevel { get; set; }

		/// <summary>
		/// Gets the collection of currently contained grids.
		/// </summary>
		/// <remarks>
		/// No write operations whatsoever are supported while this collection is being enumerated and a write operation will cause InvalidOperationException.
		/// </remarks>
		IWorkspaceGrids Grids { get; }

		/// <summary>
		/// Gets or sets whether the changes done in the current view has been saved.
		/// </summary>
		bool HasChanged { get; set; }
	}
}
