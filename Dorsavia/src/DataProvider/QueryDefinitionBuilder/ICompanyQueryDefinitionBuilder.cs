using Dorsavia.ObjectModel;
using Dorsavia.Patterns.DataProvider;

namespace Dorsavia.DataProvider.QueryDefinitionBuilder
{
    /// <summary>
    /// Builds query definitions for companies.
    /// </summary>
    public interface ICompanyQueryDefinitionBuilder : IRecursiveQueryDefinitionBuilder<Company>
    {
    }
}
