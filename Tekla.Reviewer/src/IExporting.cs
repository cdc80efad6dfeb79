using System.IO;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Collections.Generic;
using Tekla.Reviewer.Primitives;
using System.Collections;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Defines funcionality for classes that exports files into other formats.
    /// </summary>
    public interface IExporting
    {
        /// <summary>
        /// Gets the supported exporters in an enumerable of items.
        /// </summary>
        /// <param name="items">The specified sample of items</param>
        /// <returns>A collection of supported exporters</returns>
        IEnumerable<IExporter> GetSupportedExporters(IEnumerable<object> items);
    }

    /// <summary>
    /// Defines the format of a class that exports files into other formats.
    /// </summary>
    public interface IExporter
    {
        /// <summary>
        /// Exports the item into a file specified by the path parameter.
        /// </summary>
        /// <param name="items">The specified items.</param>
        /// <param name="project">The specified project.</param>
        /// <param name="path">The specified path.</param>
        /// <returns>The path of the file.</returns>
        string Export(IEnumerable items, Project project, string path);

        /// <summary>
        /// Exports the items into a stream.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="project">The project.</param>
        /// <returns>The stream.</returns>
        MemoryStream Export(IEnumerable items, Project project);

        /// <summary>
        /// Gets the description of the format being exported to.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the file extension for exported files.
        /// </summary>
        string Extension { get; }
    }
}
