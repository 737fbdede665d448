using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// ALWAYS use the same SqlManager object throughout the ARC-Engine
    /// </summary>
    public partial class SqlManager : IDisposable
    {
        private SqlCommand _cmdInsAWMSTUTR = null;
        private SqlCommand _cmdInsMESITEMSERNO = null;

        private SqlConnection _sqlConnection;

        private bool _disposed = false;

        private string _lastError;

        private string _connectionString;

        public string LastError
        {
            get { return _lastError; }
        }

        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }


        /// <summary>
        /// Counts the data readers currently open on the shared connection by reading internal
        /// members of SqlConnection through reflection. It depends on the non-public names
        /// "get_InnerConnection", "DbReferenceCollection" and "_dataReaderCount", so a framework
        /// that renames them makes this return 0 rather than fail.
        /// </summary>
        public int CountConnectedReaders()
        {
            SqlConnection con = _sqlConnection;

            int result = 0;
            Type type = con.GetType();

            MemberInfo[] mbrInfoArray = type.GetMembers(BindingFlags.Instance | BindingFlags.NonPublic);

            for (int i = 0; i < mbrInfoArray.Length; i++)
            {
                if (mbrInfoArray[i].Name == "get_InnerConnection")
                {
                    MethodInfo innerConnectionMethod = (MethodInfo)mbrInfoArray[i];
                    object innerConnection = innerConnectionMethod.Invoke(con, new object[] { });
                    PropertyInfo[] pInfoArray = innerConnection.GetType().GetProperties(BindingFlags.Instance | BindingFlags.NonPublic);
                    foreach (PropertyInfo pInfo in pInfoArray)
                    {
                        if (pInfo.PropertyType.Name == "DbReferenceCollection")
                        {
                            object referanceCollection = pInfo.GetValue(innerConnection, new object[] { });
                            // A connection that has never opened a reader has no reference
                            // collection, so zero open readers is the right answer here.
                            if (referanceCollection == null) result = 0;
                            else
                            {
                                MemberInfo[] memberInfoArray = referanceCollection.GetType().GetMembers(BindingFlags.Instance | BindingFlags.NonPublic);
                                foreach (MemberInfo memberInfo in memberInfoArray)
                                {
                                    if (memberInfo.Name == "_dataReaderCount")
                                    {
                                        FieldInfo valueFieldInfo = (FieldInfo)memberInfo;
                                        // The field is matched by name only, so the cast to int
                                        // assumes the field type; a type change would throw
                                        // InvalidCastException to the caller.
                                        result = (int)valueFieldInfo.GetValue(referanceCollection);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }


        public SqlManager()
        {

        }


        /// <summary>
        /// Open the DB connection
        /// </summary>
        /// <returns>Error Text</returns>
        public string TestConnection()
        {
            string retval = String.Empty;

            // The connection is rebuilt only when it is missing or not open. An open connection is
            // reused and the result is empty.
            if (_sqlConnection == null || _sqlConnection.State != ConnectionState.Open)
            {

                // A broken or closed connection is disposed before it is replaced, so the old
                // handle is not left open.
                if (_sqlConnection != null)
                {
                    _sqlConnection.Dispose();
                    _sqlConnection = null;
                }

                try
                {
                    // With an empty connection string the method returns an error text before any
                    // SqlConnection is created, so _sqlConnection stays null.
                    if (string.IsNullOrEmpty(_connectionString))
                    {
                        return "Impossible to connect to SQL Server database because ConnectionString is empty!";
                    }
                    _sqlConnection = new SqlConnection(_connectionString);
                    _sqlConnection.Open();
                }
                catch (Exception ex)
                {
                    retval = "Impossible to connect to SQL Server database! " + ex.Message;
                }
            }
            return retval;

        }

        /// <summary>
        /// Check DB connection and open if SqlConnection is closed
        /// calling inside ExecuteQuery, ExecuteNonQuery, GetList
        /// </summary>
        public void CheckConnection()
        {
            // It reconnects forever, with a 10-second pause between tries. The caller blocks until
            // the server answers, and no exception leaves this method.
            if (_sqlConnection == null || _sqlConnection.State != ConnectionState.Open)
            {
                if (_sqlConnection != null)
                {
                    _sqlConnection.Dispose();
                    _sqlConnection = null;
                }
                bool bStayInLoop = true;

                int numTries = 0;

                while (bStayInLoop)
                {
                    try
                    {
                        _sqlConnection = new SqlConnection(_connectionString);
                        _sqlConnection.Open();
                        bStayInLoop = false;
                    }
                    catch (Exception ex)
                    {
                        //Sta provando ad acccedere per la N volta
                        if (++numTries > 6)
                        {
                            string retval = "Impossible to connect to SQL Server database! " + ex.Message;
                        }

                        // The pause runs inside whatever lock the caller holds, so other threads
                        // using this manager wait for the whole reconnect.
                        Thread.Sleep(new TimeSpan(0, 0, 10));
                        continue;
                    }
                }
            }
        }


        /// <summary>
        /// Begin Transaction
        /// </summary>
        /// <returns>SqlTransaction</returns>
        public SqlTransaction BeginNewTransaction()
        {

            // Transactions start only on an already open connection. Call TestConnection or
            // CheckConnection first, because this method never reconnects.
            if (_sqlConnection == null)
                throw new InvalidOperationException("SqlManager: SqlConnection is not initialized");
            if (_sqlConnection.State != ConnectionState.Open)
                throw new InvalidOperationException("SqlManager: SqlConnection is not open");

            return _sqlConnection.BeginTransaction();
        }

        /// <summary>
        /// Begin Transaction with isolation level
        /// </summary>
        /// <param name="isolationLevel">IsolationLevel enum</param>
        /// <returns>SqlTransaction</returns>
        public SqlTransaction BeginNewTransaction(IsolationLevel isolationLevel)
        {

            if (_sqlConnection == null)
                throw new InvalidOperationException("SqlManager: SqlConnection is not initialized");
            if (_sqlConnection.State != ConnectionState.Open)
                throw new InvalidOperationException("SqlManager: SqlConnection is not open");

            return _sqlConnection.BeginTransaction(isolationLevel);
        }


        /// <summary>
        /// Call a query and return result as SqlDataReader
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <returns>SqlDataReader or NULL if rrror or no results</returns>
        public SqlDataReader ExecuteDataReader(string query)
        {
            return ExecuteDataReader(query, 30);
        }

        /// <summary>
        /// Call a query and return result as SqlDataReader
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <returns>SqlDataReader or NULL if rrror or no results</returns>
        public SqlDataReader ExecuteDataReader(string query, int timeout)
        {
            return ExecuteDataReader(query, timeout, (SqlParameter[])null, CommandType.Text, (SqlTransaction)null);
        }


        /// <summary>
        /// Call a query or a stored procedure and return result as SqlDataReader
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="SqlParameter[]">parameters SqlParameter array</param>
        /// <param name="commandType">CommandType enum</param>
        /// <returns>SqlDataReader or NULL if error or no results</returns>
        public SqlDataReader ExecuteDataReader(string query, SqlParameter[] parameters, CommandType commandType)
        {
            return ExecuteDataReader(query, 30, parameters, commandType, (SqlTransaction)null);
        }


        /// <summary>
        /// Execute a query or stored procedure call with parameters to execute within a new SqlTransaction
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="commandType">CommandType enum</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader ExecuteDataReader(string query, int timeout, SqlParameter[] parameters, CommandType commandType, SqlTransaction transaction)
        {
            // The lock on this instance makes commands on the shared connection run one at a time.
            lock (this)
            {
                // The current thread's culture is switched to invariant and stays that way after
                // the call. Any later formatting on that thread is affected, not just this
                // command.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                SqlCommand cmd = new SqlCommand(query);
                cmd.CommandTimeout = timeout;

                if (transaction == null)
                {
                    CheckConnection();
                    cmd.Connection = _sqlConnection;
                }
                else
                {
                    // With a transaction the command runs on the transaction's connection, which
                    // may differ from _sqlConnection. It is not reopened here.
                    if (transaction.Connection.State != ConnectionState.Open)
                        throw new InvalidProgramException("Cannot proceed operation: SqlTransaction's Connection is closed");

                    cmd.Connection = transaction.Connection;
                    cmd.Transaction = transaction;
                }

                if (parameters != null) AddParameters(cmd, parameters, commandType);

                SqlDataReader retval = null;

                try
                {
                    // Any execution error is swallowed and null is returned, so callers must check
                    // for null. The reader must be closed by the caller before the next reader on
                    // the same connection.
                    retval = cmd.ExecuteReader();
                }
                catch
                {
                    retval = null;
                }
                finally
                {
                    cmd.Dispose();
                }

                return retval;
            }
        }

        /// <summary>
        /// Add parameters to a SqlCommand
        /// </summary>
        /// <param name="sqlCommand">SqlCommand object</param>
        /// <param name="sqlParameters">SqlParameter[]</param>
        protected static void AddParameters(SqlCommand sqlCommand, SqlParameter[] sqlParameters)
        {
            AddParameters(sqlCommand, sqlParameters, CommandType.Text);
        }

        /// <summary>
        /// Add parameters to a SqlCommand and setting command type
        /// </summary>
        /// <param name="sqlCommand">SqlCommand object</param>
        /// <param name="commandType">SqlCommand</param>
        /// <param name="sqlParameters">SqlParameter[]</param>
        protected static void AddParameters(SqlCommand sqlCommand, SqlParameter[] sqlParameters, CommandType commandType)
        {
            if (sqlParameters != null)
            {
                // The command type is changed only for StoredProcedure. Any other value leaves the
                // default of Text.
                if (commandType == CommandType.StoredProcedure)
                {
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                }

                foreach (SqlParameter sqlParameter in sqlParameters)
                {
                    // Each SqlParameter is added as it is, and a parameter object can belong to
                    // only one command at a time, so the same array cannot be reused on a second
                    // command while the first still holds it.
                    sqlCommand.Parameters.Add(sqlParameter);
                }
            }
        }


        /// <summary>
        /// Execute a query without parameter
        /// </summary>
        /// <param name="query">query to execute</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query)
        {
            return ExecuteQuery(query, null, true);
        }

        /// <summary>
        /// Execute Query without parameter
        /// </summary>
        /// <param name="query">query</param>
        /// <param name="checkConnected">
        /// Usefull to avoid a check connection loop.
        /// Never set it to "false" otherwise
        /// </param>
        /// <returns></returns>
        public SqlQueryResult ExecuteQuery(string query, bool checkConnected)
        {
            return ExecuteQuery(query, null, checkConnected);
        }

        /// <summary>
        /// Execute Query without parameter
        /// with custom command timeout value
        /// </summary>
        /// <param name="query">query</param>
        /// <param name="timeout">timeout</param>
        /// <returns></returns>
        public SqlQueryResult ExecuteQuery(string query, int timeout)
        {
            return ExecuteQuery(query, null, true, timeout);
        }


        /// <summary>
        /// Execute a query filling a parameters SqlParameter[] array
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlParameter[] parameters)
        {
            return ExecuteQuery(query, parameters, true);
        }

        /// <summary>
        /// Execute a query filling a SqlParameter[] array within a SqlTransaction
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlParameter[] parameters, SqlTransaction transaction)
        {
            return ExecuteQuery(query, parameters, true, 30, transaction);
        }


        /// <summary>
        /// Execute a query filling a SqlParameter[] array and setting a specific CommandType
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="commandType">CommandType enum</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlParameter[] parameters, CommandType commandType)
        {
            return ExecuteQuery(query, parameters, true, 30, (SqlTransaction)null, commandType);
        }

        /// <summary>
        /// Execute a simple query without parameters within a SqlTransaction
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlTransaction transaction)
        {
            return ExecuteQuery(query, null, true, 30, transaction);
        }

        /// <summary>
        /// Execute a query filling a SqlParameter[] array
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="CheckConnected">Check if connection is open</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlParameter[] parameters, bool CheckConnected)
        {
            return ExecuteQuery(query, parameters, CheckConnected, 30);
        }


        /// <summary>
        /// Execute a query filling a SqlParameter[] array and setting a time to wait before stopping the execution
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="CheckConnected">Check if connection is open</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlParameter[] parameters, bool CheckConnected, int timeout)
        {
            return ExecuteQuery(query, parameters, CheckConnected, timeout, null);
        }

        /// <summary>
        /// Execute a query or stored procedure call 
        /// with parameters and command timeout 
        /// to execute within a new SqlTransaction
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter an array</param>
        /// <param name="CheckConnected">Check if connection is open</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlParameter[] parameters, bool CheckConnected, int timeout, SqlTransaction transaction)
        {
            return ExecuteQuery(query, parameters, CheckConnected, timeout, transaction, CommandType.Text);
        }

        /// <summary>
        /// Execute a query or stored procedure call 
        /// with parameters, transaction ,timeout and CommandType
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter an array</param>
        /// <param name="CheckConnected">Check if connection is open</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <param name="commandType">CommandType enum</param>
        /// <returns>SqlQueryResult</returns>
        public SqlQueryResult ExecuteQuery(string query, SqlParameter[] parameters, bool CheckConnected, int timeout, SqlTransaction transaction, CommandType commandType)
        {
            lock (this)
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                SqlCommand cmd = new SqlCommand(query);

                if (transaction == null)
                {
                    if (CheckConnected)
                        CheckConnection();

                    cmd.Connection = _sqlConnection;
                }
                else
                {
                    if (transaction.Connection.State != ConnectionState.Open)
                        throw new InvalidProgramException("Cannot proceed operation: SqlTransaction's Connection is closed");

                    cmd.Connection = transaction.Connection;
                    cmd.Transaction = transaction;
                }


                // A new result is marked successful until SetError is called, and IsSuccess below
                // depends on that.
                SqlQueryResult retval = new SqlQueryResult();

                cmd.CommandTimeout = timeout;

                AddParameters(cmd, parameters, commandType);

                SqlDataReader sqlReader = null;

                try
                {
                    sqlReader = cmd.ExecuteReader();
                }
                catch (Exception ex)
                {
                    // LastError keeps only the short form of the most recent failure. A later
                    // success does not clear it.
                    retval.SetError(ex, query, parameters);
                    _lastError = retval.ErrorMessageMini;

                    try
                    {
                        sqlReader.Close();
                    }
                    catch (Exception) { }
                }

                if (retval.IsSuccess)
                {

                    try
                    {
                        // The whole result set is copied into a DataTable before the reader is
                        // closed, so the returned result does not hold the connection.
                        retval.Table = new DataReaderAdapter().FillFromReader(sqlReader);
                    }
                    catch (Exception ex)
                    {
                        retval.SetError(ex, query, parameters);
                        _lastError = retval.ErrorMessageMini;
                    }

                    sqlReader.Close();

                }

                return retval;
            }

        }



        /// <summary>
        /// Execute a query without result from DB
        /// </summary>
        /// <param name="query">Query string to execute</param>
        /// <returns>SqlNonQueryResult</returns>
        public SqlNonQueryResult ExecuteNonQuery(string query, SqlTransaction transaction)
        {
            return ExecuteNonQuery(query, null, transaction);
        }

        /// <summary>
        /// Execute a query without result from DB and with parameters
        /// </summary>
        /// <param name="query">Query string to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <returns>SqlNonQueryResult</returns>
        public SqlNonQueryResult ExecuteNonQuery(string query, SqlParameter[] parameters)
        {
            return ExecuteNonQuery(query, parameters, null);
        }


        /// <summary>
        /// Execute a query for setting specific CommandType
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="commandType">CommandType enum</param>
        /// <returns></returns>
        public SqlNonQueryResult ExecuteNonQuery(string query, SqlParameter[] parameters, CommandType commandType)
        {
            return ExecuteNonQuery(query, parameters, null, commandType);
        }


        /// <summary>
        /// Execute a NonQuery without parameters or transaction
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public SqlNonQueryResult ExecuteNonQuery(string query)
        {
            return ExecuteNonQuery(query, null, null);
        }

        /// <summary>
        /// Execute a non query with parameters within a SqlTransaction
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <returns>SqlNonQueryResult</returns>
        public SqlNonQueryResult ExecuteNonQuery(string query, SqlParameter[] parameters, SqlTransaction transaction)
        {
            return ExecuteNonQuery(query, parameters, transaction, CommandType.Text);
        }


        /// <summary>
        /// Execute a non query with parameters within a SqlTransaction
        /// and setting CommandType 
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <param name="commandType">CommandType enum</param>
        /// <returns>SqlNonQueryResult</returns>
        public SqlNonQueryResult ExecuteNonQuery(string query, SqlParameter[] parameters, SqlTransaction transaction, CommandType commandType)
        {
            // Non-queries default to a 180-second timeout, while queries and readers default to
            // 30.
            return ExecuteNonQuery(query, parameters, transaction, commandType, 180);
        }

        /// <summary>
        /// Execute a non query with parameters within a SqlTransaction
        /// and setting CommandType and command timeout
        /// </summary>
        /// <param name="query">Query to execute</param>
        /// <param name="parameters">SqlParameter[]</param>
        /// <param name="transaction">Already created SqlTransaction</param>
        /// <param name="commandType">CommandType enum</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (default = 180 sec)</param>
        /// <returns></returns>
        public SqlNonQueryResult ExecuteNonQuery(string query, SqlParameter[] parameters, SqlTransaction transaction, CommandType commandType, int timeout)
        {
            lock (this)
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                SqlNonQueryResult retval = new SqlNonQueryResult();

                SqlCommand cmd = new SqlCommand(query);

                cmd.CommandTimeout = timeout;

                if (transaction == null)
                {
                    CheckConnection();
                    cmd.Connection = _sqlConnection;
                }
                else
                {
                    if (transaction.Connection.State != ConnectionState.Open)
                        throw new InvalidProgramException("Cannot proceed operation: SqlTransaction's Connection is closed");

                    cmd.Connection = transaction.Connection;
                    cmd.Transaction = transaction;

                }

                AddParameters(cmd, parameters, commandType);

                try
                {
                    // NumberOfRowsAffected stays at its initial value when execution fails. Use
                    // IsSuccess, not the count, to detect errors.
                    retval.NumberOfRowsAffected = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    retval.SetError(ex, query, parameters);
                }

                return retval;
            }

        }

        #region Take Table List

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Object returned by this query.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <returns>Returns list with objects of the provided type.</returns>
        public IList<T> GetList<T>(string query) where T : new()
        {
            return GetList<T>(query, CommandType.Text);
        }

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Provided object type to be returned with the list.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <returns>Returns a list with provided object type.</returns>
        public IList<T> GetList<T>(string query, CommandType commandType) where T : new()
        {
            return GetList<T>(query, null, commandType);
        }


        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Provided object type to be returned with the list.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="sqlParameters">SqlParameter[] of this query.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <returns>Returns a list with provided object type.</returns>
        public IList<T> GetList<T>(string query, IList<SqlParameter> sqlParameters, CommandType commandType) where T : new()
        {
            return GetList<T>(query, sqlParameters, commandType, null);
        }

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Provided object type to be returned with the list.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="sqlParameters">SqlParameter[] of this query.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <param name="sqlTransaction">Sql transaction for this query to run into.</param>
        /// <returns>Returns a list with provided object type.</returns>
        private IList<T> GetList<T>(string query, IList<SqlParameter> sqlParameters, CommandType commandType, SqlTransaction sqlTransaction) where T : new()
        {
            return GetList<T>(query, sqlParameters, commandType, sqlTransaction, 30);
        }

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Object returned by this query.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <param name="sqlTransaction">Sql transaction for this query to run into.</param>
        /// <returns>Returns list with objects of the provided type.</returns>
        public IList<T> GetList<T>(string query, CommandType commandType, SqlTransaction sqlTransaction) where T : new()
        {
            return GetList<T>(query, null, commandType, sqlTransaction, 30);
        }

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Object returned by this query.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <returns>Returns list with objects of the provided type.</returns>
        public IList<T> GetList<T>(string query, int timeout) where T : new()
        {
            return GetList<T>(query, CommandType.Text, timeout);
        }

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Object returned by this query.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <returns>Returns list with objects of the provided type.</returns>
        public IList<T> GetList<T>(string query, CommandType commandType, int timeout) where T : new()
        {
            return GetList<T>(query, null, commandType, timeout);
        }


        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Provided object type to be returned with the list.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="sqlParameters">SqlParameter[] of this query.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <returns>Returns a list with provided object type.</returns>
        public IList<T> GetList<T>(string query, IList<SqlParameter> sqlParameters, CommandType commandType, int timeout) where T : new()
        {
            return GetList<T>(query, sqlParameters, commandType, null, timeout);
        }

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Object returned by this query.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <param name="sqlTransaction">Sql transaction for this query to run into.</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <returns>Returns list with objects of the provided type.</returns>
        public IList<T> GetList<T>(string query, CommandType commandType, SqlTransaction sqlTransaction, int timeout) where T : new()
        {
            return GetList<T>(query, null, commandType, sqlTransaction, timeout);
        }

        /// <summary>
        /// Executes the query, and saves a list composed of created objects each time from specific query.
        /// </summary>
        /// <typeparam name="T">Provided object type to be returned with the list.</typeparam>
        /// <param name="query">Query to execute.</param>
        /// <param name="sqlParameters">SqlParameter[] of this query.</param>
        /// <param name="commandType">Command type of this query.</param>
        /// <param name="sqlTransaction">Sql transaction for this query to run into.</param>
        /// <param name="timeout">Time (in seconds) to wait before stopping the execution (defoult = 30 sec)</param>
        /// <returns>Returns a list with provided object type.</returns>
        private IList<T> GetList<T>(string query, IList<SqlParameter> sqlParameters, CommandType commandType, SqlTransaction sqlTransaction, int timeout) where T : new()
        {
            // Like ExecuteQuery, this method takes the lock, but it reconnects only when the
            // connection is null. A closed but non-null connection is used as it is.
            lock (this)
            {
                IList<T> retval = new List<T>();

                if (_sqlConnection == null) CheckConnection();

                // The command goes to _sqlConnection even when a transaction is given, so the
                // transaction must belong to that same connection.
                SqlCommand cmd = new SqlCommand(query, _sqlConnection, sqlTransaction);
                cmd.CommandTimeout = timeout;
                cmd.CommandType = commandType;

                //add parameters
                if (sqlParameters != null)
                    cmd.Parameters.AddRange(sqlParameters.ToArray());

                SqlDataReader dr = null;
                try
                {
                    dr = cmd.ExecuteReader();
                    // A reader with no columns yields an empty list, not an error.
                    int numFields = dr == null ? 0 : dr.FieldCount;

                    //populate the list  
                    if (numFields > 0)
                        while (dr.HasRows && dr.Read())
                        {
                            // For value types only the first column is used, and it is cast directly.
                            // A DBNull or a different numeric type throws InvalidCastException.
                            if (typeof(T).IsValueType)
                                retval.Add((T)dr.GetValue(0));    //take first field only
                            else
                            {
                                T item;
                                retval.Add(item = new T());

                                int i = numFields;
                                // Columns are matched to public properties by exact name, and
                                // unmatched columns are ignored. When two columns share a name, the
                                // leftmost one is written last and wins. DBNull is set as null, which
                                // throws for non-nullable value-type properties.
                                while ((--i) >= 0)
                                    if (typeof(T).GetProperty(dr.GetName(i)) != null)
                                    {
                                        typeof(T).GetProperty(dr.GetName(i)).SetValue(item, (dr.IsDBNull(i)) ? null : dr.GetValue(i), null);
                                    }
                            }
                        }
                }
                finally
                { if (dr != null && !dr.IsClosed) dr.Close(); }

                return retval;
            }
        }


        #endregion
        #region Classe Globale
        /// <summary>
        /// Convert Null to Dbnull
        /// </summary>
        public object IsNull(object value)
        {
            // Use this when passing optional values to SqlParameter, since a null value is not
            // sent as a value.
            return (value == null) ? (object)DBNull.Value : value;
        }
        /// <summary>
        /// Converto DbNull to null
        /// </summary>
        public object IsDBNull(object value)
        {
            // The value must not be null, because GetType is called on it. Pass only values read
            // from the database.
            return (value.GetType() == typeof(DBNull)) ? null : value;
        }


        /// <summary>
        /// Walks the shipping-unit tree under the unit identified by plant, GTIN and serial number.
        /// It fills one row per box, with gtin, serial, status, lot, and the matching expiry date.
        /// Carriers are not stored, only descended. Returns "OK" or an error text.
        /// </summary>
        public string Search_box_hierachy(SqlManager mSQL, string parPlant, string parGtinNo, string parSerialNo, ref string[,] hiearchy, ref DateTime[] hiearchyDate, ref int posHiearchy, string level, string state)
        {
            string SQLStr = string.Empty;
            bool found = false;
            string result = "OK";

            SqlQueryResult ssSet = null;
            try
            {

 
                // A GTIN of null, empty or "0" means the parent has no item id, so the parent is
                // matched on an empty ITEMID and the serial number alone.
                if (!String.IsNullOrEmpty(parGtinNo)  && parGtinNo != "0")
                    SQLStr = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID=@PNTID and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID=@PNTID and W3.ITEMID=@ITEMID and W3.SERNO=@SERNO and W3.ACTIVE=1) AND ACTIVE=1";
                else
                    SQLStr = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID=@PNTID and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID=@PNTID and W3.ITEMID='' and W3.SERNO=@SERNO and W3.ACTIVE=1) AND ACTIVE=1";

                // Null inputs become empty strings because a SqlParameter with a null value is not
                // sent as a value. @ITEMID is still passed when the query does not use it.
                SqlParameter[] sqlParams = new SqlParameter[]
                {
                    new SqlParameter("@PNTID", (object)(parPlant ?? string.Empty)),
                    new SqlParameter("@ITEMID", (object)(parGtinNo ?? string.Empty)),
                    new SqlParameter("@SERNO", (object)(parSerialNo ?? string.Empty))
                };

                // Children are read through mSQL rather than this instance, so the shared
                // connection, lock and LastError are those of the manager passed in.
                ssSet = mSQL.ExecuteQuery(SQLStr, sqlParams);
                if (ssSet.IsSuccess)
                {

                    // This loop runs exactly once; a break from the capacity check leaves only the
                    // inner row loop.
                    for (int j = 0; j < 1; j++)
                    {
                    
                        for (int i = 0; i < ssSet.Table.Rows.Count; i++)
                        {

                           
                            bool bValid = true;
      
                            found = true;


                            string itemid = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("ITEMID")].ToString();
                            string linstu = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("LINSTU")].ToString().Trim();

                            string serno = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("SERNO")].ToString();
                            string qtyuom = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("QTYUOM")].ToString();

                            // QTYUOM "0" marks a box, which is a leaf of the tree.
                            if (qtyuom == "0")
                            {
                                // An empty state accepts every box. Otherwise only boxes whose
                                // LINSTU equals state after trimming are kept.
                                if (!string.IsNullOrEmpty(state))
                                {
                                    if (state != linstu)
                                    {
                                        bValid = false;
                                    }
                                }

                                if (bValid)
                                {
                                    // posHiearchy is shared by ref across the recursion, so boxes
                                    // found at any depth go into consecutive slots of one array.
                                    posHiearchy = posHiearchy + 1;

                                    // posHiearchy was already incremented, so this check stops
                                    // before writing past the first dimension of the array.
                                    // Example: with 10 rows allocated, position 9 is the last one
                                    // written, and position 10 breaks out of the row loop.
                                    if (posHiearchy + 1 > hiearchy.GetLength(0))
                                    {
                                        break;
                                    }

                                    hiearchy[posHiearchy, 0] = itemid;
                                    hiearchy[posHiearchy, 1] = serno;
                                    hiearchy[posHiearchy, 2] = linstu;

                                    string ordid = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("ORDID")].ToString().Trim();
                                    string ordtyp = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("ORDTYP")].ToString().Trim();
                                    string linid = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("LINID")].ToString().Trim();
                                    string prdordid = string.Empty;

                                    // Lot and expiry are looked up only when order id, order type
                                    // and line id are all present after trimming.
                                    if (!(string.IsNullOrEmpty(ordid)) && !(string.IsNullOrEmpty(ordtyp)) && !(string.IsNullOrEmpty(linid)))
                                    {
                                        // The production order id is the part before the last
                                        // underscore. Example: "A_B_12" gives "A_B", and an id
                                        // with no underscore is used whole.
                                        if (ordid.LastIndexOf('_') > -1)
                                        {
                                            prdordid = ordid.Substring(0, ordid.LastIndexOf('_'));
                                        }
                                        else   prdordid = ordid;

                                        // Looks up the production order line to get lot, product
                                        // and expiry for the box. When it finds no row, slot 3 and
                                        // the date for this position keep whatever they held
                                        // before.
                                        SqlParam prm = GetFDCWORDT(parPlant, "", prdordid, "", DateTime.MinValue, DateTime.MinValue, "", "", 1, linid, ordtyp, "", "");
                                        SqlQueryResult ssSetWordt = mSQL.ExecuteQuery(prm.SqlString, prm.GetSqlCustParameter());
                                        if (ssSetWordt.IsSuccess)
                                        {
                                            if (ssSetWordt.Table.Rows.Count > 0)
                                            {
                                                string lotno = ssSetWordt.Table.Rows[0].ItemArray[ssSetWordt.Table.Columns.IndexOf("LOTNO")].ToString().Trim();
                                                // itemid is overwritten here after the array slot
                                                // was already filled, so the product id from this
                                                // lookup does not reach hiearchy.
                                                itemid = ssSetWordt.Table.Rows[0].ItemArray[ssSetWordt.Table.Columns.IndexOf("PRODID")].ToString().Trim();
                                                // Convert.ToDateTime throws on DBNull. The outer
                                                // catch then turns that into the error text, and
                                                // rows after this one are not visited.
                                                DateTime expdat = Convert.ToDateTime(ssSetWordt.Table.Rows[0].ItemArray[ssSetWordt.Table.Columns.IndexOf("EXPDAT")], CultureInfo.InvariantCulture);

                                                hiearchy[posHiearchy, 3] = lotno;
                                                hiearchyDate[posHiearchy] = expdat;
                                            }
                                        }
                                        ssSetWordt = null;


                                    }
                                    else { }
                                }
                            }
                            else
                            {
                                // A row whose QTYUOM is not "0" is treated as a carrier: its own
                                // ITEMID and SERNO become the parent key for the next level, and
                                // the walk continues depth-first into its children.
                                Search_box_hierachy(mSQL, parPlant, itemid, serno, ref hiearchy, ref hiearchyDate, ref posHiearchy, "1", state);
                            }
                        }
                    }
                      

                }
                    
                else
                {
                    // SQL errors and exceptions are returned as text, not thrown. Recursive calls
                    // discard their result, so only a failure at the top level reaches the caller.
                    result = " check_homogene SQL error: " + ssSet.ErrorMessage;
                    ssSet = null;
                }          
            }
            catch (Exception ex)
            {
                result = "ERROR IN check_homogene: " + ex.Message;

            }
            if (level == "0" && !found)
            {
            
            }
            return result;
        }

        /// <summary>
        /// Same walk as Search_box_hierachy, but it appends XML-like markup to the string instead
        /// of filling arrays. Carriers nest their children, and boxes are leaves. There is no
        /// capacity limit, and the text is not escaped, so values containing markup characters go
        /// in as they are.
        /// </summary>
        public string Search_box_hierachy2(SqlManager mSQL,string parPlant, string parGtinNo, string parSerialNo,ref string hiearchy, ref int posHiearchy, string level, string state)
        {
            string SQLStr = string.Empty;
            bool found = false;
            string result = "OK";

            SqlQueryResult ssSet = null;
            try
            {

         
                if (!String.IsNullOrEmpty(parGtinNo)  && parGtinNo != "0")
                    SQLStr = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID=@PNTID and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID=@PNTID and W3.ITEMID=@ITEMID and W3.SERNO=@SERNO and W3.ACTIVE=1) AND ACTIVE=1";
                else
                    SQLStr = "SELECT ITEMID,SERNO,QTYUOM, CAST(QTYTRA AS int) AS QTYTRA, ORDTYP, ORDID, LINID, LINSTU FROM AWMSTUTR where PNTID=@PNTID and IDMST= (select W3.ID from AWMSTUTR as W3 where W3.PNTID=@PNTID and W3.ITEMID='' and W3.SERNO=@SERNO and W3.ACTIVE=1) AND ACTIVE=1";

                SqlParameter[] sqlParams = new SqlParameter[]
                {
                    new SqlParameter("@PNTID", (object)(parPlant ?? string.Empty)),
                    new SqlParameter("@ITEMID", (object)(parGtinNo ?? string.Empty)),
                    new SqlParameter("@SERNO", (object)(parSerialNo ?? string.Empty))
                };

                ssSet = mSQL.ExecuteQuery(SQLStr, sqlParams);
                if (ssSet.IsSuccess)
                {

                    for (int i = 0; i < ssSet.Table.Rows.Count; i++)
                    {
                      
                        found = true;

                        bool bValid = true;

                        string itemid = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("ITEMID")].ToString();
                        string linstu = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("LINSTU")].ToString().Trim();

                        string serno = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("SERNO")].ToString();
                        string qtyuom = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("QTYUOM")].ToString();
     
                        // QTYUOM maps to the carrier type code written in carrier_type. Any other
                        // value leaves the type empty and is still handled as a carrier.
                        string type = "";
                        if (qtyuom == "0") type = "Bx";
                        if (qtyuom == "1") type = "Sx";
                        if (qtyuom == "2") type = "Cx";
                        if (qtyuom == "3") type = "Px";

                        if (qtyuom == "0")
                        {
                            if (!string.IsNullOrEmpty(state))
                            {
                                if (state != linstu)
                                {
                                    bValid = false;
                                }
                            }

                            if (bValid)
                            {

                                // A box filtered out by state writes nothing at all, so the output
                                // never holds an empty box element.
                                hiearchy = hiearchy + "<box>";

                                posHiearchy = posHiearchy + 1;
                                hiearchy = hiearchy + "<box_gtin>";
                                hiearchy = hiearchy + itemid;
                                hiearchy = hiearchy + "</box_gtin>";

                                hiearchy = hiearchy + "<box_serialnumber>";
                                hiearchy = hiearchy + serno;
                                hiearchy = hiearchy + "</box_serialnumber>";

                                string ordid = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("ORDID")].ToString().Trim();
                                string ordtyp = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("ORDTYP")].ToString().Trim();
                                string linid = ssSet.Table.Rows[i].ItemArray[ssSet.Table.Columns.IndexOf("LINID")].ToString().Trim();
                                string prdordid = string.Empty;

                                if (!(string.IsNullOrEmpty(ordid)) && !(string.IsNullOrEmpty(ordtyp)) && !(string.IsNullOrEmpty(linid)))
                                {
                                    if (ordid.LastIndexOf('_') > -1)
                                    {
                                        prdordid = ordid.Substring(0, ordid.LastIndexOf('_'));
                                    }
                                    else prdordid = ordid;

                                    SqlParam prm = GetFDCWORDT(parPlant, "", prdordid, "", DateTime.MinValue, DateTime.MinValue, "", "", 1, linid, ordtyp, "", "");
                                    SqlQueryResult ssSetWordt = mSQL.ExecuteQuery(prm.SqlString, prm.GetSqlCustParameter());
                                    if (ssSetWordt.IsSuccess)
                                    {
                                        if (ssSetWordt.Table.Rows.Count > 0)
                                        {
                                            string lotno = ssSetWordt.Table.Rows[0].ItemArray[ssSetWordt.Table.Columns.IndexOf("LOTNO")].ToString().Trim();
                                            itemid = ssSetWordt.Table.Rows[0].ItemArray[ssSetWordt.Table.Columns.IndexOf("PRODID")].ToString().Trim();
                                            DateTime expdat = Convert.ToDateTime(ssSetWordt.Table.Rows[0].ItemArray[ssSetWordt.Table.Columns.IndexOf("EXPDAT")], CultureInfo.InvariantCulture);

                                            hiearchy = hiearchy + "<box_lot>";
                                            hiearchy = hiearchy + lotno;
                                            hiearchy = hiearchy + "</box_lot>";

                                            hiearchy = hiearchy + "<box_expiredate>";
                                            // The expiry date is written as two-digit year, month,
                                            // day. Example: 5 March 2027 becomes "270305".
                                            hiearchy = hiearchy + expdat.ToString("yyMMdd");
                                            hiearchy = hiearchy + "</box_expiredate>";
                                        }
                                    }
                                    ssSetWordt = null;
                                }
                                else { }

                                hiearchy = hiearchy + "</box>";
                            }                             
                        }
                        else
                        {
                            // The opening tag is written before recursing, so an error deeper down
                            // still leaves a closed carrier element, but the list of children is
                            // partial.
                            hiearchy = hiearchy + "<carrier>";
                            hiearchy = hiearchy + "<carrier_type>";
                            hiearchy = hiearchy + type;
                            hiearchy = hiearchy + "</carrier_type>";
                            // The carrier_gtin element is left out when the item id is empty or
                            // "0". This matches the test that picks the empty-ITEMID query in the
                            // recursive call.
                            if (!(string.IsNullOrEmpty(itemid)) && itemid != "0")
                            {
                                hiearchy = hiearchy + "<carrier_gtin>";
                                hiearchy = hiearchy + itemid;
                                hiearchy = hiearchy + "</carrier_gtin>";
                            }
                            hiearchy = hiearchy + "<carrier_serialnumber>";
                            hiearchy = hiearchy + serno;
                            hiearchy = hiearchy + "</carrier_serialnumber>";
                            // Children are appended between the carrier's serial number and its
                            // closing tag, which gives the nesting of the text.
                            Search_box_hierachy2(mSQL,parPlant, itemid, serno, ref hiearchy, ref posHiearchy, "1", state);
                            hiearchy = hiearchy + "</carrier>";
                        }
                    }      
                }           
                else
                {
                    result = " check_homogene SQL error: " + ssSet.ErrorMessage;
                    ssSet = null;
                }  
            }
            catch (Exception ex)
            {
                result = "ERROR IN check_homogene: " + ex.Message;

            }
            if (level == "0" && !found)
            {

            }
            return result;
        }

        #endregion
    }
}
