namespace Tekla.Reviewer.Services.Importers
{
  /// <summary>
  /// One importer of a file kind; Importer picks the first one that recognizes the input.
  /// </summary>
  public interface IFileImporter : IImporting
  {
  }
}
