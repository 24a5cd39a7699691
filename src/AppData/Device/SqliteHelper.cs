/*
 * Wraps one SQLite connection for reading and writing tables. Each command helper goes through
 * PrepareCommand, which attaches the shared connection and opens it when it is closed. This
 * matters because some constructors never open it, and disposing a reader from ExecuteReader
 * closes it. Reads come back as DataTables, readers, scalars or lists, with DataSerializer turning
 * rows into typed objects. Writes go through raw SQL, a transaction over several statements, or
 * adapters cached per table whose insert, update and delete commands are generated by
 * SQLiteCommandBuilder. The command helpers take the instance lock, while the adapter-based update
 * methods and ExecuteQuery do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Diagnostics;

using ZALRELIN.AppData.Serialization;

using System.Data.SQLite;

/*
 * SQLite specific helper methods 
 */

namespace ZALRELIN.AppData.Device
{
    public sealed class SqliteHelper : IDisposable
    {
        /// <summary>
        /// Set by every constructor and cleared by Dispose. After that, PrepareCommand throws
        /// DataException for any command helper.
        /// </summary>
        private SQLiteConnection connection;

        /// <summary>
        /// Creates the database file at savepath. Any exception is traced and turned into false, so
        /// callers only see success or failure.
        /// </summary>
        public static bool CreateNewDB(string savepath)
        {
            bool fRet = true;
            try
            {
                SQLiteConnection.CreateFile(savepath);
            }
            catch (Exception e)
            {
                fRet = false;
                Trace.WriteLine("CreateNewDB failed: " + e);
            }
            return fRet;
        }

