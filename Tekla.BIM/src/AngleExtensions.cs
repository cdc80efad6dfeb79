namespace Tekla
{
    using System;

    /// <summary>
    /// Converts angles between degrees and radians.
    /// </summary>
    public static class AngleExtensions
    {
        public static double ToRadians(this double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double ToDegrees(this double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
