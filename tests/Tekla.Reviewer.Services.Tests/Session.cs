/*
 * Builds a MEF container that combines the Primitives assembly's exports with a named list of
 * service classes from the services assembly, as the application does, and adds a mocked signed-in
 * principal. Tests reach services through Get, open fresh projects with OpenNewProject and load
 * model files with Load, which pumps the WPF dispatcher until the model parts service is ready.
 * All sessions share one data folder set through XDG_DATA_HOME. The assembly attribute turns off
 * parallel test runs because that folder and the environment variable belong to the whole process.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Moq;
using Tekla.Reviewer.Primitives;
using Tekla.Principal;
using Tekla.Reviewer.Primitives.Logic;
using Tekla.Reviewer.Services.Importers;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tekla.Reviewer.Services.Tests
{
  /// <summary>
  /// The project services composed as the application composes them, with this assembly's importers, exporters and
  /// model parts; the signed-in user is a stand-in. Data is kept under a temporary data folder.
  /// </summary>
  internal sealed class Session
  {
    public const string UserId = "user-1";

    /// <summary>
    /// A fresh random folder for each test run, under the system temp folder.
    /// </summary>
    public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "reviewer-services-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Runs once before the first Session is used, so XDG_DATA_HOME points at DataHome before any
    /// service is composed; the folder and its contents are deleted when the app domain unloads.
    /// </summary>
    static Session()
    {
      Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
      Directory.CreateDirectory(DataHome);
      AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(DataHome, true);
    }

    public Session()
    {
      var services = typeof(IFileImporter).Assembly;
      // Only these types are taken from the services assembly, by full name under
      // Tekla.Reviewer.Services; GetType with true throws for a name that no longer exists, so a
      // renamed class fails at construction.
      var parts = new[] { "Importers.Importer", "Importers.ProjectImporter", "Importers.ModelImporter", "Importers.BcfZipFileImporter",
        "Exporters.ExporterProvider", "Exporters.NoteExporter", "ModelParts", "Issues", "ReferenceObjectCache", "WorkspaceViewport", "AssociationManager" };
      var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(Library<>).Assembly),
        new TypeCatalog(parts.Select(name => services.GetType("Tekla.Reviewer.Services." + name, true))));
      // The identity's DisplayName "Ann" is what the BCF export writes as comment author.
      var identity = Mock.Of<ITeklaIdentity>(i => i.Identifier == UserId && i.DisplayName == "Ann");
      Container = new CompositionContainer(catalog);
      Container.ComposeExportedValue(Mock.Of<ITeklaPrincipal>(p => p.Identity == identity));
      Projects = Container.GetExportedValue<IProjects>();
      Data = Container.GetExportedValue<IProjectData>();
    }

    public CompositionContainer Container { get; private set; }

    public IProjects Projects { get; private set; }

    public IProjectData Data { get; private set; }

    /// <summary>
    /// Returns the container's single export of T; GetExportedValue throws when there is none or
    /// more than one.
    /// </summary>
    public T Get<T>()
    {
      return Container.GetExportedValue<T>();
    }

    /// <summary>
    /// The sample model sits in a Data folder next to the test binaries.
    /// </summary>
    public static string Sample
    {
      get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "two-storey.ifc"); }
    }

    /// <summary>
    /// Creates the project and opens it, so Data then refers to the new project's data.
    /// </summary>
    public Project OpenNewProject(string name)
    {
      var project = new Project { Name = name };
      Projects.Create(project);
      Projects.Open(project, null, CancellationToken.None);
      return project;
    }

    /// <summary>
    /// Adds the model file to the model parts service and runs the dispatcher until the service has loaded it.
    /// </summary>
    public Model Load(ModelFile modelFile)
    {
      var parts = Get<IModelParts>();
      var frame = new DispatcherFrame();
      parts.Ready += (s, e) => frame.Continue = false;
      // If Ready never comes, the 20 second timer ends the frame; Load then returns without error,
      // and a timeout shows up only as failing assertions later.
      var timeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(20) };
      timeout.Tick += (s, e) => frame.Continue = false;
      timeout.Start();
      // The Ready handler is attached before Add, so the event is not missed if the service raises
      // it quickly.
      var model = parts.Add(modelFile);
      // Runs the dispatcher queue on this thread until one of the handlers sets Continue to false.
      Dispatcher.PushFrame(frame);
      timeout.Stop();
      return model;
    }

    /// <summary>
    /// The name is appended to a random 32-digit hex guid, so ".bcfzip" gives a unique file name
    /// ending in .bcfzip; nothing is created on disk.
    /// </summary>
    public static string Temp(string name)
    {
      return Path.Combine(DataHome, Guid.NewGuid().ToString("N") + name);
    }
  }
}
