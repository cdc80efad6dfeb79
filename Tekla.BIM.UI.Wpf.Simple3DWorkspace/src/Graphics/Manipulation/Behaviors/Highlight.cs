/*
 * Keeps hover highlights in step with the pointer while no pick is in progress. The single target
 * under the pointer is tested as a reference object, markup, clip plane and grid. The matching
 * collection gets it as its only highlight and each other collection is cleared, so at most one
 * item stays highlighted. The event is always passed on with Continue.
 */
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors
{
	/// <summary>
	/// Highlights values beneath the pointer.
	/// </summary>
	/// <exclude />
	public class Highlight : Behavior
	{
		/// <exclude />
		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, System.Windows.Input.ModifierKeys modifierKeys)
		{
			if (!workspace.Picker.IsPicking)
			{
				// Grid highlights are dropped first and set again below if a grid is still under
				// the pointer.
				if (workspace.Grids.Highlighted.Any())
				{
					workspace.Grids.UnhighlightAll();
				}
				if (!workspace.Picker.IsPicking)
				{
					var oneTarget = workspace.Manipulator.PickOne(position);
					var referenceObject = oneTarget as ReferenceObject;
					var markup = oneTarget as IMarkup;
					var clipPlane = oneTarget as IClipPlane;
					var grid = oneTarget as IGrid;

					if (referenceObject != null)
					{
						workspace.Objects.ReplaceHighlighted(referenceObject);
					}
					else
					{
						workspace.Objects.UnhighlightAll();
					}

					if (markup != null)
					{
						workspace.Markups.ReplaceHighlighted(markup);
					}
					else
					{
						workspace.Markups.UnhighlightAll();
					}

					if (clipPlane != null)
					{
						workspace.ClipPlanes.ReplaceHighlighted(clipPlane);
					}
					else
					{
						workspace.ClipPlanes.UnhighlightAll();
					}

					if (grid != null)
					{
						workspace.Grids.ReplaceHighlighted(grid);
					}
					else
					{
						workspace.Grids.UnhighlightAll();
					}
				}
			}
			return Response.Continue();
		}
	}
}
