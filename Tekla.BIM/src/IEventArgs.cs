namespace Tekla
{
    /// <summary>
    /// A generic contravariant event arguments constraint.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the event argument value.
    /// </typeparam>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1419:ProvideDefaultConstructorForCOMClasses", Justification = "This interface is only used as a generics constraint.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces", Justification = "This interface is only used as a generics constraint.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "This interface is only used as a generics constraint.")]
    public interface IEventArgs<out T>
    {
        /// <summary>
        /// Gets the value of the event argument.
        /// </summary>
        T Value { get; }
    }
}
