namespace Tekla.WPF.Composition
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// Runs commands by name: finds the <see cref="CommandHandlerAttribute"/> method exported by
    /// the composed parts and calls it, telling every <see cref="ICommandObserver"/>.
    /// </summary>
    public static class CommandRouter
    {
        /// <summary>
        /// Finds the handler of a command. With no parameter type given, the handler is chosen by
        /// the parameter: its class, base classes, interfaces and object, in that order, then a
        /// handler without parameter. A null parameter takes the handler without parameter only.
        /// When two parts export the same name and type, the first one is used.
        /// </summary>
        public static Delegate FindHandler(ExportProvider container, string name, Type parameterType, object parameter)
        {
            Type handlerType;
            var export = FindExport(container, name, parameterType, parameter, out handlerType);
            if (export == null)
                return null;

            var exportedDelegate = export.Value as ExportedDelegate;
            return exportedDelegate != null ? exportedDelegate.CreateDelegate(handlerType) : export.Value as Delegate;
        }

        /// <summary>
        /// True when a handler exists; its part is not created for this.
        /// </summary>
        public static bool CanExecute(ExportProvider container, string name, Type parameterType, object parameter)
        {
            Type handlerType;
            return FindExport(container, name, parameterType, parameter, out handlerType) != null;
        }

        /// <summary>
        /// Runs the command and returns false when no handler was found. A parameter that is not
        /// of the given parameter type (for example text from markup) is converted to it first.
        /// </summary>
        public static bool Execute(ExportProvider container, string name, Type parameterType, object parameter)
        {
            if (parameterType != null && parameter != null && !parameterType.IsInstanceOfType(parameter))
                parameter = TypeDescriptor.GetConverter(parameterType).ConvertFrom(parameter);

            var observers = container != null ? container.GetExportedValues<ICommandObserver>().ToList() : new List<ICommandObserver>();
            var handler = FindHandler(container, name, parameterType, parameter);

            if (handler == null)
            {
                observers.ForEach(o => o.HandlerMissing(name, parameterType));
                return false;
            }

            observers.ForEach(o => o.Executing(name, parameterType, parameter));

            var commandHandler = handler as CommandHandler;
            if (commandHandler != null)
            {
                commandHandler();
            }
            else
            {
                try
                {
                    handler.DynamicInvoke(new[] { parameter });
                }
                catch (TargetInvocationException exception)
                {
                    ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                }
            }

            observers.ForEach(o => o.Executed(name, parameterType, parameter));
            return true;
        }

        private static Export FindExport(ExportProvider container, string name, Type parameterType, object parameter, out Type handlerType)
        {
            handlerType = null;
            if (container == null || string.IsNullOrEmpty(name))
                return null;

            var exports = container.GetExports(new ContractBasedImportDefinition(
                name, null, null, ImportCardinality.ZeroOrMore, false, false, CreationPolicy.Any)).ToList();

            foreach (var type in GetCandidateTypes(parameterType, parameter))
            {
                handlerType = CommandHandlerAttribute.GetHandlerType(type);
                var identity = AttributedModelServices.GetTypeIdentity(handlerType);
                var export = exports.FirstOrDefault(e =>
                {
                    object exportIdentity;
                    return e.Metadata.TryGetValue(CompositionConstants.ExportTypeIdentityMetadataName, out exportIdentity) && identity.Equals(exportIdentity);
                });

                if (export != null)
                    return export;
            }

            return null;
        }

        private static IEnumerable<Type> GetCandidateTypes(Type parameterType, object parameter)
        {
            if (parameterType != null)
            {
                yield return parameterType;
                yield break;
            }

            if (parameter != null)
            {
                var type = parameter.GetType();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    yield return t;
                foreach (var i in type.GetInterfaces())
                    yield return i;
                yield return typeof(object);
            }

            yield return null;
        }
    }
}
