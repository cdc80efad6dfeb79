using System.Diagnostics.CodeAnalysis;

namespace Tekla.RestartRecovery
{
    /// <summary>
    /// Describes the result of restart recovery.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool", Justification = "This enumeration is required for interop.")]
    public enum RecoveryResult : int
    {
        /// <summary>
        /// Specifies that the recovery operation succeeded.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Specifies that the recovery operation failed.
        /// </summary>
        Failure,
        /// <summary>
        /// Specifies that the recovery operation was cancelled.
        /// </summary>
        Cancelled,

        RecoveryDone = Success,

        RecoveryNotCalled = Cancelled,
    }
}
