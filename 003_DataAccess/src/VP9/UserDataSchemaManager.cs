namespace DataAccess.VP9
{
    using System;
    using System.Data;
    using System.Linq;
    using Utility.Helpers;
    using Utility.Logging;

    /// <summary>
    /// Provides SQLite database creation and management for the user data database to
    /// maintain schema consistency across software versions.
    /// </summary>
    /// <seealso cref="DataAccess.SQLiteSchemaManagerBase" />
    public class UserDataSchemaManager : SQLiteSchemaManagerBase<SQLiteReadWritePoolingConnectionPolicy>
    {
        public UserDataSchemaManager(string userDataDatabasePath)
        {
            createSchemaQuery = "CREATE TABLE [SchemaUpdates] \r\n"
                                + "                ([Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,\r\n"
                                + "                [SoftwareVersion] NVARCHAR NOT NULL,\r\n"
                                + "                [SchemaVersion] INTEGER NOT NULL,\r\n"
                                + "                [Updated] DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);";

            DataSource = userDataDatabasePath;
            // Dates use ISO8601 text and GUIDs are stored as text rather than binary.
            ConnectionPolicy.DateTimeFormat = System.Data.SQLite.SQLiteDateFormats.ISO8601;
            ConnectionPolicy.BinaryGUID = false;
            ConnectionPolicy.SyncMode = System.Data.SQLite.SynchronizationModes.Off;
            ConnectionPolicy.JournalMode = System.Data.SQLite.SQLiteJournalModeEnum.Default;
        }

        /// <summary>
        /// Reads the current schema from the database and builds the list of tables and views.
        /// Ensures the schema exists and is up to date with the current version of the software.
        /// </summary>
        public void Startup()
        {
            // Table names are read before EnsureSchemaUpdated, so lazyLoadTables is fixed here and
            // never includes SchemaUpdates.
            allTables = GetTableNames();
            lazyLoadTables = allTables.Exclude("SchemaUpdates").ToArray();
            EnsureSchemaUpdated();
        }

        private void EnsureSchemaUpdated()
        {
            try
            {
                EnsureSchemaInitialized();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to update user data schema");
                // The exception is logged and rethrown, so Startup fails rather than continuing
                // with an unversioned schema.
                throw;
            }
        }

        /// <summary>
        /// Sets the schema version for the current software version.
        /// </summary>
        /// <param name="version">The version.</param>
        private void SetSchemaVersion(int version)
        {
            var table = this["SchemaUpdates"];
            var row = table.NewRow();
            row["SchemaVersion"] = version;
            // Each version row also stores the running application version, so one schema version
            // can appear for several software versions.
            row["SoftwareVersion"] = Reflection.GetApplicationVersion();

            table.Rows.Add(row);
            // UpdateTable writes the added row to the database; Updated is filled by the column
            // default CURRENT_TIMESTAMP.
            UpdateTable(table);
        }

        /// <summary>
        /// Gets the last schema version row.
        /// </summary>
        /// <returns></returns>
        private DataRow GetLastSchemaVersionRow()
        {
            // Rows are ordered by the Updated timestamp rather than Id, so the latest recorded
            // version wins; an empty table yields null.
            return this["SchemaUpdates"].Select()
                .OrderBy(r => r["Updated"])
                .LastOrDefault(); // Will be null if SchemaUpdates.Count == 0
        }

        /// <summary>
        /// Ensures the schema initialized.
        /// </summary>
        private void EnsureSchemaInitialized()
        {
            // Creating the table changes the schema, so allTables is re-read afterwards;
            // lazyLoadTables keeps the list taken before the table existed.
            if (!allTables.Contains("SchemaUpdates")) // No schema updates?  Create one.
            {
                ExecuteNonQuery(createSchemaQuery);
                allTables = GetTableNames();
            }

            // A missing SchemaUpdates table and an empty one both end here, and both record
            // version 0.
            if (GetLastSchemaVersionRow() == null) // Not versioned yet
            {
                // Record the initial schema version for the current software version
                SetSchemaVersion(0);
            }
        }

        public DataTable GetDataTable(string name)
        {
            return GetTable(name);
        }
    }
}
