namespace Tekla.Network.Services
{
    /// <summary>
    /// RegistrationInfo
    /// </summary>
    public class RegistrationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationInfo"/> class.
        /// </summary>        
        public RegistrationInfo()
        {
            // Every string starts empty and Country starts as an empty CountryInfo rather than
            // null, so an unfilled form can be read without null checks.
            Email = string.Empty;
            Password = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Country = new CountryInfo();
            MarketSegment = string.Empty;
            CompanyName = string.Empty;
            UsersModelingSoftware = string.Empty;
        }

        /// <summary>
        /// User's email (user name)
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// User's password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// User's first name
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// User's last name
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// User's country
        /// </summary>
        public CountryInfo Country { get; set; }

        /// <summary>
        /// User's market segment
        /// </summary>
        public string MarketSegment { get; set; }

        /// <summary>
        /// Company name
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Modelling software used
        /// </summary>
        public string UsersModelingSoftware { get; set; }
    }
}
