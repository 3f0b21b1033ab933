/*
 * Runs queries, non-queries and cached whole-table reads against any ADO.NET provider whose
 * connections, commands and adapters a subclass creates. Every call goes through
 * GetConnectionAccess, which keeps one connection per managed thread and reference-counts nested
 * users, so the connection closes when the last using block on that thread ends. Cache loads every
 * table except lazyLoadTables on first read, and other tables join it on first request; filtered
 * queries are never cached. CheckTablesExist reads table names through tableSchemaQuery once and
 * rejects unknown names before bulk loads.
 */
namespace DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Utility.Helpers;
    using Utility.Logging;

    public abstract class SqlSchemaManager<TConnectionPolicy, TConnectionType, TCommandType, TReaderType, TAdapterType> : IDisposable where TConnectionPolicy : ConnectionPolicyBase<TConnectionType>, new()
                                                                                                                                    where TConnectionType : class, IDbConnection
                                                                                                                                    where TCommandType : IDbCommand
                                                                                                                                    where TReaderType : IDataReader
                                                                                                                                    where TAdapterType : IDataAdapter
    {
        #region Fields

        /// <summary>
        /// Built through the new() constraint; callers adjust it through ConnectionPolicy,
        /// DataSource or Server before the first connection is made.
        /// </summary>
        protected TConnectionPolicy connectionPolicy = new TConnectionPolicy();
        /// <summary>
        /// Set by subclasses; GetTableNames reads the first column of each row as a table name.
        /// </summary>
        protected string tableSchemaQuery;
        protected char[] namespaceSeparator = new[] { '.' };
        /// <summary>
        /// Null until Cache, ClearTableCache or a subclass fills it; GetTable writes to this field
        /// after reading Cache, so it is non-null by then.
        /// </summary>
        protected DataSet cache;
        /// <summary>
        /// Filled from GetTableNames by CheckTablesExist when it holds none; FetchEagerTables and
        /// FetchAllTables use it as it stands.
        /// </summary>
        protected string[] allTables;

        /// <summary>
        /// Tables named here are left out of FetchEagerTables and load only on first request
        /// through GetTable or the indexer.
        /// </summary>
        protected string[] lazyLoadTables;

        /// <summary>
        /// {0} is a table name placed inside brackets; selectAllWhereQuery appends {1} as a raw
        /// condition, such as one from BuildFieldCondition.
        /// </summary>
        protected string selectAllQuery = "SELECT * FROM [{0}];";

        protected string selectAllWhereQuery = "SELECT * FROM [{0}] WHERE {1};";


        /// <summary>
        /// One ConnectionAccess per managed thread id; disposed entries are removed, under
        /// connectionSync, on the next GetConnectionAccess call.
        /// </summary>
        private readonly Dictionary<int, ConnectionAccess<TConnectionType>> threadConnections;
        private readonly object connectionSync = new object();

        #endregion

        public SqlSchemaManager()
        {
            threadConnections = new Dictionary<int, ConnectionAccess<TConnectionType>>();
        }
    
        /// <summary>
        /// Reference-counts one connection: construction and each Access add one, and each Dispose
        /// removes one. Only at zero are the transaction and connection disposed and IsDisposed
        /// set. For example, an outer using plus a nested ExecuteNonQuery gives a count of 2, so
        /// the inner Dispose leaves 1 and the connection stays open.
        /// </summary>
        public class ConnectionAccess<TCT> : IDisposable where TCT : class, IDbConnection
        {
            int accessCount;
            TCT connection;
            IDbTransaction transaction;

            public ConnectionAccess(TCT connection)
            {
                this.connection = connection;
                accessCount++;
            }

            public void Dispose()
            {
                accessCount--;
                if (accessCount > 0)
                {
                    return;
                }
                IsDisposed = true;

                // A transaction still held here was never committed or rolled back through this
                // wrapper; it is disposed before the connection is closed.
                if (transaction != null)
                {
                    transaction.Dispose();
                    transaction = null;
                }

                if (connection != null)
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                    connection.Dispose();
                    connection = null;
                }
            }

            internal bool IsDisposed { get; private set; }

            public TCT Connection => connection;

            internal ConnectionAccess<TCT> Access()
            {
                accessCount++;
                return this;
            }

            /// <summary>
            /// Only one transaction is kept; a second call while one is active returns the same
            /// access with the same transaction.
            /// </summary>
            internal ConnectionAccess<TCT> BeginTransaction()
            {
                if (transaction == null)
                {
                    transaction = connection.BeginTransaction();
                }

                return this;
            }

            public bool InTransaction => transaction != null;

            /// <summary>
            /// Throws when no transaction is active, so Commit or Rollback without BeginTransaction
            /// fails.
            /// </summary>
            IDbTransaction Transaction
            {
                get
                {
                    if (transaction == null)
                    {
                        throw new Exception("No transaction active");
                    }
                    return transaction;
                }
            }

            public void Commit()
            {
                Transaction.Commit();
                // Clearing the field makes InTransaction false and lets BeginTransaction start a
                // new transaction.
                transaction = null;
            }

            public void Rollback()
            {
                Transaction.Rollback();
                transaction = null;
            }
        }

        #region Connection Getter Methods

        /// <summary>
        /// GetConnectionAccess stores the result without opening it, and commands run on it right
        /// away, so implementations return an open connection.
        /// </summary>
        public abstract TConnectionType NewConnection();

        #endregion

        #region Command Getter Methods

        public abstract TCommandType NewCommand(TConnectionType connection);
        public abstract TCommandType NewCommand(string query, TConnectionType connection, params IDbDataParameter[] parameters);

        #endregion

        #region Adapter Getter Methods
        public abstract TAdapterType NewSelectAdapter(TCommandType command);

        #endregion

        #region Properties

        public TConnectionPolicy ConnectionPolicy => connectionPolicy;

        public DataSet Cache
        {
            get {
                if (cache == null)
                {
                    cache = FetchEagerTables();
                }
                return cache;
            }
        }

        /// <summary>
        /// A table missing from the cache is loaded by GetTable and kept, so later reads return the
        /// same cached DataTable.
        /// </summary>
        public DataTable this[string name] {
            get {
                if (Cache.Tables[name] == null)
                {
                    GetTable(name);
                }
                return Cache.Tables[name];
            }
        }

        /// <summary>
        /// Unlike the single-name indexer, this runs a fresh filtered query on every read and does
        /// not cache the result.
        /// </summary>
        public DataTable this[string name, string where] => GetTable(name, where);

        /// <summary>
        /// Runs tableSchemaQuery on the thread's shared connection and returns the first column of
        /// each row as a string, in the order the query yields them.
        /// </summary>
        public string[] GetTableNames()
        {
            var tableNames = new List<string>();
            using (var connectionAccess = GetConnectionAccess())
            {
                using (var command = NewCommand(connectionAccess.Connection))
                {
                    command.CommandText = tableSchemaQuery;
                    var sw = Stopwatch.StartNew();
                    using (var reader = (TReaderType)command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            tableNames.Add(reader.GetString(0));

                        }
                    }
                    sw.Stop();
                }
            }
            return tableNames.ToArray();
        }

        public virtual string DataSource {
            get => connectionPolicy.DataSource;
            // A null value throws NullReferenceException from Equals; the policy is written only
            // when the value differs.
            set {
                if (!value.Equals(connectionPolicy.DataSource))
                {
                    connectionPolicy.DataSource = value;
                }
            }
        }

        public virtual string Server {
            get => connectionPolicy.Server;
            set {
                if (!value.Equals(connectionPolicy.Server))
                {
                    connectionPolicy.Server = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example: ids {5} gives "Id = 5", and ids {1,2,3} gives "Id in (1,2,3)". Ids for which
        /// LinqHelper.IsNone holds give "Id = -1" with the default valueIfNone. fieldName is
        /// inserted as is.
        /// </summary>
        public string BuildFieldCondition(string fieldName, IEnumerable<long> ids, long valueIfNone = -1)
        {
            if (LinqHelper.IsNone(ids))
            {
                ids = ValueHelper.AsArray(valueIfNone);
            }

            if (ids.Count() == 1)
            {
                return "{0} = {1}".FormatWith(fieldName, ids.First());
            }
            return "{0} in ({1})".FormatWith(fieldName, string.Join(",", ids));
        }

        /// <summary>
        /// Each value is quoted with its single quotes doubled, so {"O'Neil","Ann"} gives "Name in
        /// ('O''Neil','Ann')"; with no names the default gives "Name = ''". fieldName is inserted
        /// as is.
        /// </summary>
        public string BuildFieldCondition(string fieldName, IEnumerable<string> names, string valueIfNone = "")
        {
            if (LinqHelper.IsNone(names))
            {
                names = ValueHelper.AsArray(valueIfNone);
            }

            if (names.Count() == 1)
            {
                return "{0} = '{1}'".FormatWith(fieldName, EscapeLiteral(names.First()));
            }

            var formatted = names.Select(n => "'{0}'".FormatWith(EscapeLiteral(n)));

            return "{0} in ({1})".FormatWith(fieldName, string.Join(",", formatted));
        }

        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Reading Cache first triggers the eager load if needed. A table not yet cached is read in
        /// full with selectAllQuery and added, and later calls return that copy without querying
        /// again.
        /// </summary>
        public DataTable GetTable(string name)
        {
            if (Cache.Tables[name] == null)
            {
                var result = new DataTable(name);
                var sql = string.Empty;
                var sw = Stopwatch.StartNew();
                using (var connectionAccess = GetConnectionAccess())
                {
                    sql = string.Format(selectAllQuery, name);
                    using (var command = NewCommand(sql, connectionAccess.Connection))
                    {
                        var reader = (TReaderType)command.ExecuteReader();
                        result.Load(reader);
                    }
                }
                sw.Stop();

                cache.Tables.Add(result);
            }

            return cache.Tables[name];
        }

        

        /// <summary>
        /// Returns the provider's affected-row count and logs the elapsed time and the SQL text.
        /// </summary>
        public int ExecuteNonQuery(string sql, params IDbDataParameter[] sqlParameters)
        {
            var sw = Stopwatch.StartNew();
            using (var connectionAccess = GetConnectionAccess())
            {
                using (var command = NewCommand(sql, connectionAccess.Connection, sqlParameters))
                {
                    var result = command.ExecuteNonQuery();
                    sw.Stop();
                    Log.Diagnostics($"Executed SQL in {sw.ElapsedMilliseconds} milliseconds.");
                    Log.Diagnostics("SQL: " + sql);
                    return result;
                }
            }
        }

        /// <summary>
        /// All statements run in one transaction that is committed after the last one. The returned
        /// count comes from the last statement only, and an empty list returns 0. If a statement
        /// throws, Commit is skipped and the transaction is disposed.
        /// </summary>
        public int ExecuteNonQuery(List<string> multipleSQLQueries)
        {
            var result = 0;
            using (var connectionAccess = GetConnectionAccess())
            {
                using (var transaction = connectionAccess.Connection.BeginTransaction())
                {
                    foreach (var sql in multipleSQLQueries)
                    {
                        using (var command = NewCommand(sql, connectionAccess.Connection))
                        {
                            result = command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first row's values in column order, or null when the query yields no rows;
        /// any further rows are ignored.
        /// </summary>
        public object[] GetSingleRowValues(string sql)
        {
            using (Log.StartTimer("SQL: {0}", sql))
            {
                using (var connectionAccess = GetConnectionAccess())
                {
                    using (var command = NewCommand(sql, connectionAccess.Connection))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                return null;
                            }
                            var values = new object[reader.FieldCount];
                            reader.GetValues(values);
                            return values;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a new DataSet through the provider adapter and returns its first table; the result
        /// is not added to the cache.
        /// </summary>
        public DataTable GetValuesAsTable(string sql)
        {
            using (Log.StartTimer("SQL: {0}", sql))
            {
                using (var connectionAccess = GetConnectionAccess())
                {
                    using (var command = NewCommand(sql, connectionAccess.Connection))
                    {
                        var adapter = NewSelectAdapter(command);
                        var dataSet = new DataSet();
                        adapter.Fill(dataSet);

                        return dataSet.Tables[0];
                    }
                }
            }
        }

        public DataTable GetTable(string name, string whereClause = null)
        {
            // A blank clause falls back to the cached whole-table GetTable, while a non-blank one
            // is queried fresh and not cached.
            if (StringHelper.IsBlank(whereClause))
            {
                return GetTable(name);
            }

            var result = new DataTable(name);
            var sql = string.Format(selectAllQuery, name);

            if (!whereClause.Equals(string.Empty))
            {
                sql = string.Format(selectAllWhereQuery, name, whereClause);
            }

            var sw = Stopwatch.StartNew();
            using (var connectionAccess = GetConnectionAccess())
            {
                using (var command = NewCommand(sql, connectionAccess.Connection))
                {
                    try
                    {
                        var reader = (TReaderType)command.ExecuteReader();
                        result.Load(reader);
                    }
                    catch (Exception e)
                    {
                        // The connection string is attached to the exception's Data before
                        // rethrowing, so handlers can see which database the query ran against.
                        e.Data.Add("DBConnectionString", connectionAccess.Connection.ConnectionString);
                        throw;
                    }

                }
            }

            sw.Stop();

            Log.Diagnostics("Executed '{0}' returning {1} rows in {2} milliseconds.", sql, result.Rows.Count, sw.ElapsedMilliseconds);

            return result;
        }

        public DataSet FetchEagerTables()
        {
            var eagerTables = allTables.Except(lazyLoadTables.EmptyIfNull());
            return DoFetchTables(eagerTables);
        }

        public DataSet FetchAllTables()
        {
            return DoFetchTables(allTables);
        }

        public string TableNameFromType(Type type)
        {
            return type.Name.Split(namespaceSeparator).Last();
        }

        /// <summary>
        /// Checks the names first, outside the try, so an unknown table throws. It then sends one
        /// batched command with a SELECT per table and renames the result tables by position.
        /// Example: ["A","B"] builds "SELECT * FROM [A];SELECT * FROM [B];", and the filled tables
        /// Table and Table1 become A and B. Query errors are logged and swallowed, and the method
        /// returns whatever the DataSet holds.
        /// </summary>
        protected DataSet DoFetchTables(IEnumerable<string> tableNames)
        {
            var dataset = new DataSet();

            CheckTablesExist(tableNames);

            try
            {
                var sw = Stopwatch.StartNew();
                var sql = new StringBuilder();

                using (var connectionAccess = GetConnectionAccess())
                {
                    var command = NewCommand(connectionAccess.Connection);

                    foreach (var name in tableNames)
                    {
                        var nextCommand = string.Format(selectAllQuery, name);
                        sql.Append(nextCommand);
                    }

                    command.CommandText = sql.ToString();

                    var adapter = NewSelectAdapter(command);
                    adapter.Fill(dataset);

                    int index = 0;
                    tableNames.ToList().ForEach(tn => dataset.Tables[index++].TableName = tn);
                }
                sw.Stop();

                Log.Diagnostics("Executed '{0}' returning {1} tables in {2} milliseconds.", sql, dataset.Tables.Count, sw.ElapsedMilliseconds);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return dataset;
        }

        void CheckTablesExist(IEnumerable<string> tableNames)
        {
            // Table names are read from the database once, then reused for every later check.
            if (allTables.IsNone())
            {
                allTables = GetTableNames();
            }
            // Except compares names case-sensitively. The first requested name missing from
            // allTables goes to IfAssigned with a lambda that throws InvalidOperationException
            // naming it.
            tableNames.Except(allTables).FirstOrDefault().IfAssigned(tn => { throw new InvalidOperationException("{0} table does not exist in the database.".FormatWith(tn)); });
        }

        /// <summary>
        /// Dispose(false) returns without doing anything, so finalization releases nothing.
        /// </summary>
        ~SqlSchemaManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the cached DataSet is released; connections held in threadConnections are left to
        /// their own ConnectionAccess disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (cache != null)
            {
                cache.Dispose();
                cache = null;
            }
        }

        /// <summary>
        /// Drops the cache and reloads the eager tables at once; lazily loaded tables are fetched
        /// again on their next request.
        /// </summary>
        public void ClearTableCache()
        {
            cache = null;
            cache = FetchEagerTables();
        }

        /// <summary>
        /// Returns this thread's shared access with a transaction open and its count raised. The
        /// caller commits or rolls back and then disposes it, and calls made on the same thread
        /// meanwhile reuse the same connection.
        /// </summary>
        public ConnectionAccess<TConnectionType> BeginTransaction()
        {
            var access = GetConnectionAccess();

            access.BeginTransaction();

            return access;
        }

        internal ConnectionAccess<TConnectionType> GetConnectionAccess()
        {
            lock(connectionSync)
            {
                // Entries whose count reached zero are purged first, so a thread whose connection
                // was closed gets a fresh one below.
                threadConnections.Where(tc => tc.Value.IsDisposed).Select(tc => tc.Key).ToList().ForEach(tid => {
                    threadConnections.Remove(tid);
                });

                var access = threadConnections.ItemWithKeyOrDefault(Thread.CurrentThread.ManagedThreadId);
                if (access != null)
                {
                    // Reusing the thread's entry raises its count, so each caller's using block
                    // must dispose it exactly once.
                    return access.Access();
                }
                // NewConnection runs inside the lock, so connection creation is serialized across
                // threads.
                var conn = NewConnection();
                threadConnections[Thread.CurrentThread.ManagedThreadId] = new ConnectionAccess<TConnectionType>(conn);

                return threadConnections[Thread.CurrentThread.ManagedThreadId];
            }

        }
       
        #endregion


    }

}