        public void Dispose()
        {
            // There is no finalizer in the class, so the only cleanup path is Dispose(true), which
            // releases the connection.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Close()
        {
            this.Dispose();
        }

        private void Dispose(bool isDisposing)
        {
            // The connection is nulled after disposal, so a second Dispose or Close does nothing.
            if (isDisposing && connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        // Cache adapters used for deleting/inserting/updating.
        private Dictionary<string, SQLiteDataAdapter> tableAdapters = new Dictionary<string, SQLiteDataAdapter>();

        /// <summary>
        /// Opens at once. With FailIfMissing set, a missing database file makes Open throw here
        /// instead of creating the file. Pooling is left at the library default.
        /// </summary>
        public SqliteHelper(string src, SQLiteJournalModeEnum journalMode)
        {
            SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
            connectionString.DataSource = src;
            connectionString.FailIfMissing = true;
            connectionString.JournalMode = journalMode;

            connection = new SQLiteConnection(connectionString.ToString());
            connection.Open();
        }

        /// <summary>
        /// Like the constructor above, but with pooling off and explicit date storage, date kind
        /// and connection flags. Open throws at once if the file is missing.
        /// </summary>
        public SqliteHelper(string src, SQLiteDateFormats dateTimeFormat, DateTimeKind dateTimeKind, SQLiteJournalModeEnum journalMode, 
            SQLiteConnectionFlags flags = SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions | SQLiteConnectionFlags.LogModuleException)
        {
            SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
            connectionString.DataSource = src;
            connectionString.Pooling = false;
            connectionString.FailIfMissing = true;
            connectionString.DateTimeFormat = dateTimeFormat;
            connectionString.DateTimeKind = dateTimeKind;
            connectionString.JournalMode = journalMode;
            connectionString.Flags = flags;

            connection = new SQLiteConnection(connectionString.ToString());
            connection.Open();
        }

        private static SQLiteConnection OpenAndSetPassword(string src, string password, bool pooling)
        {
            // The pooling flag is formatted as True or False, which the connection string parser
            // accepts. ChangePassword runs on the open connection before it is returned.
            SQLiteConnection conn = new SQLiteConnection(string.Format("Data Source={0};FailIfMissing=true;Pooling={1}", src, pooling.ToString()));
            conn.Open();
            conn.ChangePassword(password);

            return conn;
        }

        /// <summary>
        /// Does not open the connection. Because FailIfMissing is false, the first command that
        /// opens it will create the database file if it is absent.
        /// </summary>
        public SqliteHelper(string src)
        {
            SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
            connectionString.Pooling = false;
            connectionString.DataSource = src;
            connectionString.FailIfMissing = false;

            connection = new SQLiteConnection(connectionString.ToString());
        }

        public SqliteHelper(SQLiteConnection connection)
        {
            // Takes ownership of a connection made elsewhere: Dispose will dispose it too.
            this.connection = connection;
        }


        public SqliteHelper(string src, string password)
        {
            // The password goes into the connection string. The connection is opened lazily by the
            // first command.
            connection = new SQLiteConnection(string.Format("Data Source={0};Password={1};Pooling=false;FailIfMissing=false;", src, password));
        }

        /// <summary>
        /// Lazy-open constructor that also fixes how dates are stored and read. A missing file is
        /// created on first use.
        /// </summary>
        public SqliteHelper(string src, SQLiteDateFormats dateTimeFormat, DateTimeKind dateTimeKind)
        {
            SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
            connectionString.DataSource = src;
            connectionString.Pooling = false;
            connectionString.FailIfMissing = false;
            connectionString.DateTimeFormat = dateTimeFormat;
            connectionString.DateTimeKind = dateTimeKind;

            connection = new SQLiteConnection(connectionString.ToString());
        }

        private void PrepareCommand(SQLiteCommand cmd, string cmdText, params SQLiteParameter[] p)
        {
            if (connection != null)
            {
                // Clearing first matters when one command object is reused, as in
                // ExecuteTransaction, so parameters from the previous statement do not carry over.
                cmd.Parameters.Clear();
                cmd.Connection = connection;
                cmd.CommandText = cmdText;
                cmd.CommandTimeout = 30;
                if (p != null)
                    cmd.Parameters.AddRange(p);
                // Reopens a connection closed by a disposed reader (ExecuteReader uses
                // CloseConnection) or never opened by a lazy constructor.
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();
            }
            else
            {
                throw new DataException("DBConnect invalid");
            }
        }

        public DataTable ExecuteDataTable(string cmdText, params SQLiteParameter[] p)
        {
            lock (this)  // make this thread safe
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    PrepareCommand(command, cmdText, p);

                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                    DataTable table = new DataTable();
                    // The connection is already open from PrepareCommand, so Fill leaves it open
                    // after reading.
                    adapter.Fill(table);

                    return table;
                }
            }
        }

        public DataTable ExecuteDataTable(string cmdText)
        {
            // Passes null as the whole parameter array. PrepareCommand checks for null and skips
            // adding parameters.
            return ExecuteDataTable(cmdText, null);
        }

        /// <summary>
        /// Takes only the first column. Each value is converted to T, so SQLite integers, which
        /// come back as long, can be read as int.
        /// </summary>
        public List<T> ExecuteList<T>(string cmdText, params SQLiteParameter[] p)
        {
            List<T> list = new List<T>();

            using (DataTable dataTable = ExecuteDataTable(cmdText, p))
            {
                if (dataTable != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // Only column 0 is read, whatever the query selects.
                        list.Add((T)Convert.ChangeType(dataRow[0], typeof(T)));
                    }
                }
            }

            return list;
        }

        public List<T> ExecuteDataList<T>(string cmdText, params SQLiteParameter[] p)
        {
            // Every row is mapped by DataSerializer. ExecuteDataTable always returns a table, so a
            // query with no rows gives whatever the serializer returns for an empty table.
            DataTable dataTable = ExecuteDataTable(cmdText, p);
            if (dataTable != null)
            {
                DataSerializer serializer = new DataSerializer();
                return serializer.Deserialize<T>(dataTable);
            }
            else
            {
                return null;
            }
        }

        public List<T> ExecuteDataList<T>(string cmdText)
        {
            return ExecuteDataList<T>(cmdText, null);
        }

        public T ExecuteDataItem<T>(string cmdText, params SQLiteParameter[] p)
        {
            var list = ExecuteDataList<T>(cmdText, p);

            // All rows are still fetched and deserialized; only the first is returned. When there
            // are no rows, the result is default(T), which is null for reference types.
            if (list != null && list.Count > 0)
            {
                return list[0];
            }

            return default(T);
        }

        public T ExecuteDataItem<T>(string cmdText)
        {
            return ExecuteDataItem<T>(cmdText, null);
        }

