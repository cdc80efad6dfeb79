using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dorsavia.ObjectModel;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains the structure that has methods for getting data that is called references.
    /// </summary>
    /// <remarks>
    /// Reference data could mean such as available countries, product info or marketing references. 
    /// Subject to change.
    ///  </remarks>
    public interface IReferenceData
    {
        /// <summary>
        /// Gets a list of available countries.
        /// </summary>
        IEnumerable<CountryInfo> Countries { get; }

        /// <summary>
        /// Gets the list of names of possible modeling software.
        /// </summary>
        IEnumerable<string> ModelingSoftware { get; }

        /// <summary>
        /// Gets the list of names of possible businesses.
        /// </summary>
        IEnumerable<string> BusinessTypes { get; }

        /// <summary>
        /// Gets all the companies available to the current user from the ArrowHead service.
        /// </summary>
        ObservableCollection<Company> AllCompanies { get; }

        /// <summary>
        /// Gets the companies available to the current user from ArrowHead service asynchronously.
        /// </summary>
        void GetCompaniesAsync();
    }
}
