namespace Tekla.WPF.Composition
{
    using System;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Exports a method as the handler of the named command. The contract type is
    /// <see cref="CommandHandler"/>, or <see cref="CommandHandler{T}"/> of the parameter type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public class CommandHandlerAttribute : ExportAttribute
    {
        public CommandHandlerAttribute(string name)
            : base(name, typeof(CommandHandler))
        {
        }

        public CommandHandlerAttribute(string name, Type parameterType)
            : base(name, GetHandlerType(parameterType))
        {
        }

        /// <summary>
        /// Gets the delegate type a handler of the given parameter type is exported as; null means
        /// no parameter.
        /// </summary>
        public static Type GetHandlerType(Type parameterType)
        {
            return parameterType == null ? typeof(CommandHandler) : typeof(CommandHandler<>).MakeGenericType(parameterType);
        }
    }

    /// <summary>
    /// Exports a part that the application creates at startup and keeps for its lifetime.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class SystemComponentAttribute : ExportAttribute
    {
        public const string ContractName = "Tekla.WPF.Composition.SystemComponent";

        public SystemComponentAttribute()
            : base(ContractName, typeof(object))
        {
        }
    }

    /// <summary>
    /// Imports every <see cref="SystemComponentAttribute"/> part.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class ImportSystemComponentsAttribute : ImportManyAttribute
    {
        public ImportSystemComponentsAttribute()
            : base(SystemComponentAttribute.ContractName, typeof(object))
        {
        }
    }

    /// <summary>
    /// Exports a parameterless method that runs at application startup.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class StartupMethodAttribute : ExportAttribute
    {
        /// <summary>
        /// MEF names a delegate contract by its signature, which startup and shutdown methods
        /// share, so each gets a name of its own.
        /// </summary>
        public const string ContractName = "Tekla.WPF.Composition.StartupMethod";

        public StartupMethodAttribute()
            : base(ContractName, typeof(StartupMethod))
        {
        }
    }

    /// <summary>
    /// Exports a parameterless method that runs at application shutdown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ShutdownMethodAttribute : ExportAttribute
    {
        public const string ContractName = "Tekla.WPF.Composition.ShutdownMethod";

        public ShutdownMethodAttribute()
            : base(ContractName, typeof(ShutdownMethod))
        {
        }
    }

    /// <summary>
    /// Imports every <see cref="StartupMethodAttribute"/> method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class ImportStartupMethodsAttribute : ImportManyAttribute
    {
        public ImportStartupMethodsAttribute()
            : base(StartupMethodAttribute.ContractName, typeof(StartupMethod))
        {
        }
    }

    /// <summary>
    /// Imports every <see cref="ShutdownMethodAttribute"/> method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class ImportShutdownMethodsAttribute : ImportManyAttribute
    {
        public ImportShutdownMethodsAttribute()
            : base(ShutdownMethodAttribute.ContractName, typeof(ShutdownMethod))
        {
        }
    }
}