        public List<string> ExecuteStringList(string cmdText, params SQLiteParameter[] p)
        {
            List<string> list = new List<string>();

            using (SQLiteDataReader reader = ExecuteReader(cmdText, p))
            {
                // The reader holds the shared connection open until it is disposed, and disposal
                // closes it. The next command reopens it through PrepareCommand.
                while (reader.Read())
                {
                    string data = null;

                    // A NULL value becomes a null entry instead of being skipped, so positions in
                    // the list match the result rows.
                    if (!reader.IsDBNull(0))
                    {
                        data = Convert.ToString(reader.GetValue(0));
                    }

                    list.Add(data);
                }
            }

            return list;
        }

        public List<int> ExecuteIntList(string cmdText, params SQLiteParameter[] p)
        {
            List<int> list = new List<int>();

            using (SQLiteDataReader reader = ExecuteReader(cmdText, p))
            {
                while (reader.Read())
                {
                    // A NULL value is stored as 0 and cannot be told apart from a real 0. A 64-bit
                    // value outside the int range makes Convert.ToInt32 throw OverflowException.
                    int data = 0;

                    if (!reader.IsDBNull(0))
                    {
                        data = Convert.ToInt32(reader.GetValue(0));
                    }

                    list.Add(data);
                }
            }

            return list;
        }

        // Creates the adapter used to insert/delete/update rows.
        private SQLiteDataAdapter CheckAddTableAdapter(string tableName)
        {
            SQLiteDataAdapter adapter;
            // Adapters are cached by table name for the life of this helper, so the schema query
            // and command generation run once per table.
            if (!tableAdapters.TryGetValue(tableName, out adapter))
            {
                // Create empty table adapter so can use it for insert/delete/update,
                // using SQLiteCommandBuilder to build the insert/delete/update commands.
                string selectSql = string.Format("select * from {0} limit 0", tableName);
                // "limit 0" returns no rows, only the column schema the command builder needs to
                // generate statements.
                adapter = new SQLiteDataAdapter(new SQLiteCommand(selectSql, connection));
                SQLiteCommandBuilder cmdBuilder = new SQLiteCommandBuilder(adapter);
                // OverwriteChanges makes the generated UPDATE and DELETE statements find rows by
                // primary key only, not by comparing every original column value.
                cmdBuilder.ConflictOption = ConflictOption.OverwriteChanges;

                // Need an insert command to do inserts
                adapter.InsertCommand = cmdBuilder.GetInsertCommand(true);
                // When generating these commands fails, the adapter keeps only its insert command.
                // Updating or deleting rows through it then throws, which UpdateDataTable turns
                // into 0.
                try
                {
                    // Setting delete and update commands fails for certain tables that have fields that are 
                    // part of the primary key.
                    adapter.DeleteCommand = cmdBuilder.GetDeleteCommand(true);
                    adapter.UpdateCommand = cmdBuilder.GetUpdateCommand(true);
                }
                catch
                {
                    // Failed to generate delete or update command.
                }

                tableAdapters.Add(tableName, adapter);
            }
            return adapter;
        }

        public int UpdateDataTable(string tableName, DataTable table)
        {
            SQLiteDataAdapter adapter = CheckAddTableAdapter(tableName);

            // The adapter's commands share this helper's connection, which may have been closed by
            // a reader or never opened.
            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            try
            {
                // Update runs insert, update or delete for each row according to its RowState and
                // returns the number of rows affected. There is no transaction, so rows written
                // before a failing row stay written.
                return adapter.Update(table);
            }
            catch (Exception)
            {
                // Any failure returns 0, the same value as when no row needed changes.
                return 0;
            }
        }

