namespace Tekla.BIM.Toolkit
{
    using System.Diagnostics.CodeAnalysis;
    using System ;
    using System.Collections.Generic ;
    using System.Diagnostics.Contracts ;
    using System.IO ;
    using System.Linq ;
    using System.Reflection ;
    using System.Security ;

    /// <summary>
    /// Directory containing plug-in assemblies in this process.
    /// </summary>
    /// <remarks>
    /// Only files matching with the specified search pattern are enumerated.
    /// </remarks>
    public sealed class AssemblyDirectory
    {
        /// <summary>
        /// The assembly file filter or <see langword="null"/> if all assemblies can be loaded.
        /// </summary>
        private readonly Func<string, bool> assemblyFileFilter ;

        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyDirectory"/> class.
        /// </summary>
        /// <param name="path">Path to the directory to load the plug-ins from (not empty).
        /// If relative, then relative to <c>AppDomain.CurrentDomain.BaseDirectory</c>.
        /// </param>
        /// <param name="searchPattern">The search pattern (<c>Not empty</c>).</param>
        /// <param name="assemblyFileFilter">A function to test whether an assembly file may be loaded or not, or <see langword="null"/> to load all.</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="searchPattern"/> is <see langword="null"/>.</exception>
        public AssemblyDirectory(
            string path,
            string searchPattern = "*.dll",
            Func<string, bool> assemblyFileFilter = null )
        {
            // Contract calls only take effect in builds that enable code contracts. The explicit
            // null checks below always run.
            Contract.Ensures( !string.IsNullOrEmpty( DirectoryPath ) ) ;
            Contract.Ensures( !string.IsNullOrEmpty( SearchPattern ) ) ;

            if( path == null )
            {
                throw new ArgumentNullException( "path" ) ;
            }

            if( searchPattern == null )
            {
                throw new ArgumentNullException( "searchPattern" ) ;
            }

            // Relative paths resolve against the application domain base directory, not the
            // current working directory. For example, base "C:\App\" with "Plugins" gives
            // "C:\App\Plugins". GetFullPath also normalizes segments such as "..".
            if( Path.IsPathRooted( path ) )
            {
                DirectoryPath = Path.GetFullPath( path ) ;
            }
            else
            {
                DirectoryPath = Path.GetFullPath( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, path ) ) ;
            }

            // Trailing separators are removed so the same folder always yields the same
            // DirectoryPath. For example, "C:\App\Plugins\" becomes "C:\App\Plugins".
            DirectoryPath = DirectoryPath.TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) ;

