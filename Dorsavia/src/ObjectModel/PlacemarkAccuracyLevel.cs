using Dorsavia.Types;

namespace Dorsavia.ObjectModel
{
    /// <summary>
    /// Placemark location accuracy values
    /// </summary>
    public enum PlacemarkAccuracyLevel
    {
        /// <summary>
        /// AccuracyLevelUnknown, PlacemarkAccuracyLevel value = 0.
        /// Location accuracy is unknown. 
        /// </summary>
        AccuracyLevelUnknown = 0,
        
        /// <summary>
        /// AccuracyLevelCountry, PlacemarkAccuracyLevel value = 1.
        /// Location is known to which country it belongs. 
        /// </summary>
        AccuracyLevelCountry = 1,
        
        /// <summary>
        /// AccuracyLevelRegion, PlacemarkAccuracyLevel value = 2.
        /// Location is known to which country and administrative area. 
        /// </summary>
        AccuracyLevelRegion = 2,
        
        /// <summary>
        /// AccuracyLevelSubRegion, PlacemarkAccuracyLevel value = 3.
        /// Location is known to which country and sub-administrative (for example.
        /// county in USA context) area. 
        /// </summary>
        AccuracyLevelSubRegion = 3,
        
        /// <summary>
        /// AccuracyLevelTown, PlacemarkAccuracyLevel value = 4.
        /// Location is known to town.
        /// </summary>
        AccuracyLevelTown = 4,
        
        /// <summary>
        /// AccuracyLevelPostalCode, PlacemarkAccuracyLevel value = 5.
        /// Location is known to postal code.
        /// </summary>
        AccuracyLevelPostalCode = 5,
        
        /// <summary>
        /// AccuracyLevelStreet, PlacemarkAccuracyLevel value = 6.
        /// Location is known to street.
        /// </summary>
        AccuracyLevelStreet = 6,
        
        /// <summary>
        /// AccuracyLevelPremise, PlacemarkAccuracyLevel value = 7.
        /// Location is known to building, or premise.
        /// </summary>
        AccuracyLevelPremise = 7,
        
        /// <summary>
        /// AccuracyLevelPoint, PlacemarkAccuracyLevel value = 8.
        /// Location is known to the level of Geographic position.
        /// </summary>
        AccuracyLevelPoint = 8
    }

}
