using System;

namespace Dorsavia.Types
{
    /// <summary>
    /// An interface for objects that describe a dependency between two <see cref="IDukeBindableObject"/>.
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public interface IDukeBindableObjectDependency
    {
        /// <summary>
        /// Return the type of this dependency.
        /// </summary>
        /// <returns>The type of this dependency.</returns>
        int DependencyType { get; set; }

        /// <summary>
        /// Dependency direction; default is "from source to destination".
        /// </summary>
        DukeBindableObjectDependencyDirection DependencyDirection { get; set; }

        /// <summary>
        /// Dependency state. This value represents its state, and is usually changed from
        /// WaitingAccept to Accepted.
        /// </summary>
        DukeBindableObjectDependencyState DependencyState { get; set; }

        /// <summary>
        /// Return the description for this dependency.
        /// </summary>
        /// <returns>The description for this dependency.</returns>
        String DependencyDescription { get; set; }

    }
}
