/*
 * Drives a user-registration dialog whose reference lists (countries, modeling software, business
 * types, companies) come from IReferenceData. Business types are held as pairs of localized
 * display text and English server text. The view binds to the display text, and OnSubmit maps it
 * back when it builds the RegistrationInfo. Validate recomputes IsValid from the e-mail, password
 * and agreement fields whenever one of them changes. When RegisterUserAsync completes, a reserved
 * e-mail is flagged on the form and other failures are shown in an error box. On success the
 * dialog closes and the new user is signed in, or the current user is switched to the new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Tekla.Network.Services;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Principal;
using Tekla.Reviewer.ViewModel.Shell;
using Dorsavia.ObjectModel;
using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

namespace Tekla.Reviewer.ViewModel.Online
{
    public class RegistrationDialogVM : DialogViewModel
    {
        private const int PasswordMinimumLength = 6;
        private bool _emailIsReserved;
        private bool _agreementAccepted;

        private readonly IUserProfileManagement _userProfileManagement;
        private readonly IAuthentication _authentication;
        private readonly TeklaPrincipal _principal;
        private readonly IReferenceData _referenceData;
        private readonly List<KeyValuePair<string, string>> _businessTypes;

        public RegistrationDialogVM(IUserProfileManagement userProfileManagement, IAuthentication authentication, TeklaPrincipal principal, IReferenceData referenceData)
        {
            if (userProfileManagement == null) throw new ArgumentNullException("userProfileManagement");
            if (authentication == null) throw new ArgumentNullException("authentication");
            if (principal == null) throw new ArgumentNullException("principal");
            if (referenceData == null) throw new ArgumentNullException("referenceData");

            _referenceData = referenceData;
            // This replaces the empty collection from the field initializer with the reference
            // data's company list, so AllCompanies exposes that collection.
            _allCompanies = referenceData.AllCompanies;

            // Each business type becomes a pair whose key is what the ComboBox shows and whose
            // value is what the server receives. This lets the UI language change without changing
            // what is sent.
            _businessTypes =
               _referenceData.BusinessTypes.Select(business =>
               {
                   // Lookup the UI-language string value
                   string content = Application.Current.FindStringResource("RegistrationDialogVM.BusinessType." + business);
                   // Lookup also the english value which is sent to the server
                   string serializationValue = GetEnglishString("RegistrationDialogVM.BusinessType." + business);
                   // Set as ComboBox key-value
                   return new KeyValuePair<string, string>(content, serializationValue);
               }).ToList();
            // A placeholder entry is placed first with an empty value, so choosing it sends an
            // empty market segment.
            _businessTypes.Insert(0, new KeyValuePair<string, string>(Application.Current.FindStringResource("RegistrationDialogVM.Select"), string.Empty));

            _userProfileManagement = userProfileManagement;
            _userProfileManagement.RegisterUserCompleted += OnRegisterUserCompleted;

            _authentication = authentication;
            _principal = principal;
            // This runs once here so IsValid starts out false, since Email is still empty.
            Validate();
        }

        protected override void OnClose()
        {
            _userProfileManagement.RegisterUserCompleted -= OnRegisterUserCompleted;
            base.OnClose();
        }

        protected override void OnSubmit()
        {            
            // The names are trimmed through their setters, so the view also shows the trimmed
            // text.
            FirstName = FirstName.Trim();
            LastName = LastName.Trim();

            // MarketSegment holds display text, so FirstOrDefault finds its pair and takes the
            // English value. Text that matches no pair yields the default pair, whose Value is
            // null, while the placeholder yields an empty string.
            RegistrationInfo info = new RegistrationInfo
            {
                Email = Email,
                Password = Password,
                FirstName = FirstName,
                LastName = LastName,
                Country = Country,
                MarketSegment = _businessTypes.FirstOrDefault(p => p.Key == MarketSegment).Value,
                CompanyName = CompanyName,
                UsersModelingSoftware = UsersModelingSoftware
            };
            _userProfileManagement.RegisterUserAsync(info);
            IsBusy = true;
        }

        /// <summary>
        /// Only an AggregateException is examined. Handle visits each inner exception and always
        /// marks it handled, so nothing is rethrown. An error of any other type leaves the dialog
        /// open with no message.
        /// </summary>
        private void OnRegisterUserCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsBusy = false;
            if (e.Error != null)
            {
                AggregateException ex = e.Error as AggregateException;
                if (ex != null)
                {
                    ex.Handle(x =>
                    {
                        // The flag is cleared for each inner exception and set again only for a
                        // profileAlreadyExistsInBusinessLogics status. That case is shown on the
                        // e-mail field instead of in a message box.
                        EmailIsReserved = false;
                        NetworkServiceException serviceException = x as NetworkServiceException;
                        if (serviceException != null && serviceException.StatusCode != null && serviceException.StatusCode.Contains("profileAlreadyExistsInBusinessLogics"))
                        {
                            EmailIsReserved = true;
                        }
                        else
                        {
                            string message = string.Format(Application.Current.FindStringResource("RegistrationDialogVM.RegistrationFailed"), x.Message);
                            MessageBox.ShowError(message, "Tekla BIMsight - " + Application.Current.FindStringResource("Common.Register"));
                        }
                        return true;
                    });
                }
            }
            else
            {
                // On success the dialog closes and then signs in with the credentials just
                // registered. It starts a fresh session when no one is authenticated; otherwise it
                // switches away from the current user. Email and Password are still read after
                // Close.
                Close();
                if (_principal.Identity.IsAuthenticated == false)
                {
                    _authentication.BeginSessionAsync(Email, Password, true);
                }
                else
                {
                    _authentication.SwitchUserAsync(Email, Password, true);
                }
            }
        }

        /// <summary>
        /// OK needs an e-mail, a valid password typed twice and the accepted terms.
        /// </summary>
        private void Validate()
        {
            // For example, a 6-character password typed twice with the terms accepted still gives
            // false while Email is empty.
            IsValid = Email.Length > 0 && IsPasswordValid && IsAgreementAccepted;
        }

        /// <summary>
        /// Returns English string for desired key
        /// </summary>
        /// <param name="key">Resource key</param>
        /// <returns>English string for desired key</returns>
        private string GetEnglishString(string key)
        {
            // A new dictionary is loaded from the en-US locale on every call, so the constructor
            // loads it once per business type. A key missing there returns null, which then
            // becomes the pair's value.
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("pack://application:,,,/Reviewer.Resources;component/Locales/en-US.xaml", UriKind.Absolute);
            return dict.Contains(key) ? dict[key] as string : null;
        }

        public IEnumerable<CountryInfo> AllCountries
        {
            get
            {
                return _referenceData.Countries;
            }
        }

        public IEnumerable<string> ModelingSoftware
        {
            get
            {
                return _referenceData.ModelingSoftware;
            }
        }

        public IEnumerable<string> BusinessTypes
        {
            get
            {
                // Only the display texts are exposed, so a bound MarketSegment is display text,
                // not the English value.
                return _businessTypes.Select(business => business.Key);
            }
        }

        private readonly ObservableCollection<Company> _allCompanies = new ObservableCollection<Company>();
        public IEnumerable<Company> AllCompanies
        {
            get
            {
                return _allCompanies;
            }
        }

        public bool EmailIsReserved
        {
            get
            {
                return _emailIsReserved;
            }
            // Only the registration completion handler sets this.
            private set
            {
                if (value != _emailIsReserved)
                {
                    _emailIsReserved = value;
                    RaisePropertyChanged("EmailIsReserved");
                }
            }
        }

        private string _email = string.Empty;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (!string.Equals(value, _email))
                {                    
                    _email = value;
                    RaisePropertyChanged("Email");
                    // Email, Password, RepeatPassword and IsAgreementAccepted feed Validate, so
                    // their setters rerun it. The name, country, company, segment and software
                    // fields do not affect IsValid.
                    Validate();
                }
            }
        }

        private string _password = string.Empty;
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (!string.Equals(value, _password))
                {                    
                    _password = value;
                    RaisePropertyChanged("Password");
                    RaisePropertyChanged("IsPasswordValid");
                    Validate();
                }
            }
        }

        private string _repeatPassword = string.Empty;
        public string RepeatPassword
        {
            get
            {
                return _repeatPassword;
            }
            set
            {
                if (!string.Equals(value, _repeatPassword))
                {                    
                    _repeatPassword = value;
                    RaisePropertyChanged("RepeatPassword");
                    RaisePropertyChanged("IsPasswordValid");
                    Validate();
                }
            }
        }

        public bool IsPasswordValid
        {
            get
            {
                // Example: "secret" typed twice gives true. "secre" is one character short, and
                // any difference in RepeatPassword gives false.
                return Password.Length >= PasswordMinimumLength && Password.Equals(RepeatPassword);
            }
        }

        private string _firstName = string.Empty;
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (!string.Equals(value, _firstName))
                {                    
                    _firstName = value;
                    RaisePropertyChanged("FirstName");
                }
            }
        }

        private string _lastName = string.Empty;
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (!string.Equals(value, _lastName))
                {                    
                    _lastName = value;
                    RaisePropertyChanged("LastName");
                }
            }
        }

        /// <summary>
        /// The default is the region of the current culture, built from its LCID, so the country
        /// choice starts on the user's own region.
        /// </summary>
        private CountryInfo _country = new CountryInfo(new RegionInfo(CultureInfo.CurrentCulture.LCID));
        public CountryInfo Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (!Equals(value, _country))
                {                    
                    _country = value;
                    RaisePropertyChanged("Country");
                }
            }
        }

        private string _marketSegment = string.Empty;
        public string MarketSegment
        {
            get
            {
                return _marketSegment;
            }
            set
            {
                if (!string.Equals(value, _marketSegment))
                {                    
                    _marketSegment = value;
                    RaisePropertyChanged("MarketSegment");
                }
            }
        }

        private string _companyName = string.Empty;
        public string CompanyName
        {
            get
            {
                return _companyName;
            }
            set
            {
                if (!string.Equals(value, _companyName))
                {                    
                    _companyName = value;
                    RaisePropertyChanged("CompanyName");
                }
            }
        }

        public bool IsAgreementAccepted
        {
            get
            {
                return _agreementAccepted;
            }
            set
            {
                if (value != _agreementAccepted)
                {
                    _agreementAccepted = value;
                    RaisePropertyChanged("IsAgreementAccepted");
                    Validate();
                }
            }
        }

        private string _usersModelingSoftware = string.Empty;
        public string UsersModelingSoftware
        {
            get
            {
                return _usersModelingSoftware;
            }
            set
            {
                if (!String.Equals(value, _usersModelingSoftware))
                {
                    _usersModelingSoftware = value;
                    RaisePropertyChanged("UsersModelingSoftware");
                }
            }
        }        
    }
}
