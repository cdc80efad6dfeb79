using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents interface for an object that holds the temporary graphics in a view.
    /// </summary>
    /// <remarks>
    /// <para>Temporary graphics introduces a fast method for changing highlighting of <see cref="MarkupEntity"/> and 
    /// <see cref="ReferenceObject"/> objects without giving it to full iteration over all objects through a method witch based 
    /// on iteration over all objects in reference model collection as it from the DigitalModel.</para>
    /// </remarks>
    public interface ITemporaryGraphics
    { 
        /// <summary>
        /// Clears all of the temporary graphics from the view.
        /// </summary>                        
        void ClearTemporaryGraphics();

        /// <summary>
        /// Highlights the specified markup.
        /// </summary>
        /// <param name="markupEntity">Markup that should be highlighted.</param>
        void AddTemporaryGraphics(MarkupEntity markupEntity);

        /// <summary>
        /// Highlights specified markup in full or partial.
        /// </summary>
        /// <param name="markupEntity">Markup that should be highlighted.</param>
        /// <param name="type">The type of markup highlighting.</param>
        void AddTemporaryGraphics(MarkupEntity markupEntity, MarkupEntityType type);        

        /// <summary>
        /// Removes highlighting from specified markup.
        /// </summary>
        /// <param name="markupEntity">Markup whose highlighting should be cleared.</param>
        void RemoveTemporaryGraphics(MarkupEntity markupEntity);
        
        /// <summary>
        /// Gets the collection of markup objects that is highlighted.
        /// </summary>
        IEnumerable<MarkupEntity> TemporaryGraphics { get; }
    }
}
