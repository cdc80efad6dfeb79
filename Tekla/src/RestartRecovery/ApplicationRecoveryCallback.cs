using System;
using System.Diagnostics.CodeAnalysis;

namespace Tekla.RestartRecovery
{
    /// <summary>
    /// A callback delegate to use with P/Invoke calls.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments", MessageId = "1", Justification = "The IntPtr in this method is automatically marshaled.")]
    internal delegate uint ApplicationRecoveryCallback(IntPtr state);
}
