namespace Tekla.WPF
{
    using System;

    /// <summary>
    /// The Tekla.WPF namespace contains utility types you can use in your WPF applications.
    /// </summary>
    /// 
    /// <example>
    /// The following code snippet shows a simple Viewmodel that exposes an observable collection of items.
    /// <code>
    /// public class PlayerRosterViewModel
    /// {
    ///     public PlayerRosterViewModel()
    ///     {
    ///         PlayerRoster = new ObservableCollection&lt;Player&gt;();
    ///     }
    ///
    ///     public ObservableCollection&lt;Player&gt; PlayerRoster { get; private set; }
    /// }
    /// </code>
    /// </example>
    [Obsolete("This class is used only for namespace documentation.", true)]
    class NamespaceDoc
    {
    }
}
