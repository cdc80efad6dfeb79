namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// A data source that query definitions are built for (a database on the server side).
    /// </summary>
    public interface IDataSource
    {
    }
}
