namespace Tekla.WPF.Composition
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Primitives;
    using System.Linq;
    using System.Windows;
    using System.Windows.Markup;

    /// <summary>
    /// Markup extension giving a command routed by name to the application's composed parts:
    /// <c>{composition:Command OpenItemInTab}</c>, with <c>ParameterType</c> to pick one handler
    /// of several of that name.
    /// </summary>
    [MarkupExtensionReturnType(typeof(CompositionCommand))]
    public class CommandExtension : MarkupExtension
    {
        public CommandExtension()
        {
        }

        public CommandExtension(string name)
        {
            this.Name = name;
        }

        [ConstructorArgument("name")]
        public string Name { get; set; }

        public Type ParameterType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new CompositionCommand(this.Name, this.ParameterType, ApplicationContainer.Get);
        }
    }

    /// <summary>
    /// Markup extension giving the application's composed part of a contract:
    /// <c>{composition:Import {x:Type local:ProjectListView}}</c>. Gives null when the application
    /// is no composition host, as in a designer.
    /// </summary>
    public class ImportExtension : MarkupExtension
    {
        public ImportExtension()
        {
        }

        public ImportExtension(Type contractType)
        {
            this.ContractType = contractType;
        }

        [ConstructorArgument("contractType")]
        public Type ContractType { get; set; }

        public string ContractName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var container = ApplicationContainer.Get();
            if (container == null)
                return null;

            var definition = new ContractBasedImportDefinition(
                this.ContractName ?? AttributedModelServices.GetContractName(this.ContractType),
                AttributedModelServices.GetTypeIdentity(this.ContractType),
                null, ImportCardinality.ExactlyOne, false, false, CreationPolicy.Any);
            return container.GetExports(definition).Single().Value;
        }
    }

    internal static class ApplicationContainer
    {
        public static ExportProvider Get()
        {
            var host = Application.Current as ICompositionHost;
            return host != null ? host.CompositionContainer : null;
        }
    }
}
