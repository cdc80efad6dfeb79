namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.IO;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Principal;
    using Tekla.Reviewer.Primitives.Logic;
    using Tekla.Reviewer.ViewModel.Models;
    using Tekla.Reviewer.ViewModel.Projects;

    /// <summary>
    /// The project services composed from their assembly as the application composes them, and
    /// the view models of projects and models over them. The user, the loaded models and the 3D
    /// view are stand-ins. All sessions keep their data under one temporary data folder.
    /// </summary>
    internal sealed class Session
    {
        public const string UserId = "user-1";

        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "reviewer-vm-tests-" + Guid.NewGuid().ToString("N"));

        static Session()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", DataHome);
        }

        /// <summary>
        /// Sets the data folder when the tests load, before any test reads the primitives' root folder.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void SetDataFolder()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Session).TypeHandle);
        }

        public Session()
        {
            var identity = Mock.Of<ITeklaIdentity>(i => i.Identifier == UserId && i.DisplayName == "Ann");
            var container = new CompositionContainer(new AssemblyCatalog(typeof(Library<>).Assembly));
            container.ComposeExportedValue(Mock.Of<ITeklaPrincipal>(p => p.Identity == identity));
            container.ComposeExportedValue(Mock.Of<IIssues>());
            container.ComposeExportedValue(ModelParts.Object);
            Projects = container.GetExportedValue<IProjects>();
            Data = container.GetExportedValue<IProjectData>();
            Management = new ProjectManagement { Projects = Projects, ProjectData = Data };
            Models = new ModelList
            {
                ProjectData = Data,
                ModelParts = ModelParts.Object,
                Workspace = Workspace.Object,
                ModelRelocation = new ModelRelocation { ModelParts = ModelParts.Object, Workspace = Workspace.Object }
            };
        }

        public Mock<IModelParts> ModelParts { get; } = new Mock<IModelParts>();

        public Mock<IWorkspace> Workspace { get; } = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };

        public IProjects Projects { get; private set; }

        public IProjectData Data { get; private set; }

        public ProjectManagement Management { get; private set; }

        public ModelList Models { get; private set; }

        /// <summary>
        /// The project-switch part over this session, as the application composes it.
        /// </summary>
        public object CreateSwitchProject()
        {
            var type = typeof(ProjectManagement).Assembly.GetType("Tekla.Reviewer.ViewModel.FeatureInteraction.SwitchProject", true);
            var part = Activator.CreateInstance(type, true);
            type.GetProperty("ProjectManagement").SetValue(part, Management);
            type.GetProperty("ModelParts").SetValue(part, ModelParts.Object);
            type.GetProperty("Workspace").SetValue(part, Workspace.Object);
            ((System.ComponentModel.Composition.IPartImportsSatisfiedNotification)part).OnImportsSatisfied();
            return part;
        }

        public static string WriteFile(string name, string text)
        {
            var folder = Path.Combine(DataHome, "sources");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a method the runtime calls when the module loads; .NET Framework does not declare it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
