/*
 * Builds an SQLite connection that uses only DataSource from the base settings and fixes the rest:
 * read-only, no pooling, foreign keys enforced, a DefaultTimeout of 60 and dates stored as ticks.
 */
namespace DataAccess
{
    using System.Data.SQLite;

    public class SQLiteReadOnlyNoPoolingConnectionPolicy : ConnectionPolicyBase<SQLiteConnection>
    {
        public override SQLiteConnection NewConnection()
        {
            return new SQLiteConnection(new SQLiteConnectionStringBuilder
            {
                DataSource = DataSource,
                ForeignKeys = true,
                Pooling = false,
                DefaultTimeout = 60,
                DateTimeFormat = SQLiteDateFormats.Ticks,
                ReadOnly = true
            }.ConnectionString);
        }
    }

}
