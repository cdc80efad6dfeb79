/*
 * Implements IWorkspaceGraphicsPen with empty bodies, reached through one shared Instance that
 * DefaultWorkspaceGraphics.Add returns. Begin, End and every Draw call accept any arguments and
 * return without using them, so no pairing of Begin and End is checked and nothing is drawn.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System.Collections.Generic;
    using Tekla.Common.Geometry;

    /// <summary>
    /// Placeholder class for non-existing <see cref="IWorkspaceGraphicsPen"/>.
    /// </summary>
    internal sealed class DefaultWorkspaceGraphicsPen : IWorkspaceGraphicsPen
    {
        /// <summary>
        /// Private, so all callers share Instance; with no fields, that object carries no drawing
        /// state between calls.
        /// </summary>
        private DefaultWorkspaceGraphicsPen()
        {
        }

        /// <summary>
        /// Gets the default instance.
        /// </summary>
        public static readonly DefaultWorkspaceGraphicsPen Instance = new DefaultWorkspaceGraphicsPen();

        /// <inheritdoc/>
        public void Begin()
        {
        }

        /// <inheritdoc/>
        public void End()
        {
        }

        /// <inheritdoc/>
        public void DrawLine(Vector3 from, Vector3 to)
        {
        }

        /// <inheritdoc/>
        public void DrawLines(IEnumerable<Segment3> lines)
        {
        }

        /// <inheritdoc/>
        public void DrawLines(Vector3 origin, IEnumerable<Segment2> lines)
        {
        }

        /// <inheritdoc/>
        public void DrawText(string text, Vector3 location, Vector2 offset = default(Vector2))
        {
        }

        /// <inheritdoc/>
        public void DrawCircle(Vector3 origin, Vector2 center, double radius, Vector2 sizeOfView)
        {
        }
    }
}
