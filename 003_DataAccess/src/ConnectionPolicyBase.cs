/*
 * Holds the connection settings that concrete policies share and leaves building the typed
 * connection to NewConnection in subclasses. Server starts as "localhost" and every other setting
 * at its type's default.
 */
namespace DataAccess
{
    using System.Data;

    public abstract class ConnectionPolicyBase<T> : IConnectionPolicy<T> where T : IDbConnection
    {
        public abstract T NewConnection();

        public ConnectionPolicyBase()
        {
            Server = "localhost";
        }

        public string DataSource { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string Server { get; set; }

        public bool ReadOnly { get; set; }

        public bool Encrypt { get; set; }

        public bool UsePooling { get; set; }
    }

}
