namespace NUnit.Framework
{
    /// <summary>
    /// Special values that can be used as test arguments.
    /// </summary>
    public enum SpecialValue
    {
        /// <summary>
        /// Null value.
        /// </summary>
        Null = 0
    }
}
