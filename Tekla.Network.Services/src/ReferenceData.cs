/*
 * Serves fixed reference lists of countries, modeling software names and business types, plus one
 * bindable collection of companies fetched from the server. The country list is parsed once, in
 * the static constructor, from "XX=Name" strings into CountryInfo objects sorted by name; the
 * other two lists are returned as declared. GetCompanies picks one of three server queries, runs
 * it through the inherited Call method, then filters and sorts the result and appends it to
 * allCompanies. GetCompaniesAsync hands GetCompanies, with its default arguments, to Async.Run.
 * The class is exported through MEF as IReferenceData.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.ArrowheadOnline.Client;
using Dorsavia.ServerInterface.Command;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Service provider implementation for providing reference data.
    /// </summary>
    /// <remarks>
    /// This class is a shared component.
    /// </remarks>
    [Export(typeof(IReferenceData))]
    internal sealed class ReferenceData : NetworkService, IReferenceData
    {
        #region Fields

        /// <summary>
        /// Set once by the static constructor and shared by every instance. It holds a materialized
        /// List, so each enumeration sees the same sorted CountryInfo objects instead of re-running
        /// the parse.
        /// </summary>
        private static readonly IEnumerable<CountryInfo> ReferenceCountries;
        /// <summary>
        /// Each entry is a two-letter code, an equals sign and a display name. The static
        /// constructor depends on that fixed layout: code at positions 0-1, name from position 3.
        /// An entry whose code had another length would be split at the wrong place. Declared order
        /// does not matter, because the parsed list is re-sorted by name.
        /// </summary>
        private static readonly IEnumerable<string> ReferenceCountryNames = new[]
        {
            "AF=Afghanistan",
            "AX=Åland Islands",
            "AL=Albania",
            "DZ=Algeria",
            "AS=American Samoa",
            "AD=Andorra",
            "AO=Angola",
            "AI=Anguilla",
            "AQ=Antarctica",
            "AG=Antigua and Barbuda",
            "AR=Argentina",
            "AM=Armenia",
            "AW=Aruba",
            "AU=Australia",
            "AT=Austria",
            "AZ=Azerbaijan",
            "BS=Bahamas",
            "BH=Bahrain",
            "BD=Bangladesh",
            "BB=Barbados",
            "BY=Belarus",
            "BE=Belgium",
            "BZ=Belize",
            "BJ=Benin",
            "BM=Bermuda",
            "BT=Bhutan",
            "BO=Bolivia",
            "BA=Bosnia and Herzegovina",
            "BW=Botswana",
            "BV=Flag of Norway Bouvet Island",
            "BR=Brazil",
            "IO=British Indian Ocean Territory",
            "BN=Brunei Darussalam",
            "BG=Bulgaria",
            "BF=Burkina Faso",
            "BI=Burundi",
            "KH=Cambodia",
            "CM=Cameroon",
            "CA=Canada",
            "CV=Cape Verde",
            "KY=Cayman Islands",
            "CF=Central African Republic",
            "TD=Chad",
            "CL=Chile",
            "CN=China",
            "CX=Christmas Island",
            "CC=Cocos (Keeling) Islands",
            "CO=Colombia",
            "KM=Comoros",
            "CG=Congo",
            "CD=Congo, Democratic Republic of the",
            "CK=Cook Islands",
            "CR=Costa Rica",
            "CI=Cote d'Ivoire  Cфte d'Ivoire",
            "HR=Croatia",
            "CU=Cuba",
            "CY=Cyprus",
            "CZ=Czech Republic",
            "DK=Denmark",
            "DJ=Djibouti",
            "DM=Dominica",
            "DO=Dominican Republic",
            "EC=Ecuador",
            "EG=Egypt",
            "SV=El Salvador",
            "GQ=Equatorial Guinea",
            "ER=Eritrea",
            "EE=Estonia",
            "ET=Ethiopia",
            "FK=Falkland Islands (Malvinas)",
            "FO=Faroe Islands",
            "FJ=Fiji",
            "FI=Finland",
            "FR=France",
            "GF=French Guiana",
            "PF=French Polynesia",
            "TF=French Southern Territories",
            "GA=Gabon",
            "GM=Gambia",
            "GE=Georgia",
            "DE=Germany",
            "GH=Ghana",
            "GI=Gibraltar",
            "GR=Greece",
            "GL=Greenland",
            "GD=Grenada",
            "GP=Guadeloupe",
            "GU=Guam",
            "GT=Guatemala",
            "GG=Guernsey",
            "GN=Guinea",
            "GW=Guinea-Bissau",
            "GY=Guyana",
            "HT=Haiti",
            "HM=Flag of Australia Heard Island and McDonald Islands",
            "VA=Holy See (Vatican City State)",
            "HN=Honduras",
            "HK=Hong Kong",
            "HU=Hungary",
            "IS=Iceland",
            "IN=India",
            "ID=Indonesia",
            "IR=Iran, Islamic Republic of",
            "IQ=Iraq",
            "IE=Ireland",
            "IM=Isle of Man",
            "IL=Israel",
            "IT=Italy",
            "JM=Jamaica",
            "JP=Japan",
            "JE=Jersey",
            "JO=Jordan",
            "KZ=Kazakhstan",
            "KE=Kenya",
            "KI=Kiribati",
            "KP=Korea, Democratic People's Republic of",
            "KR=Korea, Republic of",
            "KW=Kuwait",
            "KG=Kyrgyzstan",
            "LA=Lao People's Democratic Republic",
            "LV=Latvia",
            "LB=Lebanon",
            "LS=Lesotho",
            "LR=Liberia",
            "LY=Libyan Arab Jamahiriya",
            "LI=Liechtenstein",
            "LT=Lithuania",
            "LU=Luxembourg",
            "MO=Macao",
            "MK=Macedonia, the former Yugoslav Republic of",
            "MG=Madagascar",
            "MW=Malawi",
            "MY=Malaysia",
            "MV=Maldives",
            "ML=Mali",
            "MT=Malta",
            "MH=Marshall Islands",
            "MQ=Martinique",
            "MR=Mauritania",
            "MU=Mauritius",
            "YT=Mayotte",
            "MX=Mexico",
            "FM=Micronesia, Federated States of",
            "MD=Moldova",
            "MC=Monaco",
            "MN=Mongolia",
            "ME=Montenegro",
            "MS=Montserrat",
            "MA=Morocco",
            "MZ=Mozambique",
            "MM=Myanmar",
            "NA=Namibia",
            "NR=Nauru",
            "NP=Nepal",
            "NL=Netherlands",
            "AN=Netherlands Antilles",
            "NC=New Caledonia",
            "NZ=New Zealand",
            "NI=Nicaragua",
            "NE=Niger",
            "NG=Nigeria",
            "NU=Niue",
            "NF=Norfolk Island",
            "MP=Northern Mariana Islands",
            "NO=Norway",
            "OM=Oman",
            "PK=Pakistan",
            "PW=Palau",
            "PS=Palestinian Territory, Occupied",
            "PA=Panama",
            "PG=Papua New Guinea",
            "PY=Paraguay",
            "PE=Peru",
            "PH=Philippines",
            "PN=Pitcairn",
            "PL=Poland",
            "PT=Portugal",
            "PR=Puerto Rico",
            "QA=Qatar",
            "RE=Reunion  Rйunion",
            "RO=Romania",
            "RU=Russian Federation",
            "RW=Rwanda",
            "BL=Saint Barthelemy  Saint Barthйlemy",
            "SH=Saint Helena",
            "KN=Saint Kitts and Nevis",
            "LC=Saint Lucia",
            "MF=Saint Martin (French part)",
            "PM=Saint Pierre and Miquelon",
            "VC=Saint Vincent and the Grenadines",
            "WS=Samoa",
            "SM=San Marino",
            "ST=Sao Tome and Principe",
            "SA=Saudi Arabia",
            "SN=Senegal",
            "RS=Serbia",
            "SC=Seychelles",
            "SL=Sierra Leone",
            "SG=Singapore",
            "SK=Slovakia",
            "SI=Slovenia",
            "SB=Solomon Islands",
            "SO=Somalia",
            "ZA=South Africa",
            "GS=South Georgia and the South Sandwich Islands",
            "ES=Spain",
            "LK=Sri Lanka",
            "SD=Sudan",
            "SR=Suriname",
            "SJ=Flag of Norway Svalbard and Jan Mayen",
            "SZ=Swaziland",
            "SE=Sweden",
            "CH=Switzerland",
            "SY=Syrian Arab Republic",
            "TW=Taiwan",
            "TJ=Tajikistan",
            "TZ=Tanzania, United Republic of",
            "TH=Thailand",
            "TL=Timor Leste",
            "TG=Togo",
            "TK=Tokelau",
            "TO=Tonga",
            "TT=Trinidad and Tobago",
            "TN=Tunisia",
            "TR=Turkey",
            "TM=Turkmenistan",
            "TC=Turks and Caicos Islands",
            "TV=Tuvalu",
            "UG=Uganda",
            "UA=Ukraine",
            "AE=United Arab Emirates",
            "GB=United Kingdom",
            "US=United States",
            "UM=Flag of the United States United States Minor Outlying Islands",
            "UY=Uruguay",
            "UZ=Uzbekistan",
            "VU=Vanuatu",
            "VE=Venezuela",
            "VN=Viet Nam",
            "VG=Virgin Islands, British",
            "VI=Virgin Islands, U.S.",
            "WF=Wallis and Futuna",
            "EH=Western Sahara",
            "YE=Yemen",
            "ZM=Zambia",
            "ZW=Zimbabwe"
        };
        /// <summary>
        /// Returned to callers exactly as declared, in this order, including the leading "-" entry;
        /// nothing here sorts, filters or copies it.
        /// </summary>
        private static readonly IEnumerable<string> ReferenceModelingSoftware = new[]
        {
            "-",
            "3D+",
            "Advance Steel",
            "Allplan",
            "AutoCAD Architecture",
            "AutoCAD MEP",
            "Autodesk 3ds Max",
            "Autodesk Inventor",
            "Autodesk Maya",
            "AutoPLANT",
            "AxisVM",
            "Bentley Architecture",
            "Bentley Building Electrical Systems",
            "Bentley Building Mechanical Systems",
            "Bentley Structural",
            "CAD-Duct and CAD-MEP",
            "Cadmatic",
            "CADWorx Plant",
            "CATIA",
            "Constructor",
            "DDS-CAD",
            "Diamonds",
            "Digital Project",
            "DuctDesigner 3D",
            "ELiPLAN",
            "ELiPOS",
            "EliteCAD",
            "ETABS",
            "FabTrol MRP",
            "FactoryCAD",
            "Fastrak",
            "FEM Design",
            "Graphisoft ArchiCAD",
            "GT Strudl",
            "IronCAD",
            "MagiCAD",
            "Maxon Cinema 4D",
            "Microstation",
            "MidasGen",
            "NavisWorks",
            "NISA",
            "NX (Unigraph)",
            "PDMS",
            "PipeDesigner 3D",
            "Plant-4D",
            "PowerFrame",
            "Primavera",
            "Pro/Engineer",
            "ProSteel 3D (Kiwi Software GmbH)",
            "RAM (CAD Studio)",
            "Revit Architecture",
            "Revit Structure",
            "Revit MEP",
            "RFEM",
            "Rhinoceros",
            "Risa-3D (Suite)",
            "Robot Structural Analysis",
            "RSTAB",
            "SAFE",
            "SAP2000",
            "SCIA",
            "SDS/2",
            "S-Frame",
            "SketchUp Pro",
            "SmartPlant",
            "SOFiSTiK/ SOFiCAD",
            "Solibri Model Checker",
            "SolidEdge",
            "SolidWorks",
            "STAAD",
            "Steel Smart System",
            "StruCAD",
            "StructureWorks",
            "STRUDS",
            "Tekla Structures",
            "Trimble LM80",
            "Trimble LM80 Desktop",
            "TurboCAD",
            "UniCAM",
            "VectorWorks",
            "Volo View"
        };
        /// <summary>
        /// Also returned as declared and unsorted, so for example "Other" comes before "Owner" and
        /// "Concrete" comes first.
        /// </summary>
        private static readonly IEnumerable<string> ReferenceBusinessTypes = new[]
        {
            "Concrete",
            "Detailing",
            "Fabrication",
            "Engineering",
            "Precast",
            "Contractor",
            "Architect",
            "Education",
            "Other",
            "Owner"
        };
        /// <summary>
        /// One instance per ReferenceData object, never replaced. GetCompanies only appends to it,
        /// and nothing in this class clears it, so each call adds its results after any already
        /// present. Because it is an ObservableCollection, every Add raises CollectionChanged for
        /// anything bound to it.
        /// </summary>
        private readonly ObservableCollection<Dorsavia.ObjectModel.Company> allCompanies = new ObservableCollection<Dorsavia.ObjectModel.Company>();

        /// <summary>
        /// A static constructor runs after all static field initializers. ReferenceCountryNames is
        /// therefore already set here, even though ReferenceCountries is declared above it.
        /// </summary>
        static ReferenceData()
        {
            // Example: "FI=Finland" gives TwoLetterName "FI" (Substring(0, 2)) and Name "Finland"
            // (Substring(3), which skips the equals sign). Names are ordered with the invariant
            // culture, so the position of a name like "Åland Islands" does not change with the
            // machine's current culture.
            ReferenceCountries = ReferenceCountryNames
                .Select(country => new CountryInfo()
                {
                    Name = country.Substring(3),
                    TwoLetterName = country.Substring(0, 2)
                })
                .OrderBy(c => c.Name, System.StringComparer.InvariantCulture)
                .ToList();
        }

        #endregion

        #region IReferenceData Members

        /// <summary>
        /// Gets the country collection.
        /// </summary>
        public IEnumerable<CountryInfo> Countries
        {
            // The same shared list object for every caller and every instance.
            get { return ReferenceCountries; }
        }

        /// <summary>
        /// Gets the modeling software collection.
        /// </summary>
        public IEnumerable<string> ModelingSoftware
        {
            // Hands out the shared array itself rather than a copy.
            get { return ReferenceModelingSoftware; }
        }

        /// <summary>
        /// Gets the business type collection.
        /// </summary>
        public IEnumerable<string> BusinessTypes
        {
            // Hands out the shared array itself rather than a copy.
            get { return ReferenceBusinessTypes; }
        }

        /// <summary>
        /// Gets the collection of companies for local use.
        /// </summary>
        public ObservableCollection<Dorsavia.ObjectModel.Company> AllCompanies
        {
            // The same collection for the lifetime of this object, so a binding made once keeps
            // receiving the items added by later GetCompanies calls.
            get { return allCompanies; }
        }

        /// <summary>
        /// Synchronously gets the companies. <paramref name="startsWith"/> may be used to get only companies whose
        /// name begins with the given <paramref name="startsWith"/> text, <see cref="string.Empty"/> or <c>null</c> will
        /// result in getting all companies.
        /// </summary>
        /// <param name="onlyNames"><c>true</c> to get only the names of companies, <c>false</c> to get the complete information.</param>
        /// <param name="startsWith">Text which the company names must begin with, <see cref="string.Empty"/> or <c>null</c> for all companies.</param>
        public void GetCompanies(bool onlyNames = true, string startsWith = null)
        {
            // When onlyNames is true, all names are fetched and startsWith is applied locally; a filtered
            // query happens only for full information with a non-empty prefix.
            var response = onlyNames ? Call(Company.QueryAllCompanyNames) :
                           !string.IsNullOrEmpty(startsWith) ? Call(() => Company.QueryCompanies(startsWith)) : Call(Company.QueryAllCompanies);
            // This local list shadows the field of the same name, which is why the loop below
            // writes through this.allCompanies. Results are gathered here first so that filtering
            // and sorting finish before anything reaches the observable collection.
            var allCompanies = new List<Dorsavia.ObjectModel.Company>();
            // If the operation result is not a company query result, or its Result is null, this
            // list stays empty and the call adds nothing.
            var qr = response.OperationResult as QueryResult<Dorsavia.ObjectModel.Company>;
            if (qr != null && qr.Result != null)
                allCompanies.AddRange(qr.Result);
            // Null companies and companies with a null or empty name are dropped. The startsWith
            // prefix is applied only in the names-only case, because for full information a
            // non-empty prefix was already sent to the server. Example: with onlyNames true and
            // startsWith "Ab", "Abc Ltd" is kept and "Xab" is not. StartsWith here is
            // case-sensitive and uses the current culture; OrderBy uses the default string
            // comparer.
            foreach (var company in allCompanies.Where(c => c != null && !string.IsNullOrEmpty(c.CompanyName) && (!onlyNames || string.IsNullOrEmpty(startsWith) || c.CompanyName.StartsWith(startsWith))).OrderBy(c => c.CompanyName))
                this.allCompanies.Add(company);
        }

        /// <summary>
        /// Asynchronously gets the company collection.
        /// </summary>
        public void GetCompaniesAsync()
        {
            // Only the default arguments are passed, so this path always asks for names only, with
            // no prefix, and its results go into the same allCompanies collection.
            Async.Run(() => GetCompanies());
        }

        #endregion
    }
}
