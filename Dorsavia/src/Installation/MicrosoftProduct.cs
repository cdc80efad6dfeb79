using Microsoft.Win32;


namespace Dorsavia.Installation
{
    /// <summary>
    /// Microsoft products whose installation information can be read.
    /// </summary>
    public enum MicrosoftProduct
    {
        /// <summary>
        /// Windows operating system.
        /// </summary>
        Windows = 0
    }
}
