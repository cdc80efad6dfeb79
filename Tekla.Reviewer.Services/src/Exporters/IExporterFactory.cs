namespace Tekla.Reviewer.Services.Exporters
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides a factory interface to create exporters that are able to export given items.
    /// </summary>
    public interface IExporterFactory
    {
        /// <summary>
        /// Checks if the factory is able to provide an exporter for the provided items.
        /// </summary>
        /// <param name="items">The items to be checked.</param>
        /// <returns>
        /// <c>true</c> if the factory can provide an exporter for the provided items; otherwise, <c>false</c>.
        /// </returns>
        bool IsSupported(IEnumerable<object> items);

        /// <summary>
        /// Gets a new instance of an exporter
        /// </summary>
        /// <returns>An exporter.</returns>
        IExporter GetNewInstance();
    }
}
