using Dorsavia.Utilities;

namespace Dorsavia.Diagnostics
{
    /// <summary>
    /// Session event type.
    /// </summary>
    public enum SessionEventType
    {
        /// <summary>
        /// Undefined is the first member, so it is the default value 0.
        /// </summary>
        Undefined,
        Created,
        End,
        Login,
        Logout
    }

    /// <summary>
    /// Profile event type.
    /// </summary>
    public enum ProfileEventType
    {
        /// <summary>
        /// Undefined is the first member, so it is the default value 0.
        /// </summary>
        Undefined,
        Create,
        Update,
        Delete
    }
}
