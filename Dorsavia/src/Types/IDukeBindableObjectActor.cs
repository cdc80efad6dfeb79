using System;

namespace Dorsavia.Types
{
    /// <summary>
    /// IDukeBindableObjectActor is an interface that should be implemented by all classes that that can be set
    /// as the user originator or initiator for <see cref="IDukeBindableObject"/>.
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public interface IDukeBindableObjectActor
    {
        /// <summary>
        /// The unique identifier of the actor.
        /// </summary>
        System.Nullable<Guid> BindableObjectActorId { get; set; }
    }
}
