using System;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Class for Markup hit testing context.
    /// </summary>
    public class MarkupEntityHitTestContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MarkupEntityHitTestContext" /> class.
        /// </summary>
        /// <param name="markupEntity">The markup entity.</param>
        /// <param name="primitiveType">Type of the primitive.</param>
        /// <param name="position">The position.</param>
        public MarkupEntityHitTestContext(MarkupEntity markupEntity, 
            MarkupEntityPrimitiveType primitiveType,
            PositionVector position)
        {
            // The entity is held by reference, not copied. None of the three values is checked for
            // null or validity.
            this.MarkupEntity = markupEntity;
            this.PrimitiveType = primitiveType;
            this.Position = position;
        }


        /// <summary>
        /// Gets the markup entity.
        /// </summary>
        /// <value>
        /// The markup entity.
        /// </value>
        public MarkupEntity MarkupEntity { get; private set; }

        /// <summary>
        /// Gets the type of the primitive.
        /// </summary>
        /// <value>
        /// The type of the primitive.
        /// </value>
        public MarkupEntityPrimitiveType PrimitiveType { get; private set; }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public PositionVector Position { get; private set; }
    }
}
