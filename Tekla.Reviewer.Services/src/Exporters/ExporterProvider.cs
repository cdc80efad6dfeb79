/*
 * Offers the exporters that can handle a set of items. It asks each factory gathered by MEF
 * whether it supports the items, and yields a new exporter from every factory that does.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;

namespace Tekla.Reviewer.Services.Exporters
{
  [Export(typeof(IExporting))]
  public class ExporterProvider : IExporting
  {
    [ImportMany(typeof(IExporterFactory))]
    public IEnumerable<IExporterFactory> ExporterFactories { private get; set; }

    #region IExporting Members

    public IEnumerable<IExporter> GetSupportedExporters(IEnumerable<object> items)
    {
      // This method is an iterator, so the empty check and the exception run only when enumeration
      // starts, not when the method is called.
      if (!items.Any())
      {
        throw new ExportException();
      }

      foreach (var exporter in ExporterFactories)
      {
        if (exporter.IsSupported(items))
        {
          yield return exporter.GetNewInstance();
        }
      }
    }
    #endregion
  }
}
