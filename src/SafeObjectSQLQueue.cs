/*
 * Keeps a generic queue's items as rows in a SQL Server database, keyed by an engine GUID and a
 * queue name, instead of in memory. Each operation takes the inherited _SyncRoot lock and then the
 * static _ConnSync lock, makes sure the shared connection is open with CheckConnection, and runs
 * one pre-built stored-procedure command inside its own transaction. Items are converted to bytes
 * with CompactFormatter on the way in and converted back on the way out, so T must be something
 * that formatter can handle. The constructor sets up the shared connection string and the command
 * objects. The finalizer closes the shared connection once its instance counter falls back to
 * zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using CompactFormatter;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Overrides every queue operation of the base class so that it calls a stored procedure; only
    /// reads of the inherited _SyncRoot, m_MaxQueueLength and _ItemQueuedEvent tie it to the
    /// in-memory base.
    /// </summary>
    public class SafeObjectSQLQueue<T> : SafeObjectQueue<T>, IDisposable
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so all
        /// SafeObjectSQLQueue&lt;string&gt; instances share this connection, while
        /// SafeObjectSQLQueue&lt;int&gt; instances have their own; CheckConnection may replace it
        /// at any time.
        /// </summary>
        private static SqlConnection _Conn;
        /// <summary>
        /// Guards _Conn and every use of the shared commands on it; it is always taken after
        /// _SyncRoot, and CheckConnection re-enters it because Monitor locks are reentrant.
        /// </summary>
        private static object _ConnSync = new object();

        /// <summary>
        /// Set only by the first constructor that finds it empty, so later instances of the same T
        /// keep the first string and their own connectionString argument is ignored.
        /// </summary>
        private static string _ConnectionString;
        /// <summary>
        /// Counts live instances of this closed type; incremented in the constructor and
        /// decremented in the finalizer, which closes _Conn when it reaches zero.
        /// </summary>
        private static int _ConnCounter = 0;

        /// <summary>
        /// Each command is created once per instance and reused: every call reassigns its
        /// Connection and Transaction, because _Conn may have been replaced since the last call.
        /// </summary>
        private SqlCommand _ClearCmd;
        private SqlCommand _DequeueCmd;
        private SqlCommand _EnqueueCmd;
        private SqlCommand _EnqueueTopCmd;
        private SqlCommand _GetCountCmd;
        private SqlCommand _PeekCmd;
        private SqlCommand _PeekAllCmd;

        /// <summary>
        /// Together with _QueueID, this is passed to every stored procedure to select this queue's
        /// rows, so two instances with the same pair share one stored queue.
        /// </summary>
        private Guid _EngineID;
        private string _QueueID;

        /// <summary>
        /// Uses a default limit of 10000 items.
        /// </summary>
        public SafeObjectSQLQueue(Guid engineID, string queueID,
            string connectionString) : this(engineID, queueID, 10000, connectionString)
        {
        }

        /// <summary>
        /// Throws ArcException if the first instance of this T cannot open a test connection; later
        /// instances skip that test.
        /// </summary>
        public SafeObjectSQLQueue(Guid engineID, string queueID,
            int maxQueueLength, string connectionString)
            : base(maxQueueLength)
        {
            // The count rises before any check that can throw, so a failed construction still
            // counts toward the instances the finalizer later decrements.
            Interlocked.Increment(ref _ConnCounter);
            this._EngineID = engineID;
            this._QueueID = queueID;
            // Only the first instance with a non-empty connection string, or the first after the
            // string became empty, stores it and tests it right away, so a bad string fails here
            // rather than in a later queue operation.
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                _ConnectionString = connectionString;
                TestConnection();
            }
            //Allocate command objects
            InitCommand();
        }

        /// <summary>
        /// Runs on the finalizer thread; when the last counted instance is collected, the static
        /// connection is closed and set to null, and the next CheckConnection builds a new one.
        /// </summary>
        ~SafeObjectSQLQueue()
        {
            Interlocked.Decrement(ref _ConnCounter);
            if (object.Equals(_ConnCounter, 0)) CloseConnection();
        }

        /// <summary>
        /// Asks the database for the row count on every read, so each loop test in Enqueue and
        /// EnqueueTop costs one round trip.
        /// </summary>
        public override int Count
        {
            get
            {
                // Stays 0 whenever anything fails, including an unreachable server after
                // CheckConnection's retries, because the outer catch swallows every exception.
                Int32 Result = 0;
                try
                {
                    //get the count from SQL Server
                    CheckConnection();
                    // If BeginTransaction fails, for example because the connection dropped,
                    // CheckConnection reopens it and the second try's exception goes on to the
                    // outer catch.
                    lock (_ConnSync)
                    {
                        SqlTransaction trans;
                        try
                        {
                            trans = _Conn.BeginTransaction();
                        }
                        catch (Exception)
                        {
                            CheckConnection();
                            trans = _Conn.BeginTransaction();
                        }
                        try
                        {
                            _GetCountCmd.Transaction = trans;
                            _GetCountCmd.Connection = _Conn;
                            _GetCountCmd.Parameters["@engineID"].Value = _EngineID;
                            _GetCountCmd.Parameters["@queueID"].Value = _QueueID;
                            // The output parameter is reset so a value from an earlier call cannot
                            // be read back if the procedure does not set it.
                            _GetCountCmd.Parameters["@count"].Value = 0;
                            _GetCountCmd.ExecuteNonQuery();
                            trans.Commit();
                            // If @count comes back as DBNull, this cast throws after the commit;
                            // the catch then rolls back and the getter returns 0.
                            Result = (Int32)_GetCountCmd.Parameters["@count"].Value;
                        }
                        catch
                        {
                            trans.Rollback();
                        }
                        _GetCountCmd.Transaction = null;
                    }
                }
                catch
                {
                }
                // Callers cannot tell an empty queue from a failed query: both give 0.
                return Result;
            }
        }

        /// <summary>
        /// Appends one serialized item. Unlike Dequeue, Peek and Clear, any database or
        /// serialization error is rethrown after rollback.
        /// </summary>
        public override void Enqueue(T item)
        {
            lock (_SyncRoot)
            {
                // make room in the queue
                while (!(Count < this.m_MaxQueueLength))
                {
                    // Makes room one item at a time: with a limit of 10000 and a Count of 10000,
                    // one Dequeue brings it to 9999 and the loop ends. If a Dequeue removes
                    // nothing, the count does not drop and the method throws rather than looping
                    // forever. A failing Count returns 0, which skips the loop.
                    int before = Count;
                    Dequeue();
                    if (!(Count < before)) throw new InvalidOperationException("SQL Server Queues : Unable to make room in the queue.");
                }
                CheckConnection();
                lock (_ConnSync)
                {
                    SqlTransaction trans;
                    try
                    {
                        trans = _Conn.BeginTransaction();
                    }
                    catch (Exception)
                    {
                        CheckConnection();
                        trans = _Conn.BeginTransaction();
                    }
                    try
                    {
                        // Serialization runs inside the try, so an item CompactFormatter cannot
                        // handle rolls back the empty transaction and the exception reaches the
                        // caller.
                        MemoryStream ms = new MemoryStream();
                        CompactFormatter.CompactFormatter bf = new CompactFormatter.CompactFormatter();
                        bf.Serialize(ms, item);
                        ms.Seek(0, SeekOrigin.Begin);
                        byte[] data = ms.ToArray();
                        _EnqueueCmd.Transaction = trans;
                        _EnqueueCmd.Connection = _Conn;
                        _EnqueueCmd.Parameters["@engineID"].Value = _EngineID;
                        _EnqueueCmd.Parameters["@queueID"].Value = _QueueID;
                        _EnqueueCmd.Parameters["@data"].Value = data;
                        // The parameter is declared as VarBinary with size -1, and this call sets
                        // its size to the exact byte count of each item.
                        _EnqueueCmd.Parameters["@data"].Size = data.Length;
                        _EnqueueCmd.ExecuteNonQuery();
                        trans.Commit();
                        // Signals waiters only after the commit, so a woken consumer's Dequeue can
                        // see the row.
                        _ItemQueuedEvent.Set();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so on failure the line that clears Transaction
                        // is skipped and the command keeps it until the next call reassigns it.
                        trans.Rollback();
                        throw;
                    }
                    _EnqueueCmd.Transaction = null;
                }
            }
        }


        /// <summary>
        /// Same steps as Enqueue, including the make-room loop and rethrowing on failure, but calls
        /// Queue_EnqueueTop, which places the item wherever that procedure chooses.
        /// </summary>
        public override void EnqueueTop(T item)
        {
            lock (_SyncRoot)
            {
                // make room in the queue
                while (!(Count < this.m_MaxQueueLength))
                {
                    int before = Count;
                    Dequeue();
                    if (!(Count < before)) throw new InvalidOperationException("SQL Server Queues : Unable to make room in the queue.");
                }
                CheckConnection();
                lock (_ConnSync)
                {
                    SqlTransaction trans;
                    try
                    {
                        trans = _Conn.BeginTransaction();
                    }
                    catch (Exception)
                    {
                        CheckConnection();
                        trans = _Conn.BeginTransaction();
                    }
                    try
                    {
                        MemoryStream ms = new MemoryStream();
                        CompactFormatter.CompactFormatter bf = new CompactFormatter.CompactFormatter();
                        bf.Serialize(ms, item);
                        ms.Seek(0, SeekOrigin.Begin);
                        byte[] data = ms.ToArray();
                        _EnqueueTopCmd.Transaction = trans;
                        _EnqueueTopCmd.Connection = _Conn;
                        _EnqueueTopCmd.Parameters["@engineID"].Value = _EngineID;
                        _EnqueueTopCmd.Parameters["@queueID"].Value = _QueueID;
                        _EnqueueTopCmd.Parameters["@data"].Value = data;
                        _EnqueueTopCmd.Parameters["@data"].Size = data.Length;
                        _EnqueueTopCmd.ExecuteNonQuery();
                        trans.Commit();
                        _ItemQueuedEvent.Set();
                    }
                    catch
                    {
                        trans.Rollback();
                        throw;
                    }
                    _EnqueueTopCmd.Transaction = null;
                }
            }
        }


        public override T Dequeue()
        {
            // For reference types the default is null, so a stored null item and a failed or empty
            // dequeue look the same to callers.
            T Result = default(T);
            lock (_SyncRoot)
            {
                CheckConnection();
                lock (_ConnSync)
                {
                    SqlTransaction trans;
                    try
                    {
                        trans = _Conn.BeginTransaction();
                    }
                    catch (Exception)
                    {
                        CheckConnection();
                        trans = _Conn.BeginTransaction();
                    }
                    try
                    {
                        _DequeueCmd.Transaction = trans;
                        _DequeueCmd.Connection = _Conn;
                        _DequeueCmd.Parameters["@engineID"].Value = _EngineID;
                        _DequeueCmd.Parameters["@queueID"].Value = _QueueID;
                        // Clears the output value so a failed call cannot reuse bytes from an
                        // earlier call.
                        _DequeueCmd.Parameters["@data"].Value = DBNull.Value;
                        _DequeueCmd.ExecuteNonQuery();
                        MemoryStream ms = new MemoryStream();
                        // A DBNull output makes this cast throw InvalidCastException, which goes
                        // to the catch below.
                        byte[] buf = (byte[])_DequeueCmd.Parameters["@data"].Value;
                        ms.Write(buf, 0, buf.Length);
                        ms.Seek(0, SeekOrigin.Begin);
                        CompactFormatter.CompactFormatter bf = new CompactFormatter.CompactFormatter();
                        Result = (T)bf.Deserialize(ms);
                        // Commits only after the bytes deserialize, so an item that cannot be
                        // turned back into T is rolled back instead of being dropped.
                        trans.Commit();
                    }
                    catch
                    {
                        // Errors are swallowed here, which is what lets Enqueue's make-room loop
                        // detect failure only by comparing counts.
                        trans.Rollback();
                    }
                    _DequeueCmd.Transaction = null;
                }
            }
            return Result;
        }


        /// <summary>
        /// Works like Dequeue but calls Queue_Peek. It returns default(T) for an empty queue or any
        /// error, and commits only a read.
        /// </summary>
        public override T Peek()
        {
            T Result = default(T);
            lock (_SyncRoot)
            {
                CheckConnection();
                lock (_ConnSync)
                {
                    SqlTransaction trans;
                    try
                    {
                        trans = _Conn.BeginTransaction();
                    }
                    catch (Exception)
                    {
                        CheckConnection();
                        trans = _Conn.BeginTransaction();
                    }
                    try
                    {
                        _PeekCmd.Transaction = trans;
                        _PeekCmd.Connection = _Conn;
                        _PeekCmd.Parameters["@engineID"].Value = _EngineID;
                        _PeekCmd.Parameters["@queueID"].Value = _QueueID;
                        _PeekCmd.Parameters["@data"].Value = DBNull.Value;
                        _PeekCmd.ExecuteNonQuery();
                        MemoryStream ms = new MemoryStream();
                        byte[] buf = (byte[])_PeekCmd.Parameters["@data"].Value;
                        ms.Write(buf, 0, buf.Length);
                        ms.Seek(0, SeekOrigin.Begin);
                        CompactFormatter.CompactFormatter bf = new CompactFormatter.CompactFormatter();
                        Result = (T)bf.Deserialize(ms);
                        trans.Commit();
                    }
                    catch
                    {
                        trans.Rollback();
                    }
                    _PeekCmd.Transaction = null;
                }
            }
            return Result;
        }


        /// <summary>
        /// Returns every item in the order the procedure's result rows give them, an empty array
        /// when there are none, and null when any step fails.
        /// </summary>
        public override T[] PeekAll()
        {
            T[] Result = null;
            SqlDataReader reader = null;
            lock (_SyncRoot)
            {
                CheckConnection();
                lock (_ConnSync)
                {
                    SqlTransaction trans;
                    try
                    {
                        trans = _Conn.BeginTransaction();
                    }
                    catch (Exception)
                    {
                        CheckConnection();
                        trans = _Conn.BeginTransaction();
                    }
                    try
                    {
                        _PeekAllCmd.Transaction = trans;
                        _PeekAllCmd.Connection = _Conn;
                        _PeekAllCmd.Parameters["@engineID"].Value = _EngineID;
                        _PeekAllCmd.Parameters["@queueID"].Value = _QueueID;
                        // The reader holds the connection until it is closed, so it is closed
                        // before Commit and in the catch; the connection cannot commit or run
                        // another command while a reader is still open on it.
                        reader = _PeekAllCmd.ExecuteReader();
                        if (reader != null)
                        {
                            List<T> list = new List<T>();
                            while (reader.Read())
                            {
                                MemoryStream ms = new MemoryStream();
                                byte[] buf = (byte[])reader[0];
                                ms.Write(buf, 0, buf.Length);
                                ms.Seek(0, SeekOrigin.Begin);
                                CompactFormatter.CompactFormatter bf = new CompactFormatter.CompactFormatter();
                                list.Add((T)bf.Deserialize(ms));
                            }
                            // Each row's first column must hold one serialized item; a row that
                            // fails to deserialize aborts the whole call and gives null.
                            reader.Close();
                            Result = list.ToArray();
                        }
                        trans.Commit();
                    }
                    catch
                    {
                        if (reader != null) reader.Close();
                        trans.Rollback();
                    }
                    _PeekAllCmd.Transaction = null;
                }
            }
            return Result;
        }


        /// <summary>
        /// Removes every row for this engine and queue name in one transaction. Failures are rolled
        /// back and swallowed, so the caller is not told when a clear did not happen.
        /// </summary>
        public override void Clear()
        {
            lock (_SyncRoot)
            {
                CheckConnection();
                lock (_ConnSync)
                {
                    SqlTransaction trans;
                    try
                    {
                        trans = _Conn.BeginTransaction();
                    }
                    catch (Exception)
                    {
                        CheckConnection();
                        trans = _Conn.BeginTransaction();
                    }
                    try
                    {
                        _ClearCmd.Transaction = trans;
                        _ClearCmd.Connection = _Conn;
                        _ClearCmd.Parameters["@engineID"].Value = _EngineID;
                        _ClearCmd.Parameters["@queueID"].Value = _QueueID;
                        _ClearCmd.ExecuteNonQuery();
                        trans.Commit();
                    }
                    catch
                    {
                        trans.Rollback();
                    }
                    _ClearCmd.Transaction = null;
                }
            }
        }

        /// <summary>
        /// Builds all seven commands without a connection; each parameter name here must match the
        /// names the operation methods set and the stored procedures declare.
        /// </summary>
        protected void InitCommand()
        {
            _ClearCmd = new SqlCommand();
            _ClearCmd.CommandText = "dbo.Queue_Clear";
            _ClearCmd.CommandType = CommandType.StoredProcedure;
            // The return-value parameter is declared on every command, but nothing reads it.
            _ClearCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            _ClearCmd.Parameters.Add(new SqlParameter("@engineID", SqlDbType.UniqueIdentifier, 16, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _ClearCmd.Parameters.Add(new SqlParameter("@queueID", SqlDbType.VarChar, 130, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));

            _DequeueCmd = new SqlCommand();
            _DequeueCmd.CommandText = "dbo.Queue_Dequeue";
            _DequeueCmd.CommandType = CommandType.StoredProcedure;
            _DequeueCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            _DequeueCmd.Parameters.Add(new SqlParameter("@engineID", SqlDbType.UniqueIdentifier, 16, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _DequeueCmd.Parameters.Add(new SqlParameter("@queueID", SqlDbType.VarChar, 130, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // Output parameters use VarBinary with size -1, which allows a result of any length;
            // Dequeue and Peek read it after ExecuteNonQuery.
            _DequeueCmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarBinary, -1, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            _EnqueueCmd = new SqlCommand();
            _EnqueueCmd.CommandText = "dbo.Queue_Enqueue";
            _EnqueueCmd.CommandType = CommandType.StoredProcedure;
            _EnqueueCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            _EnqueueCmd.Parameters.Add(new SqlParameter("@engineID", SqlDbType.UniqueIdentifier, 16, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _EnqueueCmd.Parameters.Add(new SqlParameter("@queueID", SqlDbType.VarChar, 130, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _EnqueueCmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarBinary, -1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));

            _EnqueueTopCmd = new SqlCommand();
            _EnqueueTopCmd.CommandText = "dbo.Queue_EnqueueTop";
            _EnqueueTopCmd.CommandType = CommandType.StoredProcedure;
            _EnqueueTopCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            _EnqueueTopCmd.Parameters.Add(new SqlParameter("@engineID", SqlDbType.UniqueIdentifier, 16, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _EnqueueTopCmd.Parameters.Add(new SqlParameter("@queueID", SqlDbType.VarChar, 130, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _EnqueueTopCmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarBinary, -1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));

            _GetCountCmd = new SqlCommand();
            _GetCountCmd.CommandText = "dbo.Queue_GetCount";
            _GetCountCmd.CommandType = CommandType.StoredProcedure;
            _GetCountCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            _GetCountCmd.Parameters.Add(new SqlParameter("@engineID", SqlDbType.UniqueIdentifier, 16, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _GetCountCmd.Parameters.Add(new SqlParameter("@queueID", SqlDbType.VarChar, 130, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // Count reads this output parameter and casts it to Int32.
            _GetCountCmd.Parameters.Add(new SqlParameter("@count", SqlDbType.Int, 4, ParameterDirection.Output, true, 10, 0, null, DataRowVersion.Current, null));

            _PeekCmd = new SqlCommand();
            _PeekCmd.CommandText = "dbo.Queue_Peek";
            _PeekCmd.CommandType = CommandType.StoredProcedure;
            _PeekCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            _PeekCmd.Parameters.Add(new SqlParameter("@engineID", SqlDbType.UniqueIdentifier, 16, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _PeekCmd.Parameters.Add(new SqlParameter("@queueID", SqlDbType.VarChar, 130, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _PeekCmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarBinary, -1, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            _PeekAllCmd = new SqlCommand();
            _PeekAllCmd.CommandText = "dbo.Queue_PeekAll";
            _PeekAllCmd.CommandType = CommandType.StoredProcedure;
            _PeekAllCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            _PeekAllCmd.Parameters.Add(new SqlParameter("@engineID", SqlDbType.UniqueIdentifier, 16, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            _PeekAllCmd.Parameters.Add(new SqlParameter("@queueID", SqlDbType.VarChar, 130, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
        }

        /// <summary>
        /// Static, so it serves all instances of this T; it leaves an open connection as it is and
        /// otherwise replaces _Conn with a new one.
        /// </summary>
        protected static void CheckConnection()
        {
            lock (_ConnSync)
            {
                // A closed, broken or null connection all lead to a fresh SqlConnection; the old
                // object is not closed here.
                if (_Conn == null || !(_Conn.State == ConnectionState.Open))
                {
                    bool ConnBool = true;
                    int i = 0;
                    while (ConnBool)
                    {
                        try
                        {
                            _Conn = new SqlConnection(_ConnectionString);
                            _Conn.Open();
                            ConnBool = false;
                        }
                        catch (Exception ex)
                        {
                            // The counter starts at 0, so after failures 1 to 5 it sleeps, and the
                            // sixth failed attempt throws, wrapping the last error.
                            if (++i > 5) throw new ArcException("SQL Servers Queues : Unable to connect to SQL Server.", ex);
                            // Each wait is 60 seconds and happens while _ConnSync is held, so a
                            // server that stays down blocks every queue of this T for about five
                            // minutes before ArcException reaches the caller.
                            Thread.Sleep(new TimeSpan(0, 0, 60));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens and closes a separate connection just to check the string, with no retry, so the
        /// constructor fails right away.
        /// </summary>
        protected void TestConnection()
        {
            try
            {
                SqlConnection conn = new SqlConnection(_ConnectionString);
                conn.Open();
                conn.Close();
            }
            catch (Exception ex)
            {
                throw new ArcException("SQL Server Queues : Unable to connect to SQL Server.", ex);
            }
        }

        /// <summary>
        /// Errors from Close are ignored, and the finally nulls _Conn either way, so the next
        /// CheckConnection always builds a new connection.
        /// </summary>
        protected void CloseConnection()
        {
            lock (_ConnSync)
            {
                if (_Conn != null)
                {
                    try
                    {
                        try
                        {
                            _Conn.Close();
                        }
                        catch { }
                    }
                    finally
                    {
                        // Done in finally so that _Conn is set to null even when closing fails.
                        _Conn = null;
                    }
                }
            }
        }


        /// <summary>
        /// Disposes only this instance's commands; the shared static connection is left open for
        /// other instances, and the base class then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ClearCmd != null) _ClearCmd.Dispose();
                if (_DequeueCmd != null) _DequeueCmd.Dispose();
                if (_EnqueueCmd != null) _EnqueueCmd.Dispose();
                if (_EnqueueTopCmd != null) _EnqueueTopCmd.Dispose();
                if (_GetCountCmd != null) _GetCountCmd.Dispose();
                if (_PeekAllCmd != null) _PeekAllCmd.Dispose();
                if (_PeekCmd != null) _PeekCmd.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Suppressing finalization means a disposed instance never runs the finalizer's decrement
        /// of _ConnCounter.
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
