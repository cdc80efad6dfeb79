using System.Collections.Generic;
using System.Drawing;

using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Container for clipped lines of drawable geometry.
    /// </summary>
    public class ClippedLineContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClippedLineContainer"/> class.
        /// </summary>
        /// <param name="material">The material.</param>
        /// <param name="clippedLines">The clipped lines.</param>
        public ClippedLineContainer(Material material, IEnumerable<Segment3> clippedLines)
        {
            // Material does not override equality, so two materials with the same color are still
            // different objects when compared.
            this.ClippedLinesMaterial = material;
            // The sequence reference is kept as passed, not copied. A lazy sequence, or a
            // collection the caller changes later, is seen as it is at enumeration time.
            this.ClippedLines = clippedLines;
        }

        /// <summary>
        /// Gets the clipped lines material.
        /// </summary>
        /// <value>
        /// The clipped lines material.
        /// </value>
        public Material ClippedLinesMaterial { get; private set; }

        /// <summary>
        /// Gets the clipped lines.
        /// </summary>
        /// <value>
        /// The clipped lines.
        /// </value>
        public IEnumerable<Segment3> ClippedLines { get; private set; }

        /// <summary>
        /// Unique material for lines.
        /// </summary>
        public class Material
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Material"/> class.
            /// </summary>
            /// <param name="color">The color.</param>
            public Material(Color color)
            {
                // The color is the only thing a line material carries.
                this.Color = color;
            }

            /// <summary>
            /// Gets the color.
            /// </summary>
            /// <value>
            /// The color.
            /// </value>
            public Color Color { get; private set; }
        }
    }
}
