namespace Tekla.WPF.Composition
{
    using System.ComponentModel.Composition.Hosting;

    /// <summary>
    /// Host of a composition container
    /// </summary>
    public interface ICompositionHost
    {
        /// <summary>
        /// Gets the composition container.
        /// </summary>
        CompositionContainer CompositionContainer { get; }
    }
}
