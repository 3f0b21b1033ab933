/*
 * Builds a pooled, writable SQLite connection with foreign keys on, a DefaultTimeout of 60 and
 * FailIfMissing off, so a missing file is created. Date format, GUID storage, synchronization mode
 * and journal mode come from settable properties.
 */
namespace DataAccess
{
    using System.Data.SQLite;

    public class SQLiteReadWritePoolingConnectionPolicy : ConnectionPolicyBase<SQLiteConnection>
    {
        public SQLiteDateFormats DateTimeFormat { get; set; }

        public bool BinaryGUID { get; set; }

        public SynchronizationModes SyncMode { get; set; }

        public SQLiteJournalModeEnum JournalMode { get; set; }

        public SQLiteReadWritePoolingConnectionPolicy()
        {
            // Dates default to ticks and GUIDs to binary storage, while SyncMode and JournalMode
            // keep their enum defaults unless set.
            DateTimeFormat = SQLiteDateFormats.Ticks;
            BinaryGUID = true;
        }

        public override SQLiteConnection NewConnection()
        {
            var connectionString = new SQLiteConnectionStringBuilder
            {
                DataSource = DataSource,
                ForeignKeys = true,
                Pooling = true,
                DefaultTimeout = 60,
                DateTimeFormat = DateTimeFormat,
                SyncMode = SyncMode,
                JournalMode = JournalMode,
                ReadOnly = false,
                BinaryGUID = BinaryGUID,
                FailIfMissing = false
            }.ConnectionString;

            return new SQLiteConnection(connectionString, true);
        }
    }

}
