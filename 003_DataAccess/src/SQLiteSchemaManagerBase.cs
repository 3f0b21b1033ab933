/*
 * Specializes the schema manager for SQLite files. It lists tables from sqlite_master and opens
 * connections through the policy type only after checking that DataSource names an existing file.
 * It also writes DataTable changes back through a command builder inside a transaction on the
 * calling thread's shared connection. CreateDatabase runs createSchemaQuery with the file check
 * suspended, so the first connection can create the file.
 */
namespace DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Diagnostics;
    using System.IO;
    using Utility.Helpers;
    using Utility.Logging;

    public class SQLiteSchemaManagerBase<TConnectionPolicy> : SqlSchemaManager<TConnectionPolicy, SQLiteConnection, SQLiteCommand, SQLiteDataReader, SQLiteDataAdapter>, IDisposable where TConnectionPolicy : ConnectionPolicyBase<SQLiteConnection>, new()
    {
        #region Fields

        /// <summary>
        /// SQL that CreateDatabase runs to build the schema; it must be set before that call or
        /// CreateDatabase throws.
        /// </summary>
        protected string createSchemaQuery;
        /// <summary>
        /// While true, ValidateFilePath skips its file-exists check; CreateDatabase sets it around
        /// the schema query.
        /// </summary>
        protected bool creatingDatabase;

        #endregion

        #region Constructors
    
        public SQLiteSchemaManagerBase()
            : base()
        {
            // Table names come back sorted by name, one per row in the first column, which is
            // where GetTableNames reads them.
            tableSchemaQuery = "SELECT name FROM sqlite_master WHERE type = 'table' order by name asc;";
        }

        public SQLiteSchemaManagerBase(List<string> tables)
            : this()
        {
            // The listed tables are loaded into the cache at once, after CheckTablesExist confirms
            // each one is in the database.
            cache = DoFetchTables(tables);
        }

        #endregion

        #region Methods

        protected virtual void ValidateFilePath()
        {
            if (DataSource == null)
            {
                throw new ArgumentNullException("FilePath");
            }

            // During creation the file is expected to be absent, so only the null check applies.
            if (creatingDatabase)
            {
                return;
            }

            if (!File.Exists(DataSource))
            {
                throw new FileNotFoundException("The FilePath provided does not seem to exist.", DataSource);
            }
        }

        protected virtual string NonNullField(string tableName)
        {
            return "Updated";
        }

        private void UpdateTable(DataTable table, SQLiteConnection connection)
        {
            var tableName = table.TableName;
            // WHERE 1=2 matches no rows, so this query yields only the table's columns, which the
            // command builder uses to generate insert, update and delete statements.
            var selectUniqueRow = string.Format("SELECT * FROM [{0}] WHERE 1=2", tableName, NonNullField(tableName));

            using (var command = NewCommand(selectUniqueRow, connection))
            {
                var newData = new DataTable(table.TableName);
                using (var selectAdapter = NewSelectAdapter(command))
                {
                    using (var commandBuilder = new SQLiteCommandBuilder(selectAdapter)
                    {})
                    {
                        selectAdapter.Fill(newData);

                        newData = table;

                        // Update sends the caller's table's pending added, modified and deleted
                        // rows, using the commands the builder derived from the select.
                        selectAdapter.Update(newData);
                    }
                }
            }
        }

        public void Close()
        {
            Dispose(true);
        }

        /// <summary>
        /// The write runs inside a transaction on this thread's shared connection. Any error is
        /// logged, rolled back and rethrown, and the timing is logged only on success.
        /// </summary>
        public void UpdateTable(DataTable dataTable)
        {
            var sw = Stopwatch.StartNew();

            using (var connectionAccess = GetConnectionAccess())
            {
                using (var transaction = connectionAccess.Connection.BeginTransaction())
                {
                    try
                    {
                        UpdateTable(dataTable, connectionAccess.Connection);
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "UpdateTable failed");
                        transaction.Rollback();
                        throw;
                    }

                    sw.Stop();
                    Log.Diagnostics($"Inserted table {dataTable.TableName} in data set in {sw.ElapsedMilliseconds} milliseconds.");
                }
            }
        }

        protected virtual void CreateDatabase()
        {
            if (createSchemaQuery == null)
            {
                throw new NullReferenceException("Schema cannot be null when creating the database!");
            }
            // Set before ExecuteNonQuery because that call opens a connection through
            // NewConnection, whose ValidateFilePath would otherwise reject the not-yet-existing
            // file.
            creatingDatabase = true;
            var directoryName = Path.GetDirectoryName(DataSource);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            ExecuteNonQuery(createSchemaQuery);

            creatingDatabase = false;
        }

        public override SQLiteConnection NewConnection()
        {
            // Callers get an already opened connection, which GetConnectionAccess stores and
            // shares per thread.
            ValidateFilePath();
            var connection = connectionPolicy.NewConnection();
            connection.Open();
            return connection;
        }

        public override SQLiteCommand NewCommand(SQLiteConnection connection)
        {
            return new SQLiteCommand(connection);
        }

        public override SQLiteCommand NewCommand(string query, SQLiteConnection connection, params IDbDataParameter[] parameters)
        {
            var command = new SQLiteCommand(query, connection);
            if (LinqHelper.IsAny(parameters))
            {
                command.Parameters.AddRange(parameters);
            }
            return command;
        }

        public override SQLiteDataAdapter NewSelectAdapter(SQLiteCommand command)
        {
            var selectAllAdapter = new SQLiteDataAdapter(command);
            return selectAllAdapter;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }

}
