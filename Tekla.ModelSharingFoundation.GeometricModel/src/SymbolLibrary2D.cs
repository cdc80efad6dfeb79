using System.Drawing;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    using System;

    using Tekla.ModelSharingFoundation.Data.Interop;

    /// <summary>
    ///     Represents an environment where symbols and templates can be created.
    /// </summary>
    public class SymbolLibrary2D : IDisposable
    {
        /// <summary>
        /// Interop library created by the geometric model; this wrapper owns it and disposes it.
        /// </summary>
        private readonly Tekla.ModelSharingFoundation.Data.Interop.SymbolLibrary2D symbolLibrary2D;

        /// <summary>
        /// Each wrapper creates its own interop library from the model, so two wrappers never share
        /// one.
        /// </summary>
        internal SymbolLibrary2D(Data.Interop.GeometricModel geometricModel)
        {
            this.symbolLibrary2D = geometricModel.CreateSymbolLibrary2D();
        }

        /// <summary>
        ///     Creates an instance of a symbol based on the definition from template with id templateId.
        /// </summary>
        /// <param name="templateId">The template for creating the symbol.</param>
        /// <returns>
        ///     Id of the new symbol instance.
        /// </returns>
        public int CreateSymbolInstance(int templateId)
        {
            // The returned id is the one SetPosition and DeleteSymbol expect.
            return symbolLibrary2D.CreateSymbolInstance(templateId);
        }

        /// <summary>
        ///     Sets the position of the symbol with symbolId
        /// </summary>
        /// <param name="symbolId">The symbol identifier.</param>
        /// <param name="position">The position.</param>
        public void SetPosition(int symbolId, Vector3 position)
        {
            symbolLibrary2D.SetPosition(symbolId, position);
        }

        /// <summary>
        /// Deletes the symbol with the given id. 
        /// </summary>
        /// <param name="symbolId">The symbol identifier.</param>
        public void DeleteSymbol(int symbolId)
        {
            symbolLibrary2D.DeleteSymbol(symbolId);
        }

        /// <summary>
        ///     Deletes the template.
        /// </summary>
        /// <param name="templateId">The template identifier.</param>
        public void DeleteTemplate(int templateId)
        {
            symbolLibrary2D.DeleteTemplate(templateId);
        }

        /// <summary>
        ///     Creates a template where the given image is the visual representation.
        ///     Even if the image has multiple levels of detail only the image with the highest
        ///     resolution is used when displaying the symbol.
        /// </summary>
        /// <param name="bitmap">The image to add to the template.</param>
        /// <param name="origin">The origin from which to start plotting the image.</param>
        /// <returns>
        ///     Id of the new template.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The symbol library 2D checks for null parameters.")]
        public int CreateTexturedTemplate(Bitmap bitmap, Vector2 origin)
        {
            return symbolLibrary2D.CreateTexturedTemplate(bitmap, origin);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// <see cref="Dispose()"/>
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The interop library is released only on an explicit Dispose; no finalizer is
            // declared here, so a wrapper that is never disposed does not release it.
            if (disposing)
            {
                this.symbolLibrary2D.Dispose();
            }
        }
    }
}
