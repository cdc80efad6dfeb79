/*
 * Checks the composition helpers of Tekla.WPF against a container built from this file's parts:
 * CommandRouter finds a [CommandHandler] method by command name and parameter type, tells
 * observers about each call, and runs static handlers without creating their class. System
 * components are created, and their startup and shutdown methods are collected through the custom
 * import attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Tekla.WPF.Composition;
using Xunit;

namespace Tekla.WPF.Tests
{
    public class Item { }

    public class SpecialItem : Item { }

    /// <summary>
    /// Three Remove handlers differ only by parameter type; Created counts instances so a test can
    /// tell whether routing created the class.
    /// </summary>
    [Export]
    public class Handlers
    {
        public static int Created;
        public readonly List<string> Calls = new List<string>();

        public Handlers() { Created++; }

        [CommandHandler("Remove")]
        public void RemoveSelected() { Calls.Add("none"); }

        [CommandHandler("Remove", typeof(Item))]
        public void Remove(Item item) { Calls.Add("item"); }

        [CommandHandler("Remove", typeof(IEnumerable))]
        public void Remove(IEnumerable items) { Calls.Add("many"); }

        /// <summary>
        /// This handler is private, yet it is still routed; its exception is what the caller is
        /// expected to receive.
        /// </summary>
        [CommandHandler("Fail")]
        private void Fail() { throw new InvalidOperationException("handler failed"); }
    }

    /// <summary>A class that MEF cannot create; its static handler still runs.</summary>
    public class Document
    {
        public static object Opened;

        public Document(string path) { }

        /// <summary>
        /// Document has no parameterless or importing constructor, so only a static handler can run
        /// for it.
        /// </summary>
        [CommandHandler("OpenDocument", typeof(object))]
        public static void Open(object document) { Opened = document; }
    }

    /// <summary>
    /// Exported twice so the test can fetch the same shared instance the router reports to.
    /// </summary>
    [Export(typeof(ICommandObserver))]
    [Export]
    public class Observer : ICommandObserver
    {
        public readonly List<string> Log = new List<string>();
        public void Executing(string commandName, Type parameterType, object parameter) { Log.Add("executing " + commandName); }
        public void Executed(string commandName, Type parameterType, object parameter) { Log.Add("executed " + commandName); }
        public void HandlerMissing(string commandName, Type parameterType) { Log.Add("missing " + commandName); }
    }

    [SystemComponent]
    public class Component
    {
        public static int Created;
        public Component() { Created++; }

        [StartupMethod]
        public void Start() { Started++; }

        [ShutdownMethod]
        public void Stop() { Started--; }

        public static int Started;
    }

    [Export]
    public class StartupAndShutdown
    {
        [ImportSystemComponents]
        public IEnumerable<object> SystemComponents { get; set; }

        [ImportStartupMethods]
        public IEnumerable<StartupMethod> StartupMethods { get; set; }

        [ImportShutdownMethods]
        public IEnumerable<ShutdownMethod> ShutdownMethods { get; set; }
    }

    public class CompositionTests
    {
        /// <summary>
        /// xUnit makes a new test class, and so a new container, for each test; the static counters
        /// on the parts are not reset.
        /// </summary>
        private readonly CompositionContainer container = new CompositionContainer(new TypeCatalog(
            typeof(Handlers), typeof(Document), typeof(Observer), typeof(Component), typeof(StartupAndShutdown)));

        [Fact]
        public void NamedCommandRunsTheHandlerOfTheParameter()
        {
            var handlers = container.GetExportedValue<Handlers>();

            // SpecialItem goes to the Item handler, a List to the IEnumerable one and null to the
            // parameterless one, while a stated type of Item picks the Item handler.
            Assert.True(CommandRouter.Execute(container, "Remove", null, new SpecialItem()));
            Assert.True(CommandRouter.Execute(container, "Remove", null, new List<Item>()));
            Assert.True(CommandRouter.Execute(container, "Remove", null, null));
            Assert.True(CommandRouter.Execute(container, "Remove", typeof(Item), new Item()));

            Assert.Equal(new[] { "item", "many", "none", "item" }, handlers.Calls);
            Assert.Equal("executed Remove", container.GetExportedValue<Observer>().Log.Last());
        }

        [Fact]
        public void StaticHandlerRunsWithoutCreatingItsClass()
        {
            Assert.True(CommandRouter.Execute(container, "OpenDocument", null, "report.pdf"));
            Assert.Equal("report.pdf", Document.Opened);
        }

        [Fact]
        public void MissingHandlerIsReportedAndHandlerErrorsReachTheCaller()
        {
            var created = Handlers.Created;
            // Asking whether a command can run must not create the handler's class.
            Assert.True(CommandRouter.CanExecute(container, "Remove", null, new Item()));
            Assert.Equal(created, Handlers.Created);
            // No Remove handler takes a string, so this reports false.
            Assert.False(CommandRouter.CanExecute(container, "Remove", typeof(string), "x"));
            Assert.False(CommandRouter.Execute(container, "Unknown", null, null));
            Assert.Equal("missing Unknown", container.GetExportedValue<Observer>().Log.Last());
            // The handler's own exception reaches the caller with its message and is not wrapped.
            Assert.Equal("handler failed", Assert.Throws<InvalidOperationException>(() => CommandRouter.Execute(container, "Fail", null, null)).Message);
        }

        [Fact]
        public void StartupCreatesSystemComponentsAndRunsStartupAndShutdownMethods()
        {
            var startup = container.GetExportedValue<StartupAndShutdown>();

            Assert.IsType<Component>(startup.SystemComponents.Single());
            Assert.Single(startup.StartupMethods);
            // Running the startup methods raises Started to 1, and the shutdown methods take it
            // back to 0.
            foreach (var method in startup.StartupMethods) method();
            Assert.Equal(1, Component.Started);
            foreach (var method in startup.ShutdownMethods) method();
            Assert.Equal(0, Component.Started);
        }
    }
}