            SearchPattern = searchPattern ;
            this.assemblyFileFilter = assemblyFileFilter ;
        }

        /// <summary>
        /// Gets the full path to the directory containing assemblies.
        /// </summary>
        /// <value>The directory path (not empty).</value>
        public string DirectoryPath { get ; private set ; }

        /// <summary>
        /// Gets the search pattern for assembly files.
        /// </summary>
        /// <value>The search pattern (not empty).</value>
        public string SearchPattern { get ; private set ; }

        /// <summary>
        /// Gets names of available assembly files.
        /// </summary>
        /// <param name="eventLogWriter">The event log writer or <see langword="null"/> if event log is not wanted.</param>
        /// <returns>Paths to assembly files. Possibly empty if no files were found or the enumeration failed.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "There can be multiple unpredictable reasons for failure and no need to annoy end-user about these errors."
        )]
        public IEnumerable<string> GetAssemblyFiles( IEventLogWriter eventLogWriter = null )
        {
            Contract.Ensures( Contract.Result<IEnumerable<string>>() != null ) ;

            try
            {
                // Only the top directory is searched. With a three-letter extension pattern such
                // as "*.dll", GetFiles also matches longer extensions that start with it. The
                // order of the files is not defined.
                var directoryFiles = Directory.GetFiles( DirectoryPath, SearchPattern ) ;

                if( assemblyFileFilter != null )
                {
                    // The filter receives full paths. ToArray runs it inside the try, so an
                    // exception thrown by the filter is logged and gives an empty result like any
                    // other failure.
                    directoryFiles = directoryFiles.Where( assemblyFileFilter ).ToArray() ;
                }

                return directoryFiles ;
            }
            catch( Exception x )
            {
                // A missing directory, an access failure or a bad pattern never throws to the
                // caller. The result is empty and the failure is only logged when a writer is
                // given.
                if( eventLogWriter != null )
                {
                    eventLogWriter.WriteLine( null, "Failed to enumerate files in '{0}'  {1}", DirectoryPath, x ) ;
                }

                return Enumerable.Empty<string>() ;
            }
        }

        /// <summary>
        /// Gets assemblies.
        /// </summary>
        /// <param name="eventLogWriter">The event log writer or <see langword="null"/> if event log is not wanted.</param>
        /// <returns>Available assemblies (<c>not null</c>).</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "There can be multiple unpredictable reasons for failure and no need to annoy end-user about these errors."
        )]
        public IEnumerable<Assembly> GetAssemblies( IEventLogWriter eventLogWriter = null )
        {
            Contract.Ensures( Contract.Result<IEnumerable<Assembly>>() != null ) ;

            // Nothing is loaded until the result is enumerated. Each enumeration reads the
            // directory again and calls LoadFrom again. Files that fail to load are logged and
            // dropped, so one bad file does not stop the rest.
            return
                GetAssemblyFiles( eventLogWriter )
                .Select( path => new
                {
                    path       = path,
                    assembly   = LoadAssembly( path, eventLogWriter ),
                } )
                .Where( a => a.assembly != null )
                .Select( a => a.assembly ) ;
        }

        /// <summary>
        /// Gets exported types.
        /// </summary>
        /// <param name="eventLogWriter">The event log writer or <see langword="null"/> if event log is not wanted.</param>
        /// <returns>Exported types (<c>not null</c>).</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "There can be multiple unpredictable reasons for failure and no need to annoy end-user about these errors."
        )]
        public IEnumerable<Type> GetExportedTypes( IEventLogWriter eventLogWriter = null )
        {
            Contract.Ensures( Contract.Result<IEnumerable<Type>>() != null ) ;

            // Types are sorted by simple Name only. Because OrderBy is stable, types with equal
            // names keep their assembly order, which follows the undefined file order.
            return
                GetAssemblies( eventLogWriter )
                .SelectMany( assembly =>
                        GetExportedTypes( assembly, eventLogWriter ),
                        ( assembly, type  ) => new
                        {
                            assembly = assembly,
                            type     = type,
                        } )
                .OrderBy( a => a.type.Name )
                .Select( a => a.type ) ;
        }

        /// <summary>
        /// Gets exported types.
        /// </summary>
        /// <typeparam name="TBaseClassOrInterface">The type of the base class or interface.</typeparam>
        /// <param name="eventLogWriter">The event log writer or <see langword="null"/> if event log is not wanted.</param>
        /// <returns>Exported types (<c>not null</c>).</returns>
        public IEnumerable<Type> GetExportedTypes<TBaseClassOrInterface>( IEventLogWriter eventLogWriter = null )
             where TBaseClassOrInterface : class
        {
            Contract.Ensures( Contract.Result<IEnumerable<Type>>() != null ) ;

            var baseClassOrInterface = typeof( TBaseClassOrInterface ) ;

            // IsAssignableFrom also accepts the base type itself, interfaces and abstract types
            // when they are exported. Those fail later in CreateInstance and are skipped there.
            return
                GetExportedTypes( eventLogWriter )
                .Where( type => baseClassOrInterface.IsAssignableFrom( type ) ) ;
        }

        /// <summary>
        /// Gets exported types.
        /// </summary>
        /// <typeparam name="TBaseClassOrInterface">The type of the base class or interface.</typeparam>
        /// <typeparam name="TCustomAttribute">The type of the custom attribute.</typeparam>
        /// <param name="eventLogWriter">The event log writer or <see langword="null"/> if event log is not wanted.</param>
        /// <returns>Exported types (<c>not null</c>).</returns>
        public IEnumerable<Type> GetExportedTypes<TBaseClassOrInterface, TCustomAttribute>( IEventLogWriter eventLogWriter = null )
             where TBaseClassOrInterface : class
             where TCustomAttribute : Attribute
        {
            Contract.Ensures( Contract.Result<IEnumerable<Type>>() != null ) ;

            // Types without at least one TCustomAttribute are dropped after the base type filter.
            return
                GetExportedTypes<TBaseClassOrInterface>( eventLogWriter )
                .Where( type => type.GetCustomAttributes<TCustomAttribute>().Any() ) ;
        }

        /// <summary>
        /// Creates instances of exported types.
        /// </summary>
        /// <typeparam name="TBaseClassOrInterface">The type of the base class or interface.</typeparam>
        /// <param name="eventLogWriter">The event log writer or <see langword="null"/> if event log is not wanted.</param>
        /// <returns>The instances (<c>not null</c>).</returns>
        public IEnumerable<TBaseClassOrInterface> CreateInstances<TBaseClassOrInterface>( IEventLogWriter eventLogWriter = null )
             where TBaseClassOrInterface : class
        {
            Contract.Ensures( Contract.Result<IEnumerable<TBaseClassOrInterface>>() != null ) ;

            // Each enumeration creates new instances. Materialize the result once if the same
            // objects are needed again. Types without a public parameterless constructor, or whose
            // constructor throws, are logged and left out.
            return
                GetExportedTypes<TBaseClassOrInterface>( eventLogWriter )
                .Select( type => new
                {
                    type       = type,
                    instance   = CreateInstance<TBaseClassOrInterface>( type, eventLogWriter )
                } )
                .Where( a => a.instance != null )
                .Select( a => a.instance ) ;
        }

        /// <summary>
        /// Creates instances of exported types decorated with a custom attribute.
        /// </summary>
        /// <typeparam name="TBaseClassOrInterface">The type of the base class or interface.</typeparam>
        /// <typeparam name="TCustomAttribute">The type of the custom attribute.</typeparam>
        /// <param name="eventLogWriter">The event log writer or <see langword="null"/> if event log is not wanted.</param>
        /// <returns>The instances (<c>not null</c>).</returns>
        public IEnumerable<TBaseClassOrInterface> CreateInstances<TBaseClassOrInterface, TCustomAttribute>( IEventLogWriter eventLogWriter = null )
             where TBaseClassOrInterface : class
             where TCustomAttribute : Attribute
        {
            Contract.Ensures( Contract.Result<IEnumerable<TBaseClassOrInterface>>() != null ) ;

            // Each enumeration creates new instances. Materialize the result once if the same
            // objects are needed again. Types without a public parameterless constructor, or whose
            // constructor throws, are logged and left out.
            return
                GetExportedTypes<TBaseClassOrInterface, TCustomAttribute>( eventLogWriter )
                .Select( type => new
                {
                    type       = type,
                    instance   = CreateInstance<TBaseClassOrInterface>( type, eventLogWriter )
                } )
                .Where( a => a.instance != null )
                .Select( a => a.instance ) ;
        }

        /// <summary>
        /// Loads one file. Any failure is logged and gives null, which GetAssemblies filters out.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "There can be multiple unpredictable reasons for failure and no need to annoy end-user about these errors."
        )]
        private static Assembly LoadAssembly( string path, IEventLogWriter eventLogWriter )
        {
            Contract.Requires( !string.IsNullOrEmpty( path ) ) ;

            try
            {
                return Assembly.LoadFrom( path ) ;
            }
            catch( Exception x )
            {
                if( eventLogWriter != null )
                {
                    eventLogWriter.WriteLine( null, "Failed to load assembly '{0}'  {1}", path, x ) ;
                }

                return null ;
            }
        }

        /// <summary>
        /// Lists the public types of one assembly. When listing fails, for example because a
        /// dependency cannot be resolved, the failure is logged and the assembly contributes no
        /// types.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "There can be multiple unpredictable reasons for failure and no need to annoy end-user about these errors."
        )]
        private static Type[] GetExportedTypes( Assembly assembly, IEventLogWriter eventLogWriter )
        {
            Contract.Requires( assembly != null ) ;
            Contract.Ensures( Contract.Result<Type[]>() != null ) ;

            try
            {
                return assembly.GetExportedTypes() ;
            }
            catch( Exception x )
            {
                if( eventLogWriter != null )
                {
                    eventLogWriter.WriteLine( null, "Failed to load assembly '{0}'  {1}", assembly.GetName().Name, x ) ;
                }

                return Type.EmptyTypes ;
            }
        }

        /// <summary>
        /// Needs a public parameterless constructor. Exceptions from the constructor itself are
        /// caught as well. A null result is dropped by the callers.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "There can be multiple unpredictable reasons for failure and no need to annoy end-user about these errors."
        )]
        private static TBaseClassOrInterface CreateInstance<TBaseClassOrInterface>( Type type, IEventLogWriter eventLogWriter )
             where TBaseClassOrInterface : class
        {
            Contract.Requires( type != null ) ;

            try
            {
                return Activator.CreateInstance( type ) as TBaseClassOrInterface ;
            }
            catch( Exception x )
            {
                if( eventLogWriter != null )
                {
                    eventLogWriter.WriteLine( null, "Failed to create an instance of '{0}'  {1}", type.FullName, x ) ;
                }

                return null ;
            }
        }
    }
}
