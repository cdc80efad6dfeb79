using Dorsavia.Patterns;
using Dorsavia.Patterns.DataProvider;
using Dorsavia.Types;

namespace Dorsavia.Utilities
{
    /// <summary>
    /// Class AbstractJdbcDatabase
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public abstract class AbstractJdbcDatabase : IDataSource
    {
        #region Protected methods.

        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        protected AbstractJdbcDatabase()
            : base()
        {
        }
        #endregion

    }

}
