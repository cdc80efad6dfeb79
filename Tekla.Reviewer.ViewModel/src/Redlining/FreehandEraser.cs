namespace Tekla.Reviewer.ViewModel.Redlining
{
  using System;
  using System.ComponentModel.Composition;

  using BIM.UI.Wpf.Simple3DWorkspace;
  using BIM.UI.Wpf.Simple3DWorkspace.Graphics;
  using BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
  using BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors;

  using Reviewer.Primitives;

  using Tekla.Common.Geometry;

  /// <summary>
  /// Behavior that removes redlining markup that has been drawn with the FreehandEraser marking tool.
  /// </summary>
  [Export(typeof(IBehavior))]
  public class FreehandEraser : Behavior
  {
    private ModalFreehandEraser behavior;
    /// <summary>
    /// Divisor that turns camera distance into a world-space tolerance; a larger value gives a
    /// narrower eraser.
    /// </summary>
    private double eraserTolerance = 23;
    
    /// <summary>
    /// Contact down starts the erase event.
    /// </summary>
    /// <param name="workspace">Reference to the state of the workspace.</param>
    /// <param name="point">The touch point of the contact down event.</param>
    /// <returns>The response to the contact down event. The response will be the 
    /// next executed behavior, if any</returns>
    public override Response ToolDown(IWorkspace workspace, TouchPoint point)
    {
      // Only the eraser end of the pen starts erasing; other contacts pass on to later behaviors.
      if (point.Type == ContactType.Eraser)
      {
        this.behavior = new ModalFreehandEraser(this.EraseMarkup, point.Identifier);
        return Response.Call(this.behavior);
      }
      else
      {
        return Response.Continue();
      }
    }

    private bool EraseMarkup(IWorkspace workspace, IMarkup markup, Vector3 position)
    {
      // Find the redline
      var redline = this.RedlineMarkups.GetRedline(markup);
      if (redline != null)
      {
        // Example: a touch 46 m from the camera gives a tolerance of 46 / 23 = 2 m.
        var reviewMarks = new System.Collections.Generic.List<Segment3>();

        // Calculate tolerance in world coordinates, from screen coordinates; [pixel] *  1 / ( [pixels/meter] * [dist in meters] )
        var tolerance = (position - workspace.Camera.Location).Length / this.eraserTolerance;

        // Loop through each mark (single line in a reviewmark redline) calculating the distance from the line to the touch point. 
        for (int i = 0; i < redline.Marks.Length; i++)
        {
          // Calculate the distance from the line to the point.
          double backPointDistance = redline.Marks[i].NegativeEnd.DistanceTo(position);
          // Only the two ends are measured. A mark whose middle passes the touch point but whose
          // ends both lie beyond the tolerance is kept.
          double frontPointDistance = redline.Marks[i].PositiveEnd.DistanceTo(position);

          // If both points are outside the tolerance range, add the reviewmark back for redrawing.
          if (backPointDistance > tolerance && frontPointDistance > tolerance)
          {
            reviewMarks.Add(redline.Marks[i]);
          }
        }

        ////If all reviewmarks where kept, no touched reviewmarks where removed so there's nothing to change
        if (reviewMarks.Count != redline.Marks.Length)
        {
          // The redline is replaced, not edited. If every mark was erased, nothing is added back
          // and the redline disappears.
          this.RedlineMarkups.Remove(redline);

          ////Add the redline again with only the reviewmarks that where inside the tolerance zone
          if (reviewMarks.Count > 0)
          {
            // The new redline holds only the marks kept above, with the old camera and color.
            this.RedlineMarkups.Add(new Primitives.Redline { Camera = redline.Camera, Marks = reviewMarks.ToArray(), Color = redline.Color });
          }

          return true;
        }
      }

      // False means nothing was erased: either no matching redline was found or every mark was
      // kept.
      return false;
    }

    /// <summary>
    /// Gets or sets reference to interface that contains redline markups in Analysis Workspace environment.
    /// </summary>
    /// <value>
    /// Reference to the redline markups collection.
    /// </value>
    [Import(typeof(IRedlineMarkups))]
    public IRedlineMarkups RedlineMarkups { private get; set; }
  }
}
