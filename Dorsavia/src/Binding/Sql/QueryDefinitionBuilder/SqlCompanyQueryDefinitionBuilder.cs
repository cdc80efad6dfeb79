using Dorsavia.DataProvider.QueryDefinitionBuilder;
using Dorsavia.ObjectModel;
using Dorsavia.Patterns.DataProvider;
using Dorsavia.Types;

namespace Dorsavia.Binding.Sql.QueryDefinitionBuilder
{
  /// <summary>
  /// An <see cref="IQueryDefinitionBuilder{Company}"/> that builds a JDBC query definition for queries based and Company instances.
  /// </summary>
  [SerializableClass]
  public class SqlCompanyQueryDefinitionBuilder: AbstractRecursiveJdbcQueryDefinitionBuilder<Company>, ICompanyQueryDefinitionBuilder
  {
    /// <summary>
    /// Adds no members of its own; all query building comes from the recursive JDBC base class, and
    /// the parameterless constructor lets serialization create instances.
    /// </summary>
    public SqlCompanyQueryDefinitionBuilder()
    { }
  }

}
