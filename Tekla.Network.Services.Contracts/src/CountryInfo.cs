using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Tekla.Network.Services 
{
    /// <summary>
    /// Describes a country with its two supported properties.
    /// </summary>
    /// <remarks>
    /// Use the parameterless constructor for getting empty country information and customize it as needed. 
    /// If you want full region information use the RegionInfo constructor. You need to set your proper culture 
    /// to your thread in order to get the proper punctuation, e.g. Thread.CurrentThread.CurrentCulture = new 
    /// CultureInfo("fi-FI").</remarks>
    [SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Require that the class can construct an instance from the RegionInfo and also compare to equatable.")]
    public class CountryInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountryInfo"/> class.
        /// </summary>
        public CountryInfo()
        {
            // Empty strings rather than null keep GetHashCode from throwing on a new instance.
            Name = string.Empty;
            TwoLetterName = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryInfo"/> class.
        /// <remarks>
        /// This is a shortcut for creating a CountryInfo from a RegionInfo. You need to set your proper culture to your thread in order
        /// to get the Name (EnglishName) right, e.g. <code> Thread.CurrentThread.CurrentCulture = new
        /// CultureInfo("fi-FI")</code>.
        /// </remarks>
        /// </summary>
        /// <param name="regionInfo">The region info which country information we return.</param>
        public CountryInfo(RegionInfo regionInfo)
        {
            // A null regionInfo throws NullReferenceException. TwoLetterName takes the ISO 3166
            // two-letter code, such as "FI".
            Name = regionInfo.EnglishName;
            TwoLetterName = regionInfo.TwoLetterISORegionName;
        }

        /// <summary>
        /// Gets or sets the two letter name of the country.
        /// </summary>
        public string TwoLetterName { get; set; }

        /// <summary>
        /// Gets or sets the name of the country.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This method only returns the hashcode of the concatenation of TwoLetterName and Name strings.
        /// </summary>
        /// <returns>The hashcode of <c>TwoLetterName + Name</c> .</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1307:SpecifyStringComparison",
            Justification = "Abstracting this object to support only the programmatic references.")]
        public override int GetHashCode()
        {
            // Throws NullReferenceException if either property has been set to null. The sum wraps
            // on overflow in the default unchecked context. Both properties are settable, so
            // changing one after the instance is put in a hash-based collection makes it
            // unfindable there.
            return TwoLetterName.GetHashCode() + Name.GetHashCode();
        }

        /// <summary>
        /// Gets a value indicating whether the country is the same as another country by comparing their
        /// TwoLetterName and Name.
        /// </summary>
        /// <param name="obj">Another CountryInfo to be compared with this.</param>
        /// <returns>True if this instance has same TwoLetterName and Name as the obj; otherwise <code>false</code>.</returns>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2231:OverloadEqualsMethodInComparableTypes",
            Justification = "This object is considered a data container without operators. Marked as a result of XCD-2061. May serve as an API change later on.")]
        [SuppressMessage(
            "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "obj can be null.")]
        [SuppressMessage(
            "Microsoft.Globalization",
            "CA1309:UseOrdinalStringComparison",
            Justification = "Abstracting this object to support only the programmatic references.")]
        public override bool Equals(object obj)
        {
            // Ordinal, case-sensitive comparison that tolerates nulls. A subclass instance can be
            // equal to a base instance.
            return obj is CountryInfo && string.Equals(TwoLetterName, ((CountryInfo)obj).TwoLetterName) && string.Equals(Name, ((CountryInfo)obj).Name);
        }
    }
}
