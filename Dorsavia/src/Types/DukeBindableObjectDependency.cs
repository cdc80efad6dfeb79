namespace Dorsavia.Types
{
    /// <summary>
    /// An enumeration of possible dependency states for a dependency.
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public enum DukeBindableObjectDependencyState
    {
        /// <summary>
        /// Waiting for accept.
        /// </summary>
        WaitingAccept = 0,

        /// <summary>
        /// Accepted.
        /// </summary>
        Accepted = 1,

        /// <summary>
        /// Rejected.
        /// </summary>
        Rejected = -1,

        /// <summary>
        /// Disconnected.
        /// </summary>
        Disconnected = -2
    }

    /// <summary>
    /// An enumeration of possible dependency directions for a dependency.
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public enum DukeBindableObjectDependencyDirection
    {
        /// <summary>
        /// Both ways.
        /// </summary>
        BothWays = 0,

        /// <summary>
        /// From source to destination.
        /// </summary>
        SourceToDestination = 1,

        /// <summary>
        /// From destination to source.
        /// </summary>
        DestinationToSource = -1
    }
}
