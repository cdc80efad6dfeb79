using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services.Importers
{
    /// <summary>
    /// Exported through MEF, and FileImporters is filled by ImportMany, so the order of importers,
    /// and therefore which one wins, depends on how composition discovered them.
    /// </summary>
    [Export( typeof( IImporting ) )]
    public class Importer : IImporting
    {
        const string ValidImporterCouldNotBeFound = "A valid importer could not be found!";

        /// <summary>
        /// Gets or sets the file importers.
        /// </summary>
        /// <value>
        /// The file importers.
        /// </value>
        [ImportMany( typeof( IFileImporter ) )]
        internal IEnumerable<IFileImporter> FileImporters { get; set; }

        /// <summary>
        /// Gets the type of the imported.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///  Type of known primitive; otherwise <c>null</c>.
        /// </returns>
        public Type GetImportedType( string path )
        {
            // The first importer that recognizes the path wins; the result is null when none does.
            return FileImporters.Select( i => i.GetImportedType( path ) ).Where( t => t != null ).FirstOrDefault();
        }

        /// <summary>
        /// Gets the type of the imported.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>
        /// Type of known primitive; otherwise <c>null</c>.
        /// </returns>
        public Type GetImportedType( Stream stream )
        {
            foreach ( IFileImporter importer in FileImporters )
            {
                // Every importer probes from the start, since the probe before it may have moved
                // the stream position.
                stream.Seek( 0, SeekOrigin.Begin );
                var type = importer.GetImportedType( stream );
                if ( type != null )
                {
                    // Rewound before returning so the caller can read the stream from the
                    // beginning.
                    stream.Seek( 0, SeekOrigin.Begin );
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Imports the specified stream using corresponding importer.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="project">The project the data will be imported into.</param>
        /// <param name="originPath">The Origin path of the data to be imported.</param>
        /// <param name="onProgressChanged">optional progress reporting handler</param>
        /// <param name="bypassExceptions">The exceptions to bypass.</param>
        public Project Import( Stream stream, Project project, string originPath, Action<ProgressChangedEventArgs> onProgressChanged = null, params ImportException[] bypassExceptions )
        {
            return Import( stream, project, originPath, onProgressChanged, new CancellationToken( false ), bypassExceptions );
        }

        /// <summary>
        /// Imports the specified stream using corresponding importer.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="project">The project the data will be imported into.</param>
        /// <param name="originPath">The Origin path of the data to be imported.</param>
        /// <param name="onProgressChanged">optional progress reporting handler.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="bypassExceptions">The exceptions to bypass.</param>
        /// <returns>
        /// Project primitive; if the stream was recognized; otherwise null.
        /// </returns>
        /// <exception cref="ImportException">If data couldnt be imported into the application.</exception>
        public Project Import( Stream stream, Project project, string originPath, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, params ImportException[] bypassExceptions )
        {
            IFileImporter targetImporter = null;
            foreach ( IFileImporter importer in FileImporters )
            {
                stream.Seek( 0, SeekOrigin.Begin );
                if ( importer.GetImportedType( stream ) != null )
                {
                    targetImporter = importer;
                    break;
                }
            }
            // The stream is rewound even when no importer matched, so the probes do not leave the
            // position moved.
            stream.Seek( 0, SeekOrigin.Begin );

            if ( targetImporter != null )
            {
                var result = targetImporter.Import( stream, project, originPath, onProgressChanged, cancellationToken, bypassExceptions );
                // Rewound after the import as well, so the caller gets the stream back at its
                // start.
                stream.Seek( 0, SeekOrigin.Begin );
                return result;
            }
            throw new ImportException( ValidImporterCouldNotBeFound );

        }

        /// <summary>
        /// Imports the specified path using corresponding importer.
        /// </summary>
        /// <param name="path">Full path to the file to import.</param>
        /// <param name="project">The project the data will be imported into.</param>
        /// <param name="onProgressChanged">optional progress reporting handler.</param>
        /// <param name="bypassExceptions">The exceptions to bypass.</param>
        /// <returns>
        /// Project primitive; if the file was recognized; otherwise null.
        /// </returns>
        /// <exception cref="ImportException">If the file couldnt be imported into the application.</exception>
        public Project Import( string path, Project project, Action<ProgressChangedEventArgs> onProgressChanged, params ImportException[] bypassExceptions )
        {
            return Import( path, project, onProgressChanged, new CancellationToken( false ), bypassExceptions );
        }

        /// <summary>
        /// Imports the specified path using corresponding importer.
        /// </summary>
        /// <param name="path">Full path to the file to import.</param>
        /// <param name="project">The project the data will be imported into.</param>
        /// <param name="onProgressChanged">optional progress reporting handler.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="bypassExceptions">The exceptions to bypass.</param>
        /// <returns>Project primitive; if the file was recognized; otherwise null.</returns>
        /// <exception cref="ImportException">If the file couldnt be imported into the application.</exception>
        public Project Import( string path, Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, params ImportException[] bypassExceptions )
        {
            // Recognition is by path only, with no stream probing; the first match in composition
            // order is used.
            IFileImporter targetImporter = FileImporters.FirstOrDefault( i => i.GetImportedType( path ) != null );
            if ( targetImporter != null )
            {
                var result = targetImporter.Import( path, project, onProgressChanged, cancellationToken, bypassExceptions );
                return result;
            }
            throw new ImportException( ValidImporterCouldNotBeFound );
        }
    }


    internal static class ImportingExtensions
    {
        /// <summary>
        /// Throws the specified exception if it's not in list of bypassed exceptions.
        /// </summary>
        /// <param name="bypassExceptions">The bypass exceptions.</param>
        /// <param name="exception">The exception.</param>
        /// <exception cref="ImportException">If the exception wasn't bypassed.</exception>
        internal static void ThrowIfNotBypassed( this ImportException[] bypassExceptions, ImportException exception )
        {
            if ( exception == null )
            {
                return;
            }

            // With an empty bypass list every exception is thrown, including a plain
            // ImportException.
            if ( !bypassExceptions.Any() )
            {
                throw exception;
            }

            var defaultType = typeof( ImportException );
            var exceptionType = exception.GetType();

            // A plain ImportException is bypassed whenever the list is not empty; a derived type
            // is bypassed only if the list holds an instance of exactly that type.
            if ( !exceptionType.Equals( defaultType ) &&
                 !bypassExceptions.Any( e => e.GetType().Equals( exceptionType ) ) )
            {
                throw exception;
            }
        }
    }
}
