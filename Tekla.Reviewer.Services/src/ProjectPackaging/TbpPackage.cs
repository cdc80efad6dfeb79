using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Ionic.Zip;
using Microsoft.VisualBasic.FileIO;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.Logic.Libraries;
using Tekla.Reviewer.Resources;
using Tekla.XmlSerialization;

namespace Tekla.Reviewer.Services.ProjectPackaging
{
    /// <summary>
    /// The Package manages .tbp package files.
    /// </summary>
    public class TbpPackage
    {
        /// <summary>
        /// The package extension.
        /// </summary>
        public static readonly string PackageExtension = ".tbp";

        /// <summary>
        /// The package manifest file name.
        /// </summary>
        private const string PackageManifestFileName = "Manifest.info";

        /// <summary>
        /// The shared package manifest file name.
        /// </summary>
        private const string SharedPackageManifestFileName = "Manifest.shared";

        /// <summary>
        /// The XSLT project file used when importing.
        /// </summary>
        private const string XsltProject = "Project.xslt";

        /// <summary>
        /// The 'Copy of' name prefix.
        /// </summary>
        private const string CopyNamePrefix = "Copy of ";

        #region IsValidPackage

        /// <summary>
        /// Checks if the package is a valid one.
        /// </summary>
        /// <param name="path">Full path of the package.</param>
        /// <returns>
        ///   <c>true</c> when package is valid; otherwise <c>false</c>.
        /// </returns>
        public static bool IsValidPackage( string path )
        {
            if ( !File.Exists( path ) ) { return false; }

            try
            {
                using ( var file = File.OpenRead( path ) )
                {
                    return IsValidPackage( file );
                }
            }
            catch ( Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Check if the data stream contains a valid package.
        /// </summary>
        /// <param name="data">The package.</param>
        /// <returns>
        ///   <c>true</c> when the data stream contains a valid package;
        ///   otherwise <c>false</c>.
        /// </returns>
        public static bool IsValidPackage( Stream data )
        {
            if ( data == null ) { return false; }

            bool isValidPackage = true;

            // A non-seekable stream skips every check and is reported as valid, because the probe
            // could not be undone.
            if ( data.CanSeek )
            {
                var position = data.Position;

                isValidPackage &= ZipFile.IsZipFile( data, false );
                // The stream is rewound after the zip signature probe so ZipFile.Read starts from
                // the caller's original position, not wherever the probe stopped.
                data.Seek( position, SeekOrigin.Begin );

                if ( isValidPackage )
                {
                    try
                    {
                        using ( var zipFile = ZipFile.Read( data ) )
                        {
                            // Reading the identifier also renames and removes entries, but only on
                            // this in-memory ZipFile, which is disposed here, so the stream itself
                            // is left unchanged.
                            isValidPackage &= ( ReadProjectIdentifierAndPreparePackage( zipFile ) != null );
                        }
                    }
                    catch ( NotCompatibleVersionException )
                    {
                        // A package from a newer schema is reported as an exception instead of
                        // false, so callers can tell "too new" apart from "not a package".
                        throw; // Re-throw.
                    }
                    catch ( Exception )
                    {
                        isValidPackage = false;
                    }
                    finally
                    {
                        // Rewinding in finally hands the stream back at its starting position
                        // whether the read succeeded, failed or threw.
                        data.Seek( position, SeekOrigin.Begin );
                    }
                }
            }

            return isValidPackage;
        }

        #endregion IsValidPackage

        #region Import

        /// <summary>
        /// Imports the Project from the specified package.
        /// </summary>
        /// <param name="path">Full path of the package.</param>
        /// <param name="existingProject">Specifies the action to perform in case the project already exists.</param>
        /// <param name="onProgressChanged">An action to run progress changed events on.</param>
        /// <returns>
        /// The full path of the extracted project.
        /// </returns>
        public static string Import( string path, ExistingProjectAction existingProject = ExistingProjectAction.ThrowException, Action<ProgressChangedEventArgs> onProgressChanged = null )
        {
            return Import( path, existingProject, onProgressChanged, CancellationToken.None );
        }

        /// <summary>
        /// Imports the Project from the specified package.
        /// </summary>
        /// <param name="path">Full path of the package.</param>
        /// <param name="existingProject">Specifies the action to perform in case the project already exists.</param>
        /// <param name="onProgressChanged">An action to run progress changed events on.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// The full path of the extracted project.
        /// </returns>
        public static string Import( string path, ExistingProjectAction existingProject, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken )
        {
            if ( string.IsNullOrEmpty( path ) ) { throw new ArgumentNullException( "path" ); }

            using ( var file = File.OpenRead( path ) )
            {
                return Import( file, path, existingProject, onProgressChanged, cancellationToken );
            }
        }

        /// <summary>
        /// Imports the Project from the specified package.
        /// </summary>
        /// <param name="data">Inputstream of the zip file.</param>
        /// <param name="originPath">Full path of the package.</param> // Used for checking if the project is imported in shared mode.
        /// <param name="existingProject">Specifies the action to perform in case the project already exists.</param>
        /// <param name="onProgressChanged">An action to run progress changed events on.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// The full path of the extracted project.
        /// </returns>
        public static string Import( Stream data, string originPath, ExistingProjectAction existingProject, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken )
        {
            var isSharedImport = false;
            if ( data == null ) { throw new ArgumentNullException( "data" ); }

            cancellationToken.ThrowIfCancellationRequested();
            using ( var zipFile = ZipFile.Read( data ) )
            {
                // Setting e.Cancel stops DotNetZip partway through an entry; the explicit token
                // checks between steps cover the work done outside extraction.
                zipFile.ExtractProgress += ( s, e ) =>
                                           {
                                               if ( cancellationToken.IsCancellationRequested ) { e.Cancel = true; }
                                           };
                cancellationToken.ThrowIfCancellationRequested();
                // A shared manifest always forces Combine, whatever action the caller asked for,
                // because a shared package is meant to merge into an existing project.
                if ( zipFile[SharedPackageManifestFileName] != null )
                {
                    existingProject = ExistingProjectAction.Combine;
                    isSharedImport = true;
                }

                #region Is shared model able to be imported

                // Check whether the ProjectData folder exists in the shared data.
                if ( isSharedImport && !string.IsNullOrEmpty( originPath ) )
                {
                    // The model files and the ProjectData folder are expected beside the package
                    // file; if that folder is missing, null is returned and nothing is extracted.
                    var simpleFileName = Path.GetDirectoryName( originPath );                    
                    var projectData = new DirectoryInfo( Path.Combine( simpleFileName, "ProjectData" ) );
                    if ( !projectData.Exists ) { return null; }
                }
                #endregion

                // Must run before any extraction: it renames the manifest entry to the project's
                // short identifier and, for folder-style packages, strips the enclosing folder
                // from every entry name.
                var identifier = ReadProjectIdentifierAndPreparePackage( zipFile );
                // Only the last segment of the identifier names the project folder, so a path-like
                // identifier cannot place the project outside the default folder.
                var projectPath = Path.Combine( Project.DefaultFolder, Path.GetFileName( identifier ) );

                var isDuplicate = false;
                var isCombining = false;
                if ( Directory.Exists( projectPath ) )
                {
                    switch ( existingProject )
                    {
                        case ExistingProjectAction.ThrowException:
                            {
                                var exception = new IOException( "Cannot import project when project with same identifier already exists." );
                                exception.Data["Identifier"] = identifier;

                                throw exception;
                            }

                        case ExistingProjectAction.Override:
                            {
                                var backupPath = Project.GetBackupPath( projectPath );

                                // The existing project is moved to a backup instead of deleted, so
                                // an import that fails or is cancelled later still leaves the old
                                // data recoverable.
                                FileSystem.MoveDirectory( projectPath, backupPath, UIOption.AllDialogs );
                            }
                            break;

                        case ExistingProjectAction.Duplicate:
                            {
                                // A fresh identifier gives a new folder; the XSLT below writes the
                                // same identifier into the project file, with the "Copy of "
                                // prefix on its name.
                                identifier = Primitive.CreateIdentifier( Project.LibraryName );
                                projectPath = Path.Combine( Project.DefaultFolder, Path.GetFileName( identifier ) );
                                isDuplicate = true;
                            }
                            break;

                        case ExistingProjectAction.Combine:
                            // Do nothing; overwrite project data. The project that 
                            // was being imported is handled below with #isSharedImport.
                            isCombining = true;
                            break;
                    }
                }

                if ( onProgressChanged != null )
                {
                    // Since we are done with the first, we could assume that 10% is done.
                    onProgressChanged( new ProgressChangedEventArgs( 10, null ) );
                }

                cancellationToken.ThrowIfCancellationRequested();

                // Prepare XSLT to fix Project file name and ID.
                using ( var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream( typeof( TbpPackage ), XsltProject ) )
                using ( var resourceReader = XmlReader.Create( resourceStream ) )
                {
                    // Parameters for applying to the XSLT.
                    var transformParameters = new XsltArgumentList();
                    // These parameter names must match the xsl:param names declared in the
                    // embedded Project.xslt resource.
                    transformParameters.AddParam( "identifier", string.Empty, identifier );
                    transformParameters.AddParam( "namePrefix", string.Empty, isDuplicate ? CopyNamePrefix : string.Empty );
                    transformParameters.AddParam( "timestamp", string.Empty, DateTime.UtcNow );

                    // Prepare the XSLT.
                    var xslt = new XslCompiledTransform();
                    xslt.Load( resourceReader );
                    // The entries are snapshotted because renaming entry.FileName below changes
                    // how the zip's own collection is keyed.
                    var zipEntries = zipFile.Entries.ToArray();

                    // Do the actual extraction.
                    var entriesProcessed = 0;
                    foreach ( ZipEntry entry in zipEntries )
                    {
                        // After preparation the manifest entry is named after the short
                        // identifier, which is expected to parse as a Guid; the manifest name is
                        // checked as well in case it was not renamed.
                        var isProjectFile = entry.FileName.Equals( PackageManifestFileName ) || Guid.TryParse( entry.FileName, out var _ );
                        var isValidName = true;

                        // The project file may already exist when combining.
                        if ( !isCombining || !isProjectFile )
                        {
                            foreach ( char invalidChar in Path.GetInvalidFileNameChars() )
                            {
                                // Zip entry names use '/' as their folder separator, so that
                                // character is allowed even though Windows rejects it in plain
                                // file names.
                                if ( entry.FileName.Contains( invalidChar ) && !invalidChar.Equals( '/' ) )
                                {
                                    isValidName = false;
                                    break;
                                }
                            }

                            // Rejects entries whose names contain ".." or are rooted, which would
                            // otherwise land outside the project folder; such entries are skipped
                            // silently.
                            isValidName = isValidName && IsInsideFolder( projectPath, entry.FileName );

                            if ( isValidName )
                            {
                                // Rename the project file for this extraction.
                                if ( isProjectFile )
                                {
                                    entry.FileName = Path.GetFileName( identifier );
                                }

                                // Extract.
                                entry.Extract( projectPath, ExtractExistingFileAction.OverwriteSilently );

                                // Apply XSLT only to the project file, because
                                // it would add the root element to other files.
                                if ( isProjectFile )
                                {
                                    Apply( xslt, transformParameters, Path.Combine( projectPath, entry.FileName ) );
                                }

                                // Report progress to the upper layers.
                                if ( onProgressChanged != null )
                                {
                                    // Let's scale remaining 90% on top 10% initial.
                                    onProgressChanged( new ProgressChangedEventArgs( 10 + ( ++entriesProcessed * 90 / zipEntries.Length ), null ) );
                                }
                            }
                        }
                    }
                }

                if ( isSharedImport )
                {
                    #region SearchTheModelsFile
                    // Runs after extraction because it reads the model list from the project's
                    // extracted files.
                    FindModelsForModelReferences( projectPath, Path.GetDirectoryName( originPath ) );
                    #endregion

                    #region Set SharedFolder path
                    // Shared imports record the package's folder as the shared location; other
                    // imports clear it with an empty value.
                    SetSharedFolder( Path.Combine( projectPath, Path.GetFileName( identifier ) ), Path.GetDirectoryName( originPath ) );
                    #endregion
                }
                else
                {
                    SetSharedFolder( Path.Combine( projectPath, Path.GetFileName( identifier ) ), string.Empty );
                }

                if ( onProgressChanged != null )
                {
                    // Done! (100%)
                    onProgressChanged( new ProgressChangedEventArgs( 100, null ) );
                }

                return projectPath;
            }
        }

        #region ImportProject

        /// <summary>
        /// Import project.
        /// </summary>
        /// <param name="path">.tbp file path</param>
        /// <param name="projects">Project manager</param>
        public static void Import( string path, IProjects projects )
        {
            var projectData = projects.ProjectData;

            Import( path, projects, projectData.ActiveProject );
        }

        /// <summary>
        /// Import project.
        /// </summary>
        /// <param name="path">.tbp file path.</param>
        /// <param name="projects">Project manager.</param>
        /// <param name="project">Project.</param>
        public static void Import( string path, IProjects projects, Project project )
        {
            // Only model-library entries are taken from the package; they go into the project's
            // updates folder instead of replacing the project.
            var updateFolderPath = projects.GetUpdatesFolderPath( project );

            using ( var file = File.OpenRead( path ) )
            {
                using ( var zipFile = ZipFile.Read( file ) )
                {
                    foreach ( var entry in zipFile )
                    {
                        // Names ending with "/" are folder entries, and a folder entry has no file
                        // content to extract.
                        if ( entry.FileName.Contains( ModelFile.LibraryName ) && !entry.FileName.EndsWith( "/" ) && IsInsideFolder( updateFolderPath, entry.FileName ) )
                        {
                            entry.Extract( updateFolderPath, ExtractExistingFileAction.OverwriteSilently );
                        }
                    }
                }
            }
        }

        #endregion ImportProject

        /// <summary>
        /// Checks whether the entry name resolves to a location within the folder.
        /// </summary>
        /// <param name="folder">The folder the entry is extracted to.</param>
        /// <param name="entryName">The entry name.</param>
        /// <returns><c>true</c> when the entry stays within the folder; otherwise <c>false</c>.</returns>
        private static bool IsInsideFolder( string folder, string entryName )
        {
            // The trailing separator makes sure a sibling folder such as "ProjA2" does not count
            // as inside "ProjA". The check ignores case because Windows paths are
            // case-insensitive.
            var basePath = Path.GetFullPath( folder ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
            var targetPath = Path.GetFullPath( Path.Combine( folder, entryName ) );
            return targetPath.StartsWith( basePath, StringComparison.OrdinalIgnoreCase );
        }

        #region SetSharedFolder

        /// <summary>
        /// Sets the shared folder for project.
        /// </summary>
        /// <param name="projectPath"> Path to project xml file.</param>
        /// <param name="sharedFolder"> Path to a shared folder</param>
        private static void SetSharedFolder( string projectPath, string sharedFolder )
        {
            XDocument doc;
            // DTDs and external resolution are turned off so a project file cannot make the reader
            // fetch outside content.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using ( var reader = XmlReader.Create( projectPath, settings ) )
            {
                doc = XDocument.Load( reader );
            }

            // First() throws if the document has no Project root element.
            var projectElement = doc.Elements( "Project" ).First();
            // SetElementValue adds the element if it is missing and replaces it if present; a null
            // value would remove it, which is why callers pass an empty string.
            projectElement.SetElementValue( "SharedProjectFolder", sharedFolder );

            doc.Save( projectPath );
        }

        #endregion SetSharedFolder

        /// <summary>
        /// Finds the references to model files
        /// </summary>
        /// <param name="projectPath"> Path to project xml file.</param>
        /// <param name="originPath"> Originpath of the data to be imported</param>
        private static void FindModelsForModelReferences( string projectPath, string originPath )
        {
            var models = new ModelFiles( projectPath );
            models.Load();

            var list = Directory.GetFiles( originPath );
            var available = list.Select( Path.GetFileName );

            var commons = models.ToArray();
            foreach ( ModelFile common in commons )
            {
                // Only models whose file name is present in the origin folder are copied; the
                // others keep whatever the package held.
                if ( !available.Contains( common.Name ) )
                {
                    continue;
                }

                var filepath = Path.Combine( originPath, common.Name );

                // Create directory.
                var filesdir = Path.Combine( projectPath, "files" );
                if ( !Directory.Exists( filesdir ) )
                {
                    Directory.CreateDirectory( filesdir );
                }

                // Takes the file name from the model file. Prevents model objects from being read at this point, because it would
                // take too much memory.
                var modelLocationFileName = Path.GetFileName( common.Location );

                if ( modelLocationFileName != null )
                {
                    var modelpath = Path.Combine( filesdir, modelLocationFileName );

                    var modelFile = new FileInfo( modelpath );
                    if ( modelFile.Exists )
                    {
                        var fSecurity = modelFile.GetAccessControl();
                        // Full control is granted first so Delete succeeds even on a file that is
                        // read-only or locked down by its ACL.
                        fSecurity.AddAccessRule( new FileSystemAccessRule( @"everyone", FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.None, AccessControlType.Allow ) );
                        modelFile.SetAccessControl( fSecurity );

                        modelFile.Delete();
                    }

                    if ( !string.IsNullOrEmpty( filepath ) )
                    {
                        var commonFile = new FileInfo( filepath );
                        // CopyTo without overwrite would throw if the target existed; the delete
                        // above makes sure it does not.
                        commonFile.CopyTo( modelpath );
                    }
                }
            }
        }

        #region Export

        /// <summary>
        /// Exports the specified project to the package.
        /// </summary>
        /// <param name="projectPath">The path to the project to export.</param>
        /// <param name="path">Full path to the destination file.</param>
        /// <param name="onProgressChanged">Optional callback for progress events.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="sharedFolder">The shared folder.</param>
        /// <param name="shared">if set to <c>true</c> [shared].</param>
        /// <exception cref="System.ArgumentNullException">
        /// project or destination are <c>null</c>
        /// </exception>
        public static void Export( string projectPath, string path, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, string sharedFolder = null, bool shared = false )
        {
            Require.ArgumentNotNull( projectPath, "projectPath" );
            Require.ArgumentNotNullOrEmpty( projectPath, "projectPath" );
            Require.ArgumentNotNull( path, "path" );
            Require.ArgumentNotNullOrEmpty( path, "path" );

            cancellationToken.ThrowIfCancellationRequested();

            if ( File.Exists( path ) )
            {
                // Clearing the attributes first lets a read-only package file at the destination
                // be deleted.
                File.SetAttributes( path, FileAttributes.Normal );
                File.Delete( path );
            }

            using ( var target = new ZipFile( path )
                                 {
                                     UseZip64WhenSaving = Zip64Option.AsNecessary,
                                     AlternateEncodingUsage = ZipOption.AsNecessary,
                                     AlternateEncoding = System.Text.Encoding.UTF8,
                                 } )
            {
                target.SaveProgress += ( s, e ) =>
                                       {
                                           if ( cancellationToken.IsCancellationRequested ) { e.Cancel = true; }

                                           if ( ( onProgressChanged != null ) && ( e.EventType == ZipProgressEventType.Saving_AfterWriteEntry ) )
                                           {
                                               // EntriesTotal includes every queued entry, so this
                                               // reaches 100 only when the last entry is written.
                                               onProgressChanged( new ProgressChangedEventArgs( ( e.EntriesSaved * 100 / e.EntriesTotal ), null ) );
                                           }
                                       };

                cancellationToken.ThrowIfCancellationRequested();

                if ( shared )
                {
                    AddSharedDataToZipFile( target, projectPath );
                }
                else
                {
                    target.AddDirectory( projectPath );

                    if ( !string.IsNullOrEmpty( sharedFolder ) )
                    {
                        target.AddDirectory( Path.Combine( sharedFolder, "ProjectData" ) );
                    }

                    foreach ( ZipEntry entry in target.Entries.ToArray() )
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Cache folder entries are dropped so regenerable data stays out of the
                        // package.
                        if ( entry.FileName.StartsWith( Project.CacheFolder ) )
                        {
                            target.RemoveEntry( entry );
                        }
                    }

                    // Rename manifest.
                    var manifest = target[Path.GetFileName( projectPath )];
                    if ( manifest != null )
                    {
                        manifest.FileName = PackageManifestFileName;
                    }
                }
                cancellationToken.ThrowIfCancellationRequested();

                target.Save();

                if ( onProgressChanged != null )
                {
                    // Done! (100%)
                    onProgressChanged( new ProgressChangedEventArgs( 100, null ) );
                }
            }
        }


        #region AddSharedDataToZipFile

        /// <summary>
        /// Adds the shared data to a zip file. So, it contians
        /// the reference models, priorities and supported
        /// file formats which will be used if exporting
        /// project as a shared one.
        /// </summary>
        /// <param name="zipFile">The ZipFile target.</param>
        /// <param name="projectPath">Project path where the data are.</param>
        private static void AddSharedDataToZipFile( ZipFile zipFile, string projectPath )
        {
            zipFile.AddDirectory( projectPath );

            foreach ( var entry in zipFile.Entries.ToArray() )
            {
                // Keeps only the model library entries and the project file itself; everything
                // else is removed from a shared package.
                if ( !entry.FileName.Contains( ModelFile.LibraryName ) 
                    && !entry.FileName.EndsWith( Path.GetFileName( projectPath ) ) )
                {
                    zipFile.RemoveEntry( entry );
                }

                // Removes updates from the model files
                if ( entry.FileName.Contains( ModelFiles.UpdatesPath ) )
                {
                    zipFile.RemoveEntry( entry );
                }
            }

            // Renames the project's name
            var manifest = zipFile[Path.GetFileName( projectPath )];
            if ( manifest != null )
            {
                manifest.FileName = SharedPackageManifestFileName;
            }
        }

        #endregion AddSharedDataToZipFile

        #endregion Export

        /// <summary>
        /// Applies the specified transformation to the specified file.
        /// </summary>
        /// <param name="xslt">The transformation.</param>
        /// <param name="argsList">The transformation arguments.</param>
        /// <param name="file">File to have the transform applied on.</param>
        private static void Apply( XslCompiledTransform xslt, XsltArgumentList argsList, string file )
        {
            using ( var intermediate = new MemoryStream() )
            {
                // Transforms into memory first, because the output goes back into the file it is
                // read from.
                xslt.Transform( file, argsList, intermediate );

                intermediate.Position = 0;

                // Write data from intermediate stream to filesystem.
                using ( var target = new FileStream( file, FileMode.Truncate, FileAccess.Write ) )
                {
                    intermediate.CopyTo( target );
                }
            }
        }

        /// <summary>
        /// Reads the project identifier.
        /// </summary>
        /// <param name="zipFile">The zip file.</param>
        /// <returns>
        /// The project identifier.
        /// </returns>
        private static string ReadProjectIdentifierAndPreparePackage( ZipFile zipFile )
        {
            var projectEntry = zipFile[PackageManifestFileName] ?? zipFile[SharedPackageManifestFileName];
            Project projectPrimitive;

            // Regular export. A Project element comes from the manifest file.
            if ( projectEntry != null )
            {
                projectPrimitive = ReadProjectPrimitive( projectEntry );

                // A manifest that cannot be read is treated the same as an incompatible schema
                // version.
                if ( projectPrimitive == null || !projectPrimitive.IsCompatibleWithCurrentSchemaVersion() )
                {
                    throw new NotCompatibleVersionException( FindStringResource( "TbpPackage.NewerVersion" ) );
                }

                // The manifest entry is renamed here so the extraction loop writes it under the
                // project's own file name.
                projectEntry.FileName = projectPrimitive.ShortIdentifier;
                return projectPrimitive.Identifier;
            }

            // If there is no entry, the last directory name must point to the identifier.
            var enclosingFolder = zipFile.Entries.FirstOrDefault();
            if ( null == enclosingFolder )
            {
                throw new FileFormatException( FindStringResource( "TbpPackage.EmptyPackage" ) );
            }

            // Legacy layout: the first segment of the first entry's path is taken as the enclosing
            // folder of the whole package.
            var destinationPath = enclosingFolder.FileName.Split( new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries ).FirstOrDefault();
            if ( string.IsNullOrEmpty( destinationPath ) )
            {
                throw new FileFormatException( FindStringResource( "TbpPackage.UnknownPackage" ) );
            }

            // Remove the demarcated project name from the entries to be extracted
            projectPrimitive = null;
            foreach ( ZipEntry entry in zipFile.ToArray() )
            {
                // Names no longer than "folder/" are the folder entry itself, or belong to another
                // top-level name; those are removed instead of trimmed.
                if ( entry.FileName.Length > ( destinationPath.Length + 1 ) )
                {
                    entry.FileName = entry.FileName.Substring( destinationPath.Length + 1 );

                    // Obtain the project primitive in any case when loop encounters another project file.
                    projectPrimitive = projectPrimitive ?? ( string.IsNullOrEmpty( Path.GetDirectoryName( entry.FileName ) ) ? ReadProjectPrimitive( entry ) : null );
                }
                else
                {
                    zipFile.RemoveEntry( entry );
                }
            }

            if ( projectPrimitive != null )
            {
                return projectPrimitive.Identifier;
            }

            throw new FileFormatException( FindStringResource( "TbpPackage.UnknownPackage" ) );
        }

        /// <summary>
        /// The application's text of the key; kept apart so that reading a package needs the WPF
        /// assembly only when an error message is shown.
        /// </summary>
        private static string FindStringResource( string key )
        {
            return Application.Current.FindStringResource( key );
        }

        /// <summary>
        /// Reads the project primitive.
        /// </summary>
        /// <param name="projectEntry">The project entry.</param>
        /// <returns>
        /// The project primitive.
        /// </returns>
        private static Project ReadProjectPrimitive( ZipEntry projectEntry )
        {
            using ( var reader = projectEntry.OpenReader() )
            {
                try
                {
                    // Only InvalidOperationException, which XmlSerializer throws for malformed
                    // XML, is turned into null; other exceptions still propagate.
                    return reader.ReadXml<Project>();
                }
                catch ( InvalidOperationException )
                {
                    // Xml couldn't be read.
                    return null;
                }
            }
        }

        #endregion Import
    }
}
