/*
 * Writes audit records to SQL Server by calling four stored procedures: a general audit entry with
 * a serialized payload, an audit entry with an explicit timestamp, an OCS order-message entry and
 * an EUHUB event entry. Every instance shares one static connection string, one static
 * SqlConnection and one lock, while each instance owns its own prepared SqlCommand objects. The
 * first instance created with a connection string fixes that string for the process and checks it
 * by opening a throwaway connection. Each log call takes the shared lock, makes sure the shared
 * connection is open, runs its command inside a transaction, and returns false instead of throwing
 * on failure. Instances are counted, and disposing the last one closes the shared connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using CompactFormatter;
using System.IO;
using System.Diagnostics;


namespace EVTAVAN.ARC.Engine
{
	public class ARCAuditLog : IDisposable
	{
        /// <summary>
        /// Only Log checks this flag. The other three log methods write even when auditing is
        /// disabled.
        /// </summary>
        private bool _AuditEnabled = true;

        public bool AuditEnabled
        {
            get { return this._AuditEnabled; }
            set { this._AuditEnabled = value; }
        }

		/// <summary>
		/// Set only once, by the first constructor that finds it empty. Later constructors with a
		/// different string do not replace it, so every instance uses the first string.
		/// </summary>
		private static String _ConnectionString;
        /// <summary>
        /// Guards the shared connection and the commands' Transaction and Connection properties.
        /// CheckConnection and CloseConnection lock it again inside callers that already hold it,
        /// which works because Monitor locks are re-entrant.
        /// </summary>
        private static object _ConnectionSync = new object();
		private static SqlConnection _Connection;
		/// <summary>
		/// Counts live instances built with a connection string. Dispose decrements it and closes
		/// the shared connection when it reaches zero.
		/// </summary>
		private static int _ConnectionCounter;
		private SqlCommand _LogInsertCmd;
	    private SqlCommand _LogInsertCmdAll;
	    private SqlCommand _LogOCSInsertCmd;
	    private SqlCommand _LogEUHUBInsertCmd;
		
		/// <summary>
		/// Counts the instance first, so the count matches the decrement in Dispose. Only the first
		/// caller stores and tests the connection string, and TestConnection throws ArcException if
		/// it cannot open. Then this instance's commands are built.
		/// </summary>
		public ARCAuditLog(String connectionString) 
		{
			Interlocked.Increment(ref _ConnectionCounter);
            if (String.IsNullOrEmpty(_ConnectionString)) {
                _ConnectionString = connectionString;
                TestConnection();
            }
			InitCommand();
		}
        /// <summary>
        /// Leaves the commands unbuilt and does not add to the instance count, so the log methods
        /// need a constructed command before they can write.
        /// </summary>
        public ARCAuditLog()
        { }
		/// <summary>
		/// Finalizer path: it skips disposing the command but still decrements the instance count
		/// and may close the shared connection.
		/// </summary>
		~ARCAuditLog() {
			Dispose(false);
		}

        /// <summary>
        /// Writes through AuditLogTable_InsertAllField with a caller-supplied timestamp and no
        /// payload. It returns false without touching the database if no connection string has been
        /// set. A null or empty username is stored as "Anonymous".
        /// </summary>
        public bool LogAllField(String sender, String receiver, String username, String actionType, String label, DateTime timestamp)
        {
            if (String.IsNullOrEmpty(_ConnectionString))
                return false;

            if (String.IsNullOrEmpty(username))
                username = "Anonymous";
            bool ret = false;
            SqlTransaction trans = null;
            // Holding the lock for the whole call keeps other threads from swapping or closing the
            // shared connection while this command uses it.
            lock (_ConnectionSync) {
                try {
                    CheckConnection();
                    // If BeginTransaction fails, for example because the connection dropped after
                    // the first check, the connection is checked and reopened once more and the
                    // call is retried a single time. A second failure falls through to the outer
                    // catch.
                    try {
                        trans = _Connection.BeginTransaction();
                    } catch (Exception) {
                        CheckConnection();
                        trans = _Connection.BeginTransaction();
                    }
                    // The command is bound to the current shared connection on every call, because
                    // CheckConnection may have replaced the connection object since the last call.
                    this._LogInsertCmdAll.Transaction = trans;
                    this._LogInsertCmdAll.Connection = _Connection;
                    this._LogInsertCmdAll.Parameters["@Sender"].Value = sender;
                    this._LogInsertCmdAll.Parameters["@Receiver"].Value = receiver;
                    this._LogInsertCmdAll.Parameters["@User"].Value = username;
                    this._LogInsertCmdAll.Parameters["@ActionType"].Value = actionType;
                    this._LogInsertCmdAll.Parameters["@Label"].Value = label;
                    this._LogInsertCmdAll.Parameters["@Timestamp"].Value = timestamp;
                    this._LogInsertCmdAll.ExecuteNonQuery();
                    trans.Commit();
                    ret = true;
                } catch (Exception e) {
                    EventLogManager.WriteEntry("Connect Audit DB Source : " + e.Source + " Message :" + e.Message + " Type :" + e.GetType() + " Trace :" + e.StackTrace, EventLogEntryType.Error);
                    if (trans != null) {
                        try {
                            trans.Rollback();
                        } catch {
                        }
                    }
                }
                // Clearing the transaction inside the lock keeps a finished transaction from
                // staying attached to the command before the next call sets a new one.
                this._LogInsertCmdAll.Transaction = null;
            }
            return ret;
        }

        /// <summary>
        /// Same transaction and retry flow as LogAllField, but through OCSAuditLogTable_Insert. An
        /// empty messageUser becomes "Anonymous". Values longer than the declared VarChar sizes in
        /// InitCommand, such as 30 for the order id or 200 for the detail, depend on SqlClient and
        /// the procedure for how they are handled.
        /// </summary>
        public bool LogOCSFields(String ordid, String ordsplit, String plline, String messageId, String messageLevel, String messageInstance, String messageUser, String messageDetail, DateTime timestamp) {
            if (String.IsNullOrEmpty(_ConnectionString))
                return false;

            if (String.IsNullOrEmpty(messageUser))
                messageUser = "Anonymous";
            bool ret = false;
            SqlTransaction trans = null;
            lock (_ConnectionSync) {
                try {
                    CheckConnection();
                    try {
                        trans = _Connection.BeginTransaction();
                    } catch (Exception) {
                        CheckConnection();
                        trans = _Connection.BeginTransaction();
                    }
                    this._LogOCSInsertCmd.Transaction = trans;
                    this._LogOCSInsertCmd.Connection = _Connection;
                    this._LogOCSInsertCmd.Parameters["@ORDID"].Value = ordid;
                    this._LogOCSInsertCmd.Parameters["@ORDSPLIT"].Value = ordsplit;
                    this._LogOCSInsertCmd.Parameters["@PLLINE"].Value = plline;
                    this._LogOCSInsertCmd.Parameters["@MESSAGEID"].Value = messageId;
                    this._LogOCSInsertCmd.Parameters["@MESSAGELEVEL"].Value = messageLevel;
                    this._LogOCSInsertCmd.Parameters["@MESSAGEINSTANCE"].Value = messageInstance;
                    this._LogOCSInsertCmd.Parameters["@MESSAGEUSER"].Value = messageUser;
                    this._LogOCSInsertCmd.Parameters["@MESSAGEDETAIL"].Value = messageDetail;
                    this._LogOCSInsertCmd.Parameters["@TIMESTAMP"].Value = timestamp;
                    this._LogOCSInsertCmd.ExecuteNonQuery();
                    trans.Commit();
                    ret = true;
                } catch (Exception e) {
                    EventLogManager.WriteEntry("Connect Audit DB Source : " + e.Source + " Message :" + e.Message + " Type :" + e.GetType() + " Trace :" + e.StackTrace, EventLogEntryType.Error);
                    if (trans != null) {
                        try {
                            trans.Rollback();
                        } catch {
                        }
                    }
                }
                this._LogOCSInsertCmd.Transaction = null;
            }
            return ret;
        }

        /// <summary>
        /// Same transaction and retry flow through EUHUBEventLogTable_Insert. It has no user field,
        /// so no "Anonymous" default applies. The envelope body and the full message are declared
        /// with Int32.MaxValue length, so they can carry large text.
        /// </summary>
        public bool LogEUHUBFields(String pntid, String correlationid, DateTime timestamp, String envbodytype, String envbody, String fullmsg)
        {
            if (String.IsNullOrEmpty(_ConnectionString))
                return false;

            bool ret = false;
            SqlTransaction trans = null;
            lock (_ConnectionSync)
            {
                try
                {
                    CheckConnection();
                    try
                    {
                        trans = _Connection.BeginTransaction();
                    }
                    catch (Exception)
                    {
                        CheckConnection();
                        trans = _Connection.BeginTransaction();
                    }
                    this._LogEUHUBInsertCmd.Transaction = trans;
                    this._LogEUHUBInsertCmd.Connection = _Connection;
                    this._LogEUHUBInsertCmd.Parameters["@PNTID"].Value = pntid;
                    this._LogEUHUBInsertCmd.Parameters["@CORRELATIONID"].Value = correlationid;
                    this._LogEUHUBInsertCmd.Parameters["@TIMESTAMP"].Value = timestamp;
                    this._LogEUHUBInsertCmd.Parameters["@ENVBODYTYPE"].Value = envbodytype;
                    this._LogEUHUBInsertCmd.Parameters["@ENVBODY"].Value = envbody;
                    this._LogEUHUBInsertCmd.Parameters["@FULLMSG"].Value = fullmsg;
                    // Every row written by this method gets REQRES set to 0. The method offers no
                    // way to pass another value.
                    this._LogEUHUBInsertCmd.Parameters["@REQRES"].Value = 0;
                    this._LogEUHUBInsertCmd.ExecuteNonQuery();
                    trans.Commit();
                    ret = true;
                }
                catch (Exception e)
                {
                    EventLogManager.WriteEntry("Connect Audit DB Source : " + e.Source + " Message :" + e.Message + " Type :" + e.GetType() + " Trace :" + e.StackTrace, EventLogEntryType.Error);
                    if (trans != null)
                    {
                        try
                        {
                            trans.Rollback();
                        }
                        catch
                        {
                        }
                    }
                }
                this._LogEUHUBInsertCmd.Transaction = null;
            }
            return ret;
        }

		public bool Log(String sender, String receiver, String username, String actionType, String label, Object data)
		{
            if (!this._AuditEnabled)
                return false;
            if (String.IsNullOrEmpty(_ConnectionString))
                return false;

            if (String.IsNullOrEmpty(username))
                username = "Anonymous";
            bool ret = false;
			SqlTransaction trans = null;
			lock (_ConnectionSync) {
				try {
					CheckConnection();          
					try {
						trans = _Connection.BeginTransaction();
					} catch (Exception) {
						CheckConnection();
						trans = _Connection.BeginTransaction();
					}
                    // Serialization happens inside the try and under the lock, after the
                    // transaction has begun. If the object cannot be serialized, the outer catch
                    // rolls back the empty transaction and the method returns false.
                    MemoryStream ms = new MemoryStream();
                    CompactFormatter.CompactFormatter cf = new CompactFormatter.CompactFormatter();
                    cf.Serialize(ms, data);
                    // The seek does not affect the result, because MemoryStream.ToArray copies the
                    // whole buffer regardless of position.
                    ms.Seek(0, SeekOrigin.Begin);
                    byte[] buffer = ms.ToArray();
					this._LogInsertCmd.Transaction = trans;
					this._LogInsertCmd.Connection = _Connection;
					this._LogInsertCmd.Parameters["@Sender"].Value = sender;
					this._LogInsertCmd.Parameters["@Receiver"].Value = receiver;
					this._LogInsertCmd.Parameters["@User"].Value = username;
					this._LogInsertCmd.Parameters["@ActionType"].Value = actionType;
					this._LogInsertCmd.Parameters["@Label"].Value = label;
					this._LogInsertCmd.Parameters["@Data"].Value = buffer;
					// Setting Size to the exact byte count makes the whole payload be sent, even
					// though the parameter was declared with size -1 (max).
					this._LogInsertCmd.Parameters["@Data"].Size = buffer.Length;
					this._LogInsertCmd.ExecuteNonQuery();
					trans.Commit();
                    ret = true;
				} catch (Exception e) {
					EventLogManager.WriteEntry("Connect Audit DB Source : " + e.Source + " Message :" + e.Message + " Type :" + e.GetType() + " Trace :" + e.StackTrace, EventLogEntryType.Error);
					if (trans != null) {
						try {
							trans.Rollback();
						} catch {
						}
					}
				}
				this._LogInsertCmd.Transaction = null;
			}
			return ret;
		}

		protected void InitCommand() {
			if (this._LogInsertCmd == null) {
				this._LogInsertCmd = new SqlCommand();
				this._LogInsertCmd.CommandText = "dbo.AuditLogTable_Insert";
				this._LogInsertCmd.CommandType = CommandType.StoredProcedure;
				this._LogInsertCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
				this._LogInsertCmd.Parameters.Add(new SqlParameter("@Sender", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
				this._LogInsertCmd.Parameters.Add(new SqlParameter("@Receiver", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
				// User is limited to 10 characters, while sender, receiver and action type allow
				// 50.
				this._LogInsertCmd.Parameters.Add(new SqlParameter("@User", SqlDbType.VarChar, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
				this._LogInsertCmd.Parameters.Add(new SqlParameter("@ActionType", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
				this._LogInsertCmd.Parameters.Add(new SqlParameter("@Label", SqlDbType.NVarChar, 4000, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
				this._LogInsertCmd.Parameters.Add(new SqlParameter("@Data", SqlDbType.VarBinary, -1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
			}
		    if (this._LogInsertCmdAll == null) {
		        this._LogInsertCmdAll = new SqlCommand();
		        this._LogInsertCmdAll.CommandText = "dbo.AuditLogTable_InsertAllField";
		        this._LogInsertCmdAll.CommandType = CommandType.StoredProcedure;                
                this._LogInsertCmdAll.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
		        this._LogInsertCmdAll.Parameters.Add(new SqlParameter("@Sender", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogInsertCmdAll.Parameters.Add(new SqlParameter("@Receiver", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogInsertCmdAll.Parameters.Add(new SqlParameter("@User", SqlDbType.VarChar, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogInsertCmdAll.Parameters.Add(new SqlParameter("@ActionType", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogInsertCmdAll.Parameters.Add(new SqlParameter("@Label", SqlDbType.NVarChar, 4000, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                // Size -1 is passed for the DateTime parameters. For a fixed-size type like
                // DateTime the size does not limit the value.
                this._LogInsertCmdAll.Parameters.Add(new SqlParameter("@Timestamp", SqlDbType.DateTime, -1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
		    }
            if (this._LogOCSInsertCmd == null) {
                this._LogOCSInsertCmd = new SqlCommand();
                this._LogOCSInsertCmd.CommandText = "dbo.OCSAuditLogTable_Insert";
                this._LogOCSInsertCmd.CommandType = CommandType.StoredProcedure;
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 30, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 30, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@PLLINE", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@MESSAGEID", SqlDbType.VarChar, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@MESSAGELEVEL", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@MESSAGEINSTANCE", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@MESSAGEUSER", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@MESSAGEDETAIL", SqlDbType.VarChar, 200, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogOCSInsertCmd.Parameters.Add(new SqlParameter("@TIMESTAMP", SqlDbType.DateTime, -1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            }
            if (this._LogEUHUBInsertCmd == null)
            {
                this._LogEUHUBInsertCmd = new SqlCommand();
                this._LogEUHUBInsertCmd.CommandText = "dbo.EUHUBEventLogTable_Insert";
                this._LogEUHUBInsertCmd.CommandType = CommandType.StoredProcedure;
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@CORRELATIONID", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@TIMESTAMP", SqlDbType.DateTime, -1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@ENVBODYTYPE", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@ENVBODY", SqlDbType.VarChar, Int32.MaxValue, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@FULLMSG", SqlDbType.VarChar, Int32.MaxValue, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
                this._LogEUHUBInsertCmd.Parameters.Add(new SqlParameter("@REQRES", SqlDbType.SmallInt, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            }
		}

		/// <summary>
		/// Reuses the shared connection while it reports Open. Otherwise it creates a fresh
		/// SqlConnection and retries the open with a 60-second sleep between failures. Worked
		/// count: a failed attempt raises tries to 1 and sleeps, and so on, until the sixth failure
		/// makes tries 6, which exceeds 5 and throws ArcException. That is six attempts and five
		/// sleeps, about five minutes during which the shared lock stays held and every other log
		/// call waits.
		/// </summary>
		protected static void CheckConnection()
		{
			lock (_ConnectionSync) {
				if (_Connection == null || _Connection.State != ConnectionState.Open) {
					bool retry = true;
					int tries = 0;
					while (retry) {
						try {
							_Connection = new SqlConnection(_ConnectionString);
							_Connection.Open();
							retry = false;
						} catch (Exception ex) {
							if (++tries > 5) 
								throw new ArcException("SQL Audit Log: Unable to connect to SQL Server.", ex);
							System.Threading.Thread.Sleep(new TimeSpan(0, 0, 60));
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens and closes a separate connection only to prove the connection string works. It
		/// does not touch the shared connection, and it wraps any failure in ArcException.
		/// </summary>
		protected static void TestConnection() {
			try {
				SqlConnection cn = new SqlConnection(_ConnectionString);
				cn.Open();
				cn.Close();
			} catch (Exception e) {
				throw new ArcException("SQL Audit Log: Unable to connect to SQL Server.", e);
			}
		}

		/// <summary>
		/// The finally block sets the field to null even if Close throws, so the next
		/// CheckConnection creates a new connection instead of reusing a broken one.
		/// </summary>
		protected static void CloseConnection() {
			lock (_ConnectionSync) {
				if (_Connection != null) {
					try {
						_Connection.Close();
					} catch {
					} finally {
						_Connection = null;
					}
				}
			}
		}
		
		/// <summary>
		/// Suppresses finalization so the instance count is decremented only once, through this
		/// explicit path.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Makes Dispose idempotent, so repeated calls do not decrement the shared instance count
		/// again.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// When disposing is true, it releases only the general log command among the four
		/// commands. Both the explicit path and the finalizer path decrement the instance count,
		/// and the instance that brings it to zero closes the shared connection for all users.
		/// </summary>
		private void Dispose(bool disposing) {
			if ( !this.disposed ) {
				if ( disposing ) {
					if (_LogInsertCmd != null)
						_LogInsertCmd.Dispose();
				}
				Interlocked.Decrement(ref _ConnectionCounter);
				if ( _ConnectionCounter == 0 )
					CloseConnection();
				this.disposed = true;
			}
		}
	}
}
