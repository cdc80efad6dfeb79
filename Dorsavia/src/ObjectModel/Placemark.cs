/*
 * Describes a location as a serializable object that is generic over the type of the objects it
 * places. It holds address parts from country down to premise, an accuracy level, a location
 * source string, five integer grid fields, a list of placed objects and an index. Each serialized
 * field's attribute names its stored field and, for strings, gives a maximum length. The
 * properties are plain getters and setters with no checks and no derived values. The parameterless
 * constructor gives a new Guid as the id, which Id and PlacemarkId share.
 */
using System;
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel {

	[SerializableClass]
	public class Placemark<T> : DorsaviaObject {

		/// <summary>
		/// Path to a KML Point's coordinates element; the leading // matches it at any depth in the
		/// document.
		/// </summary>
		private const String OPENGIS_KML_2_0_POINT_COORDINATES = "//Point/coordinates";

		/// <summary>
		/// The xAL paths each walk from AddressDetails through Country and deeper levels to one
		/// named element. Every intermediate element must exist, so an address that lacks
		/// SubAdministrativeArea matches none of the postal code, locality or thoroughfare paths.
		/// </summary>
		private const String OASIS_XAL_2_0_POSTALCODENUMBER = "//AddressDetails/Country/AdministrativeArea/"
		+ "SubAdministrativeArea/Locality/DependentLocality/PostalCode/PostalCodeNumber";

		private const String OASIS_XAL_2_0_ADMINISTRATIVEAREANAME = "//AddressDetails/Country/AdministrativeArea/"
			+ "AdministrativeAreaName";

		private const String OASIS_XAL_2_0_COUNTRYNAME = "//AddressDetails/Country/"
			+ "CountryName";

		private const String OASIS_XAL_2_0_LOCALITYNAME = "//AddressDetails/Country/AdministrativeArea/"
			+ "SubAdministrativeArea/Locality/LocalityName";

		private const String OASIS_XAL_2_0_SUBADMINISTRATIVEAREANAME = "//AddressDetails/Country/AdministrativeArea/"
			+ "SubAdministrativeArea/SubAdministrativeAreaName";

		private const String OASIS_XAL_2_0_THOROUGHFARENAME = "//AddressDetails/Country/AdministrativeArea/"
			+ "SubAdministrativeArea/Locality/DependentLocality/Thoroughfare/ThoroughfareName";

		/// <summary>
		/// Named source values; the LocationInformationSource property itself accepts any string.
		/// </summary>
		private const String LocationInformationSourceUser = "user";
		private const String LocationInformationSourceGps = "gps";
		private const String LocationInformationSourceGeoIP = "geoip";

		
		/// <summary>
		/// Names and length limits passed to the SerializableField attributes below; unlike those
		/// in License and PostalAddress, they are private.
		/// </summary>
		private const String FieldNameForCountry = "country";
		private const int FieldLengthForCountry = 256;
		private const String FieldNameForCountryCode = "countryCode";
		private const int FieldLengthForCountryCode = 16;
		private const String FieldNameForRegion = "region";
		private const int FieldLengthForRegion = 256;
		private const String FieldNameForSubRegion = "subRegion";
		private const int FieldLengthForSubRegion = 256;
		private const String FieldNameForTown = "town";
		private const int FieldLengthForTown = 256;
		private const String FieldNameForPostalCode = "postalCode";
		private const int FieldLengthForPostalCode = 64;
		private const String FieldNameForStreetAddress = "streetAddress";
		private const int FieldLengthForStreetAddress = 256;
		private const String FieldNameForPremise = "premise";
		private const int FieldLengthForPremise = 128;
		private const String FieldNameForAccuracy = "accuracy";
		private const String FieldNameForLocationInformationSource = "locationInformationSource";
		private const int FieldLengthForLocationInformationSource = 128;
		private const String FieldNameForGrid = "grid";
		private const String FieldNameForGridDiv10 = "gridDiv10";
		private const String FieldNameForGridDiv100 = "gridDiv100";
		private const String FieldNameForGridDiv1000 = "gridDiv1000";
		private const String FieldNameForGridDiv10000 = "gridDiv10000";

		private const String FieldNameForPlacemarkedObjects = "placemarkedObjects";
		private const String FieldNameForPlacemarkIndex = "placemarkIndex";

		/// <summary>
		/// Backing field shared by PlacemarkId and Id.
		/// </summary>
		private Guid? _placemarkId;
		
		public Placemark() : this(Guid.NewGuid()) { }
		public Placemark(Guid placemarkId) {
			_placemarkId = placemarkId;
		}

		[SerializableField(FieldNameForCountry, FieldLengthForCountry)]
		private String _country;
		[SerializableField(FieldNameForCountryCode, FieldLengthForCountryCode)]
		private String _countryCode;
		[SerializableField(FieldNameForRegion, FieldLengthForRegion)]
		private String _region;
		[SerializableField(FieldNameForSubRegion, FieldLengthForSubRegion)]
		private String _subRegion;
		[SerializableField(FieldNameForTown, FieldLengthForTown)]
		private String _town;
		[SerializableField(FieldNameForPostalCode, FieldLengthForPostalCode)]
		private String _postalCode;
		[SerializableField(FieldNameForStreetAddress, FieldLengthForStreetAddress)]
		private String _streetAddress;
		[SerializableField(FieldNameForPremise, FieldLengthForPremise)]
		private String _premise;
		/// <summary>
		/// Has no SerializableField attribute, so unlike its neighbours it is not declared as a
		/// stored field. It starts null until PlacemarkPoint is set.
		/// </summary>
		private Point _point;
		/// <summary>
		/// Has no initializer, so a new placemark holds the enum's zero value.
		/// </summary>
		[SerializableField(FieldNameForAccuracy)]
		private PlacemarkAccuracyLevel _accuracy;
		[SerializableField(FieldNameForLocationInformationSource, FieldLengthForLocationInformationSource)]
		private String _locationInformationSource;
		/// <summary>
		/// All five grid fields default to 0, and nothing here derives one from another, so each
		/// must be set on its own.
		/// </summary>
		[SerializableField(FieldNameForGrid)]
		private int _grid;
		[SerializableField(FieldNameForGridDiv10)]
		private int _gridDiv10;
		[SerializableField(FieldNameForGridDiv100)]
		private int _gridDiv100;
		[SerializableField(FieldNameForGridDiv1000)]
		private int _gridDiv1000;
		[SerializableField(FieldNameForGridDiv10000)]
		private int _gridDiv10000;

		/// <summary>
		/// Starts as an empty list and has no property setter, so callers change the contents
		/// through the list that PlacemarkedObjects returns.
		/// </summary>
		[SerializableField(FieldNameForPlacemarkedObjects)]
		private IList<T> _placemarkedObjects = new List<T>();
		/// <summary>
		/// Defaults to 0.
		/// </summary>
		[SerializableField(FieldNameForPlacemarkIndex)]
		private int _placemarkIndex;

		public Guid? PlacemarkId {
			get { return _placemarkId; }
			set { _placemarkId = value; }
		}
		
		public String Country {
			get { return _country; }
			set { _country = value; }
		}

		
		public String CountryCode {
			get { return _countryCode; }
			set { _countryCode = value; }
		}

		
		public String Region {
			get { return _region; }
			set { _region = value; }
		}

		
		public String SubRegion {
			get { return _subRegion; }
			set { _subRegion = value; }
		}

		
		public String Town {
			get { return _town; }
			set { _town = value; }
		}

		
		public String PostalCode {
			get { return _postalCode; }
			set { _postalCode = value; }
		}

		
		public String StreetAddress {
			get { return _streetAddress; }
			set { _streetAddress = value; }
		}

		public String Premise {
			get { return _premise; }
			set { _premise = value; }
		}
		
		public Point PlacemarkPoint {
			get {return _point;}
			set { _point = value; }
		}

		public PlacemarkAccuracyLevel Accuracy {
			get { return _accuracy; }
			set { _accuracy = value; }
		}

		public String LocationInformationSource {
			get { return _locationInformationSource; }
			set { _locationInformationSource = value; }
		}

		public int Grid {
			get { return _grid; }
			set { _grid = value; }
		}

		public int GridDiv10 {
			get { return _gridDiv10; }
			set { _gridDiv10 = value; }
		}

		public int GridDiv100 {
			get { return _gridDiv100; }
			set { _gridDiv100 = value; }
		}

		public int GridDiv1000 {
			get { return _gridDiv1000; }
			set { _gridDiv1000 = value; }
		}

		public int GridDiv10000 {
			get { return _gridDiv10000; }
			set { _gridDiv10000 = value; }
		}

		/// <summary>
		/// Returns this same list instance, not a copy, so changes made through it alter the
		/// placemark.
		/// </summary>
		public IList<T> PlacemarkedObjects {
			get { return _placemarkedObjects; }
		}

		public int PlacemarkIndex {
			get { return _placemarkIndex; }
			set { _placemarkIndex = value; }
		}

		public override Guid? Id {
			get { return _placemarkId; }
			set { _placemarkId = value; }
		}

	}
}
