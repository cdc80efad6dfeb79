/*
 * Pen that draws circles, lines and text into workspace graphics, with separate Begin and End
 * calls.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public interface IWorkspaceGraphicsPen
    {
        void Begin();

        void End();

        /// <summary>
        /// The circle mixes a 3D origin with a 2D center, radius and view size.
        /// </summary>
        void DrawCircle(Vector3 origin, Vector2 center, Double radius, Vector2 sizeOfView);

        void DrawLine(Vector3 from, Vector3 to);

        void DrawLines(IEnumerable<Segment3> lines);

        void DrawLines(Vector3 origin, IEnumerable<Segment2> lines);

        /// <summary>
        /// offset defaults to a zero Vector2.
        /// </summary>
        void DrawText(String text, Vector3 location, Vector2 offset = new Vector2());
    }
}
