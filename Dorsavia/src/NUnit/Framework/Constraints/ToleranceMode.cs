namespace NUnit.Framework.Constraints
{
    /// <summary>
    /// ToleranceMode indicates the mode of a Tolerance setting.
    /// </summary>
    public enum ToleranceMode
    {
        /// <summary>No tolerance has been specified.</summary>
        None,

        /// <summary>The tolerance value is used as a fixed offset from the constrained values.</summary>
        Linear,

        /// <summary>The tolerance value is used as a percentage offset from the constrained values.</summary>
        Percent,

        /// <summary>The tolerance value is used as a number of floating point representations.</summary>
        Ulps
    }
}
