namespace Tekla.Reviewer.Primitives.Tests
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.IO;
    using Moq;
    using Tekla.Principal;
    using Tekla.Reviewer.Primitives.Logic;

    /// <summary>
    /// One run of the application's project services, composed from their assembly as the
    /// application composes them; the user and the services of other assemblies are stand-ins.
    /// All sessions keep their data under one temporary data folder.
    /// </summary>
    internal sealed class Session
    {
        public const string UserId = "user-1";

        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "reviewer-tests-" + Guid.NewGuid().ToString("N"));

        static Session()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            Directory.CreateDirectory(DataHome);
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(DataHome, true);
        }

        public Session()
        {
            var identity = Mock.Of<ITeklaIdentity>(i => i.Identifier == UserId && i.DisplayName == "Ann");
            var container = new CompositionContainer(new AssemblyCatalog(typeof(Library<>).Assembly));
            container.ComposeExportedValue(Mock.Of<ITeklaPrincipal>(p => p.Identity == identity));
            container.ComposeExportedValue(Mock.Of<IIssues>());
            container.ComposeExportedValue(Mock.Of<IModelParts>());
            Container = container;
            Projects = container.GetExportedValue<IProjects>();
            Data = container.GetExportedValue<IProjectData>();
        }

        public CompositionContainer Container { get; private set; }

        public IProjects Projects { get; private set; }

        public IProjectData Data { get; private set; }
    }
}
