using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Shell;

using Tekla.Diagnostics;
using Tekla.Reviewer.Analysis;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.Logic;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.UserInterface;
using Tekla.Reviewer.UserInterface.Shell;
using Tekla.Reviewer.ViewModel;
using Tekla.Network.Services;
using Tekla.Reviewer.SchemaConverter;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;
using Application = System.Windows.Application;

namespace Tekla.Reviewer
{
    public partial class App : ICompositionHost, ISingleInstanceApp
    {
        /// <summary>
        /// String that identifies the application to bounce off of. This has to be the same in all instances.
        /// </summary>
        private const string ApplicationIdentifier = "A03C8739-8F3D-4755-B1F1-E912F4FBBE23";
        /// <summary>
        /// Set only when this process became the first instance, so that OnExit releases the
        /// single-instance registration only in that case.
        /// </summary>
        private bool singleInstanceRunning;

        /// <summary>
        /// Sets the language of all framework elements to the current culture.
        /// </summary>
        static App()
        {
            // Runs before any element exists. WPF otherwise defaults Language to en-US, so
            // bindings and formatting would ignore the user's culture.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        /// <summary>
        /// Default constructor that will create the composition container and add all of the various
        /// catalogs that it will use to get various classes and models.
        /// </summary>
        public App()
        {
            // Construct the aggregate catalog.
            List<ComposablePartCatalog> catalogs = new List<ComposablePartCatalog>
            {
                new AssemblyCatalog(typeof(App).Assembly),
                new AssemblyCatalog(typeof(Tekla.Network.Services.NetworkService).Assembly),
                new AssemblyCatalog(typeof(Library<>).Assembly),
                new AssemblyCatalog(typeof(Issues).Assembly),
                new AssemblyCatalog(typeof(IModelChecker).Assembly),
                new AssemblyCatalog(typeof(IConversionManager).Assembly),
                new AssemblyCatalog(typeof(MainWindow).Assembly),
                new AssemblyCatalog(typeof(ProductInfo).Assembly),
                new AssemblyCatalog(typeof(WPF.UnhandledExceptionManager).Assembly)
            };
            // Built here so the container exists before OnStartup. The imports on this object stay
            // null until ComposeParts runs.
            CompositionContainer = new CompositionContainer(new AggregateCatalog(catalogs));
        }

        /// <summary>
        /// Gets the <see cref="CompositionContainer"/> for this <see cref="App"/>.
        /// </summary>
        public CompositionContainer CompositionContainer { get; private set; }

        /// <summary>
        /// Gets the main window of this <see cref="App"/>.
        /// </summary>
        [Import(typeof(MainWindow))]
        
        public new Window MainWindow { get { return base.MainWindow; } set { base.MainWindow = value; } }

        /// <summary>
        /// Gets the <see cref="StartupAndShutdown"/> for this <see cref="App"/>.
        /// </summary>
        [Import(typeof(StartupAndShutdown))]
        internal StartupAndShutdown StartupAndShutdown { private get; set; }

        /// <summary>
        /// Shows the main window since there is no reason not to show it
        /// since it is holding our disco ball. This will perform a little
        /// bit of work to import any external file specified on the command
        /// line as well.
        /// </summary>
        /// <param name="args">The command line arguments passed to the application.</param>
        public void SignalExternalCommandLineArgs(IList<string> args)
        {
            // Change cursor to appstarting, since application may be busy loading and would therefore serve no function
            using (new WaitCursor(Cursors.AppStarting))
            {
                // A later launch forwards its arguments here, so the running window is brought
                // forward before the forwarded files are opened.
                MainWindow.Activate();
                StartupAndShutdown.OpenProject(args.ToArray(), false);
            }
        }

        /// <summary>
        /// Creates and starts the StartupAndShutdown object after handling any configuration operations.
        /// </summary>
        /// <param name="e">The <see cref="StartupEventArgs"/> for this startup.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Checked before the single-instance test. The elevated child is started while the
            // first instance still holds the identifier, so without this it would be rejected as a
            // second instance.
            if (Configuration.StartedInConfigurationMode(e.Args))
            {
                // The Configure result (0, -1 or -2) becomes the exit code of the elevated
                // process.
                Shutdown(Configuration.Configure());
                return;
            }

            // Returns false when another instance already holds the identifier. That process then
            // shuts down without composing any parts.
            if (SingleInstance<App>.InitializeAsFirstInstance(ApplicationIdentifier))
            {
                singleInstanceRunning = true;

                try
                {
                    // Blocks until the elevated configuration process exits, and does nothing when
                    // the event log is already available.
                    Configuration.LaunchConfigurationAndWait();

                    StartupAndShutdown.InitializeRegistryConfiguration();
                    
                    // Must come before ComposeParts, because satisfying the MainWindow import
                    // creates the window.
                    LocalizationConfiguration.SetLocalizationResouceDictionary();

                    // Configuration argument not specified, so then continue with normal startup
                    CompositionContainer.ComposeParts(this);
                    StartupAndShutdown.Start();
                    base.OnStartup(e);

                    // Show startup window since this will be the last operation on the GUI thread until using is shown and
                    // we don't want invalidation bugs of this event is running at OnLoaded time like it would be with event handlers.
                    MainWindow.Show();

                    // Opening the project on top of the Ribbon ViewModel since like the engine it doesn't care about the GUI
                    // and since it is self contained might as well do it concurrently and later.
                    this.InvokeLater(() => StartupAndShutdown.OpenProject(e.Args, true), DispatcherPriority.Background);
                }
#pragma warning disable 168
                catch ( Exception exception )
                {
                    // singleInstanceRunning is already true here, so OnExit still releases the
                    // single-instance registration after this shutdown.
                    MessageBox.Show(exception.ToString());
                    
                    Shutdown();
                }
#pragma warning restore 168
            }
            else
            {
                Shutdown();
            }            
        }

        /// <summary>
        /// Handles the clean up of the application and starting a new processes if
        /// the restart was requested.
        /// </summary>
        /// <param name="e">The <see cref="ExitEventArgs"/> for the exit the application is experiencing.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            // StartupAndShutdown stays null in configuration mode and in a second instance,
            // because composition never ran.
            base.OnExit(e);

            // The startup and shutdown object could have never been started so test for null.
            if (StartupAndShutdown != null)
            {
                StartupAndShutdown.Shutdown();
            }

            // Dispose composition container and release part resources.
            if (CompositionContainer != null)
            {
                // Disposed after StartupAndShutdown.Shutdown because it releases the parts that
                // Shutdown still uses.
                CompositionContainer.Dispose();
            }

            if (singleInstanceRunning)
            {
                SingleInstance<App>.Cleanup();
            }
            // Only the key's presence matters, not its value. The new process starts after
            // Cleanup, so it can claim the first-instance role.
            if (Properties.Contains("IsRestartRequested"))
            {
                // GetEntryAssembly can return null when the runtime is hosted by unmanaged code,
                // and this check only runs in debug builds.
                Debug.Assert(System.Reflection.Assembly.GetEntryAssembly() != null);
                Process.Start(System.Reflection.Assembly.GetEntryAssembly().Location);                
            }
        }
    }
}
