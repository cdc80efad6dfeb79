/*
 * Hover highlighting for the 3D workspace. MouseMoved stores the cursor position and modifier keys
 * and asks the manipulator to animate, and the next Animate call uses that stored state. Animate
 * clears highlights in objects, markups, clip planes and grids, picks one item under the cursor
 * and highlights it in the collection that matches its type. Reference objects and rebars are
 * highlighted only when Control is held or the EnableHighlight setting is on.
 */
using System.Windows;
using System.Windows.Input;

using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.ViewModel.Settings;

namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
	/// <summary>
	/// Custom handler for highlighting items in reviewer
	/// </summary>
	public class CustomHighlight : Highlight
	{
		/// <summary>
		/// Set by MouseMoved and cleared by Animate, so each mouse move leads to at most one pick
		/// and re-highlight.
		/// </summary>
		private bool isHighlight;
		private Vector2 mousePosition;
		private ModifierKeys modifierKeys;

		/// <summary>
		/// Custom handler constructor
		/// </summary>
		/// <param name="modelParts">IModelParts</param>
		/// <param name="applicationSettings">Application settings</param>
		public CustomHighlight(IModelParts modelParts, ApplicationSettings applicationSettings)
		{
			ModelParts = modelParts;
			ApplicationSettings = applicationSettings;
		}

		/// <summary>
		/// Mouse moved function
		/// </summary>
		/// <param name="workspace">WorkSpace</param>
		/// <param name="position">Position</param>
		/// <param name="mouseButtons">Mouse buttons</param>
		/// <param name="modifierKeys">Modifier keys</param>
		/// <returns>Response</returns>
		public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
		{
			// While the picker is picking, the flag stays false, so the hover highlight is left
			// unchanged.
			isHighlight = !workspace.Picker.IsPicking;
			mousePosition = position;
			this.modifierKeys = modifierKeys;

			if (isHighlight)
			{
				// Animate will later read the position and modifier keys stored just above.
				workspace.Manipulator.Animate();
			}

			return Response.Continue();
		}

		/// <summary>
		/// Animate function
		/// </summary>
		/// <param name="workspace">WorkSpace</param>
		/// <returns>Response</returns>
		public override Response Animate(IWorkspace workspace)
		{
			if (isHighlight)
			{
				// Cleared first, so later Animate calls with no new mouse move return without
				// picking.
				isHighlight = false;
				workspace.Objects.UnhighlightAll();
				workspace.Markups.UnhighlightAll();
				workspace.ClipPlanes.UnhighlightAll();
				// Everything is cleared before picking. If nothing is under the cursor, no item
				// stays highlighted.
				workspace.Grids.UnhighlightAll();

				object pickedItem = workspace.Manipulator.PickOne(mousePosition);

				if (pickedItem == null)
				{
					return Response.Continue();
				}

				// Set the picked object highlighted.
				var model = pickedItem as ReferenceObject;
				if (model != null)
				{
					// Markups, clip planes and grids below are highlighted without this
					// Control-or-setting condition.
					if (modifierKeys.HasFlag(ModifierKeys.Control) || ApplicationSettings.EnableHighlight)
					{
						workspace.Objects.ReplaceHighlighted(new[] { model });
					}
					else
					{
						workspace.Objects.UnhighlightAll();
					}

					return Response.Continue();
				}

				var markup = pickedItem as IMarkup;

				if (markup != null)
				{
					workspace.Markups.ReplaceHighlighted(new[] { markup });

					return Response.Continue();
				}

				var clipPlane = pickedItem as IClipPlane;

				if (clipPlane != null)
				{
					workspace.ClipPlanes.ReplaceHighlighted(new[] { clipPlane });

					return Response.Continue();
				}

				var grid = pickedItem as IGrid;

				if (grid != null)
				{
					workspace.Grids.ReplaceHighlighted(new[] { grid });

					return Response.Continue();
				}

				var rebar = pickedItem as RebarGeometry;

				if (rebar != null)
				{
					if (modifierKeys.HasFlag(ModifierKeys.Control) || ApplicationSettings.EnableHighlight)
					{
						// A rebar is highlighted through the reference object that owns it, under
						// the same condition as a model object.
						workspace.Objects.ReplaceHighlighted(new[] { rebar.ReferenceObject });
					}

					return Response.Continue();
				}
			}

			return Response.Continue();
		}

		/// <summary>
		/// Gets or sets thermodel parts
		/// </summary>
		public IModelParts ModelParts { private get; set; }

		/// <summary>
		/// Gets or sets for application settings
		/// </summary>
		protected ApplicationSettings ApplicationSettings { get; set; }
	}
}