        public int UpdateDataTable(string tableName, DataRow[] rows)
        {
            SQLiteDataAdapter adapter = CheckAddTableAdapter(tableName);

            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            try
            {
                return adapter.Update(rows);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public int UpdateDataTable(string tableName, DataRow row)
        {
            // Wraps the single row in an array so it takes the same path as the array overload.
            return UpdateDataTable(tableName, new DataRow[] { row });
        }

        public int UpdateTableByDataItem(string tableName, DataItemState itemState, object currentData)
        {
            // Uses null for originalData and passes itemState and currentData on unchanged.
            return UpdateTableByDataItem(tableName, itemState, null, currentData);
        }
        public int UpdateTableByDataItem(string tableName, DataItemState itemState, object originalData, object currentData)
        {
            SQLiteDataAdapter adapter = CheckAddTableAdapter(tableName);

            // Construct a data table that we can pass to DataAdapter.Update() 
            // Get a schema for the table so can set up the correct column types.
            DataTable table = new DataTable();
            // Fill on the cached "limit 0" select gives an empty table whose columns and types
            // match the database table. Clear leaves it with no rows.
            adapter.Fill(table);
            table.Clear();

            // Do the conversion of the entity to a data table using AppData serialization.
            DataSerializer serializer = new DataSerializer();
            // The row states DataSerializer gives the rows decide which generated command Update
            // runs for each of them.
            serializer.Serialize(originalData, currentData, itemState, table);

            if (connection.State != System.Data.ConnectionState.Open)
                connection.Open();
            try
            {
                return adapter.Update(table);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public int UpdateDataList<T>(string tableName, IList<T> dataList)
        {
            DataSerializer serializer = new DataSerializer();
            // How the list items become rows and with which RowState is decided by DataSerializer.
            // UpdateDataTable then returns the affected count, or 0 on failure.
            DataTable dataTable = serializer.Serialize<T>(dataList);

            return UpdateDataTable(tableName, dataTable);
        }

        public int ExecuteNonQuery(string cmdText, params SQLiteParameter[] p)
        {
            lock (this)  // make this thread safe
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    PrepareCommand(command, cmdText, p);
                    // Returns the number of rows changed by the statement.
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs every statement with the same parameter array in one transaction and adds up the
        /// affected counts. For example, statements changing 2, 0 and 5 rows return 7. An empty
        /// array commits nothing and returns 0.
        /// </summary>
        public int ExecuteNonQuery(string[] cmdTexts, params SQLiteParameter[] p)
        {
            lock (this)  // make this thread safe
            {
                int retVal = 0;

                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();

                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        foreach (var cmdText in cmdTexts)
                        {
                            using (SQLiteCommand command = new SQLiteCommand())
                            {
                                command.Transaction = transaction;
                                PrepareCommand(command, cmdText, p);
                                retVal += command.ExecuteNonQuery();
                            }
                        }

                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        transaction.Rollback();
                        // -1 marks a rolled-back batch; a successful batch never returns less than
                        // 0.
                        retVal = -1;
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Execute sql got result
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataTable ExecuteQuery(string sql)
        {
            SQLiteDataAdapter adapter = null;
            DataTable table = new DataTable();
            try
            {
                if (this.connection.State != System.Data.ConnectionState.Open)
                    this.connection.Open();

                // Takes no parameters and does not take the instance lock, unlike
                // ExecuteDataTable.
                adapter = new SQLiteDataAdapter(sql, this.connection);
                adapter.Fill(table);
            }
            catch (Exception e)
            {
                // A failed query is logged and passed on, so it is not taken for an empty result.
                Loger.WriteLine("ExecuteQuery failed: " + e.Message, LogerLevel.Error);
                throw;
            }
            finally
            {
                if (adapter != null)
                    adapter.Dispose();
            }
            return table;
        }


        public long GetLastInsertRowId()
        {
            // last_insert_rowid is kept per connection, so this reads the last insert made on this
            // helper's connection. A freshly opened connection reports 0.
            return Convert.ToInt64(ExecuteScalar("select last_insert_rowid() as newid"));
        }

        /// <summary>
        /// Get one field content
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteGetField(string sql, params SQLiteParameter[] p)
        {
            // A query that returns no row gives 0. A NULL column value is passed straight to
            // Convert.ToInt32.
            object obj = ExecuteScalar(sql, p);
            if (obj != null)
                return Convert.ToInt32(obj);
            return 0;
        }

        /// <summary>
        /// Get one field content
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public string ExecuteGetField(string sql)
        {
            // No row gives null, while a NULL column value comes back as DBNull, which
            // Convert.ToString turns into an empty string.
            object obj = ExecuteScalar(sql);
            if (obj != null)
                return Convert.ToString(obj);
            return null;
        }


        public int ExecuteNonQuery(string cmdText)
        {
            return ExecuteNonQuery(cmdText, null);
        }

        public SQLiteDataReader ExecuteReader(string cmdText, params SQLiteParameter[] p)
        {
            lock (this)  // make this thread safe
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    PrepareCommand(command, cmdText, p);
                    // CloseConnection makes disposing the reader close the shared connection. The
                    // caller must dispose the reader. The lock covers only starting the reader,
                    // not the reading.
                    return command.ExecuteReader(CommandBehavior.CloseConnection);
                }
            }
        }

        public object ExecuteScalar(string cmdText, params SQLiteParameter[] p)
        {
            lock (this)  // make this thread safe
            {
                using (SQLiteCommand command = new SQLiteCommand())
                {
                    PrepareCommand(command, cmdText, p);
                    // Returns the first column of the first row, null when there are no rows, and
                    // DBNull for a NULL value.
                    return command.ExecuteScalar();
                }
            }
        }

        public object ExecuteScalar(string cmdText)
        {
            return ExecuteScalar(cmdText, null);
        }

        public int ExecuteIntScalar(string cmdText, params SQLiteParameter[] p)
        {
            object o = ExecuteScalar(cmdText, p);

            // Both cases give 0: DBNull is caught here, and a null result (no rows) is turned into
            // 0 by Convert.ToInt32.
            if (o is DBNull)
                return 0;

            return Convert.ToInt32(o);
        }

        public bool DataBaseExists
        {
            get
            {
                try
                {
                    // Reads the file path back out of the connection string. An in-memory source,
                    // or any exception such as from a disposed helper, gives false.
                    return File.Exists(new SQLiteConnectionStringBuilder(connection.ConnectionString).DataSource);
                }
                catch
                {
                    return false;
                }

            }
        }

        public bool TableExists(string tableName)
        {
            SQLiteParameter param = new SQLiteParameter("@name", tableName);
            // Matches an exact name among tables in the main schema. Views, indexes and temporary
            // tables are not counted.
            int count = Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM sqlite_master where type='table' and name=@name", param));

            return (count > 0);
        }

        public bool ExecuteTransaction(string[] cmdArray)
        {
            return ExecuteTransaction(cmdArray, null);
        }

        /// <summary>
        /// ps[n] supplies the parameters for cmdArray[n]. A single command is reused, with
        /// PrepareCommand clearing its parameters before each statement.
        /// </summary>
        public bool ExecuteTransaction(string[] cmdArray, SQLiteParameter[][] ps)
        {
            if (cmdArray == null)
                return false;

            lock (this)  // make this thread safe
            {
                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    if (connection.State != System.Data.ConnectionState.Open)
                        connection.Open();
                    SQLiteTransaction tx = connection.BeginTransaction();
                    cmd.Transaction = tx;
                    try
                    {
                        for (int n = 0; n < cmdArray.Length; n++)
                        {
                            if (ps == null)
                                PrepareCommand(cmd, cmdArray[n], null);
                            else
                                PrepareCommand(cmd, cmdArray[n], ps[n]);

                            cmd.ExecuteNonQuery();
                        }

                        tx.Commit();

                        return true;
                    }
                    catch
                    {
                        tx.Rollback();

                        return false;
                    }
                    finally
                    {
                        tx.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the statements inside a transaction and returns it uncommitted; the caller must
        /// Commit or Rollback it and dispose it. If a statement throws, no rollback happens here
        /// and the exception reaches the caller.
        /// </summary>
        public SQLiteTransaction Execute(string[] cmdArray, SQLiteParameter[][] ps)
        {
            if (cmdArray == null)
                return null;

            lock (this)  // make this thread safe
            {

                using (SQLiteCommand cmd = connection.CreateCommand())
                {
                    if (connection.State != System.Data.ConnectionState.Open)
                        connection.Open();
                    SQLiteTransaction tx = connection.BeginTransaction();
                    cmd.Transaction = tx;
                    for (int n = 0; n < cmdArray.Length; n++)
                    {
                        if (ps == null)
                            PrepareCommand(cmd, cmdArray[n], null);
                        else
                            PrepareCommand(cmd, cmdArray[n], ps[n]);

                        cmd.ExecuteNonQuery();
                    }

                    return tx;
                }
            }
        }

        public SQLiteConnection Connection
        {
            get
            {
                // This is the same connection the helper uses. It is null after Dispose, and
                // closing it through this property is undone by the next helper command, which
                // reopens it.
                return this.connection;
            }
        }
    }
}
