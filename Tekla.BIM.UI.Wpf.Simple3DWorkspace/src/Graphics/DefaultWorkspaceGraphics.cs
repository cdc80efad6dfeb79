/*
 * Implements IWorkspaceGraphics as an always-empty pen collection reached through one shared
 * Instance. Add returns the shared DefaultWorkspaceGraphicsPen for any markup type, so drawing
 * through it does nothing, while Remove and Clear do nothing and Contains, Count and enumeration
 * report no pens.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System.Collections;
    using System.Collections.Generic;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.GeometricModel;

    /// <summary>
    /// Placeholder class for non-existing <see cref="IWorkspaceGraphics"/>.
    /// </summary>
    internal sealed class DefaultWorkspaceGraphics : IWorkspaceGraphics
    {
        private DefaultWorkspaceGraphics()
        {
        }

        /// <summary>
        /// Gets the default instance.
        /// </summary>
        public static readonly DefaultWorkspaceGraphics Instance = new DefaultWorkspaceGraphics();

        /// <inheritdoc/>
        public void Clear()
        {
        }

        /// <inheritdoc/>
        public IWorkspaceGraphicsPen Add(MarkupEntityType type)
        {
            // Every markup type gets the same shared pen object; its drawing calls have no effect.
            return DefaultWorkspaceGraphicsPen.Instance;
        }

        /// <inheritdoc/>
        public void Remove(IWorkspaceGraphicsPen pen)
        {
        }

        /// <inheritdoc/>
        public bool Contains(IWorkspaceGraphicsPen pen)
        {
            // False even for the pen Add returned, since nothing is recorded.
            return false;
        }

        /// <inheritdoc/>
        public IEnumerator<IWorkspaceGraphicsPen> GetEnumerator()
        {
            yield break;
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                return 0;
            }
        }
    }
}
