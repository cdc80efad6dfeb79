/*
 * Records the state of a workspace when built, and puts it back with Apply, which can be called
 * more than once. The constructor creates its own Camera and PresentationStyle from the
 * workspace's and turns every state query into a list at once. Clip planes are kept twice, as the
 * live planes and as copies of them, in two lists that match by index. Apply writes through the
 * workspace's own collections and sets each visual state in one call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// One undo step of a workspace: the camera, the presentation style and transparency, the
    /// visual states and colours of the objects, the visual states of the markups and grids, and
    /// the clip planes with their places and states.
    /// </summary>
    internal sealed class WorkspaceSnapshot
    {
        private readonly Camera camera;
        private readonly PresentationStyle presentationStyle;
        private readonly float transparencyLevel;
        private readonly List<KeyValuePair<ReferenceObject, VisualState>> objects;
        private readonly List<KeyValuePair<ReferenceObject, Color>> colors;
        private readonly List<KeyValuePair<IMarkup, VisualState>> markups;
        private readonly List<KeyValuePair<IGrid, VisualState>> grids;
        private readonly List<KeyValuePair<ClipPlane, VisualState>> clipPlanes;
        /// <summary>
        /// Holds the live clip planes in the order of clipPlanes. Apply replaces an entry when it
        /// has to create that plane again.
        /// </summary>
        private readonly List<IClipPlane> clipPlaneIdentities;

        public WorkspaceSnapshot(IWorkspace workspace)
        {
            camera = new Camera(workspace.Camera);
            presentationStyle = new PresentationStyle(workspace.PresentationStyle);
            transparencyLevel = workspace.TransparencyLevel;
            // Objects is passed to its own GetState and GetColor to get the state and custom
            // colour of every object it holds.
            objects = workspace.Objects.GetState(workspace.Objects).ToList();
            colors = workspace.Objects.GetColor(workspace.Objects).ToList();
            markups = workspace.Markups.GetState(workspace.Markups).ToList();
            grids = workspace.Grids.GetState(workspace.Grids).ToList();
            var planes = workspace.ClipPlanes.GetState(workspace.ClipPlanes).ToList();
            clipPlaneIdentities = planes.Select(p => p.Key).ToList();
            clipPlanes = planes.Select(p => new KeyValuePair<ClipPlane, VisualState>(new ClipPlane(p.Key), p.Value)).ToList();
        }

        /// <summary>
        /// Objects, markups and grids that are no longer in the workspace are skipped; clip planes
        /// added since are removed and the removed ones come back.
        /// </summary>
        public void Apply(IWorkspace workspace)
        {
            workspace.Camera.CopyFrom(camera);
            workspace.PresentationStyle.CopyFrom(presentationStyle);
            workspace.TransparencyLevel = transparencyLevel;
            // Object states are passed unfiltered, unlike markups and grids below.
            SetStates(workspace.Objects, objects);
            // In WorkspaceObjects this call replaces every custom colour, so an object coloured
            // after the snapshot was taken loses its colour.
            workspace.Objects.SetColor(colors.Where(c => workspace.Objects.Contains(c.Key)));
            SetStates(workspace.Markups, markups.Where(m => workspace.Markups.Contains(m.Key)));
            SetStates(workspace.Grids, grids.Where(g => workspace.Grids.Contains(g.Key)));

            // Planes added since the snapshot are removed first. ToList copies them because the
            // loop removes from ClipPlanes.
            foreach (var clipPlane in workspace.ClipPlanes.Except(clipPlaneIdentities).ToList())
            {
                workspace.ClipPlanes.Remove(clipPlane);
            }

            var restored = new List<KeyValuePair<IClipPlane, VisualState>>();
            for (int i = 0; i < clipPlanes.Count; i++)
            {
                var saved = clipPlanes[i].Key;
                var clipPlane = clipPlaneIdentities[i];
                if (workspace.ClipPlanes.Contains(clipPlane))
                {
                    clipPlane.CopyFrom(saved);
                }
                else
                {
                    // A plane removed since is created again from its saved location and direction
                    // and stored back at the same index. Applying this snapshot again then updates
                    // that new plane instead of adding another.
                    clipPlane = workspace.ClipPlanes.Add(saved.Location, saved.Direction);
                    clipPlaneIdentities[i] = clipPlane;
                }

                restored.Add(new KeyValuePair<IClipPlane, VisualState>(clipPlane, clipPlanes[i].Value));
            }

            SetStates(workspace.ClipPlanes, restored);
        }

        private static void SetStates<T>(IVisualState<T> visualState, IEnumerable<KeyValuePair<T, VisualState>> states)
        {
            // Three objects Visible and two Hidden, for example, give two SetState calls, one per
            // state.
            foreach (var group in states.GroupBy(s => s.Value, s => s.Key))
            {
                visualState.SetState(group.Key, group.ToList());
            }
        }
    }
}
