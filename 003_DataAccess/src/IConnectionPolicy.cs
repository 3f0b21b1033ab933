namespace DataAccess
{
    using System.Data;

    /// <summary>
    /// Makes the connections a schema manager opens, to the database its DataSource names.
    /// </summary>
    public interface IConnectionPolicy<T> where T : IDbConnection
    {
        T NewConnection();

        string DataSource { get; set; }

        string Server { get; set; }
    }

}
