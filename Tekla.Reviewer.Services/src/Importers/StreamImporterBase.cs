/*
 * Base importer whose path-based Import opens the file for reading and passes the stream to the
 * full stream overload. Subclasses override that overload, and the base version always throws
 * ImportException. The shorter overloads forward with a default CancellationToken, which can never
 * be canceled. File-opening errors come back wrapped in ImportException with the same message.
 * Both GetImportedType forms return null unless overridden.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;

namespace Tekla.Reviewer.Services.Importers
{
  internal class StreamImporterBase : IFileImporter, IImporting
  {
    public virtual Type GetImportedType(String path)
    {
      return null;
    }

    public virtual Type GetImportedType(Stream stream)
    {
      return null;
    }

    #region IImporting Members
    public Project Import(Stream stream, Project project, String path, Action<ProgressChangedEventArgs> onProgressChanged = null, params ImportException[] bypassExceptions)
    {
      return Import(stream, project, path, onProgressChanged, new CancellationToken(), bypassExceptions);
    }

    public Project Import(String path, Project project, Action<ProgressChangedEventArgs> onProgressChanged = null, params ImportException[] bypassExceptions)
    {
      return Import(path, project, onProgressChanged, new CancellationToken(), bypassExceptions);
    }

    public Project Import(String path, Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, params ImportException[] bypassExceptions)
    {
      try
      {
        // The stream is disposed as soon as the stream overload returns or throws, so overrides
        // must finish reading before they return.
        using (var stream = File.OpenRead(path))
        {
          return Import(stream, project, path, onProgressChanged, cancellationToken, bypassExceptions);
        }
      }
      catch (ArgumentNullException acx)
      {
        // These catches also cover the stream overload called inside the try, so an
        // ArgumentException from it is wrapped as well. Exceptions of other types propagate
        // unchanged.
        throw new ImportException(String.Format(acx.Message), acx);
      }
      catch (ArgumentException asx)
      {
        throw new ImportException(String.Format(asx.Message), asx);
      }
      catch (PathTooLongException apex)
      {
        throw new ImportException(String.Format(apex.Message), apex);
      }
      catch (DirectoryNotFoundException adx)
      {
        throw new ImportException(String.Format(adx.Message), adx);
      }
      catch (UnauthorizedAccessException ax)
      {
        throw new ImportException(String.Format(ax.Message), ax);
      }
      catch (FileNotFoundException afx)
      {
        throw new ImportException(String.Format(afx.Message), afx);
      }
      catch (System.NotSupportedException ansx)
      {
        throw new ImportException(String.Format(ansx.Message), ansx);
      }
    }

    public virtual Project Import(Stream stream, Project project, String path, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, params ImportException[] bypassExceptions)
    {
      // Subclasses that do not override this overload get an ImportException wrapping
      // NotImplementedException.
      throw new ImportException(String.Format("Import not available."), new NotImplementedException());
    }

    #endregion
  }
}
