/*
 * Wraps SQL Server stored procedures for packing and serial-number handling as instance methods of
 * the partial SqlManager class, and adds two static builders for parameterised UPDATE statements.
 * Each procedure wrapper builds a fresh SqlCommand with fixed parameter definitions, takes the
 * instance lock, calls CheckConnection and runs the procedure on the shared _sqlConnection. It
 * then reads the text result from the @DATA output parameter. With no caller transaction, a
 * wrapper opens its own, commits only when @DATA equals "OK" and rolls back otherwise; a
 * caller-supplied transaction is never committed or rolled back here. The static builders only
 * return a SqlParam and never touch the connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Sql Database store procedure manager
    /// </summary>
    public partial class SqlManager : IDisposable
    {
        public string ProcReactivateUnusedSN(string parViewNumber,
            string parPntid,
            string parOrdSplit,
            string parLineID,
            string parPackLevels
            , SqlTransaction sqlTransaction)
        {
            string status = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            // The suffix is appended exactly as given, without trimming: parViewNumber "3" calls
            // dbo.ProcReactivateUnusedSN3, while null or "" calls dbo.ProcReactivateUnusedSN.
            if (string.IsNullOrEmpty(parViewNumber))
                cmd.CommandText = "dbo.ProcReactivateUnusedSN";
            else
                cmd.CommandText = "dbo.ProcReactivateUnusedSN" + parViewNumber;
            cmd.CommandType = CommandType.StoredProcedure;
            // These definitions are built before the lock is taken. The fixed sizes cap what is
            // sent: SqlClient cuts a longer string to the declared size, so a seven-character
            // plant id reaches @PNTID as six characters.
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINEID", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PACKLEVELS", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            // @DATA is the only value read back, and its text both decides commit or rollback and
            // becomes the return value.
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            // Locking the instance keeps CheckConnection, transaction handling and execution on
            // _sqlConnection together, so other calls that lock this object cannot interleave on
            // the same connection.
            lock (this)
            {
                CheckConnection();

                // Monitor locks are re-entrant, so this inner lock on the same object is granted
                // at once to the thread that already holds the outer one.
                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    // BeginTransaction sits outside the try, so if opening the transaction fails,
                    // the exception reaches the caller instead of becoming the returned status.
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();

                    try
                    {
                        // SqlClient requires a command on a connection with a pending local
                        // transaction to carry that transaction; without this assignment
                        // ExecuteNonQuery would throw.
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@ORDSPLIT"].Value = parOrdSplit;
                        cmd.Parameters["@LINEID"].Value = parLineID;
                        cmd.Parameters["@PACKLEVELS"].Value = parPackLevels;

                        cmd.Connection = _sqlConnection;
                        // Allows the procedure 120 seconds instead of the SqlCommand default of
                        // 30.
                        cmd.CommandTimeout = 120;
                        cmd.ExecuteNonQuery();

                        // An output parameter the procedure never assigns comes back as DBNull,
                        // whose ToString is an empty string, so the result counts as not OK.
                        status = cmd.Parameters["@DATA"].Value.ToString();

                        // Only a transaction opened here is finished here; with a caller's
                        // transaction a non-OK status is simply returned, and the caller decides
                        // whether to commit.
                        if (sqlTransaction == null)
                        {
                            if (status == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are returned as the exception message instead of being thrown,
                        // so callers must compare the result with "OK"; a caller-supplied
                        // transaction is left open and untouched.
                        status = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                    }

                    // Reached on every path of this method, because the catch block does not
                    // rethrow.
                    cmd.Transaction = null;
                }
            }

            return status;
        }
        public string ProcBlockUnusedSN(string parViewNumber,
            string parPntid,
            string parOrdSplit,
            string parLineID,
            string parPackLevels
            , SqlTransaction sqlTransaction)
        {
            string status = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            // parViewNumber "12" selects dbo.ProcBlockUnusedSN12; null or an empty string selects
            // the unsuffixed procedure.
            if (string.IsNullOrEmpty(parViewNumber))
                cmd.CommandText = "dbo.ProcBlockUnusedSN";
            else
                cmd.CommandText = "dbo.ProcBlockUnusedSN" + parViewNumber;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINEID", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PACKLEVELS", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            // Lock and CheckConnection follow the same order as in the reactivate call: the
            // connection is checked under the lock before any transaction is started on it.
            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    // A supplied transaction is used as is and must belong to _sqlConnection,
                    // since the command is bound to that connection below.
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();
                        
                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@ORDSPLIT"].Value = parOrdSplit;
                        cmd.Parameters["@LINEID"].Value = parLineID;
                        cmd.Parameters["@PACKLEVELS"].Value = parPackLevels;

                        cmd.Connection = _sqlConnection;
                        // Same 120-second limit as the reactivate call.
                        cmd.CommandTimeout = 120;
                        cmd.ExecuteNonQuery();

                        // The comparison with "OK" below is exact and case-sensitive, so "ok" or
                        // "OK " with a trailing space counts as failure and rolls back an owned
                        // transaction.
                        status = cmd.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            if (status == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is swallowed into the returned string; an owned transaction is
                        // rolled back, a supplied one is not.
                        status = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                    }
                    cmd.Transaction = null;
                }
            }

            return status;
        }
        public string ProcBlockUsedSN(string parViewNumber,
            string parPntid,
            string parOrdSplit,
            string parLineID,
            string parPackLevels
            , SqlTransaction sqlTransaction)
        {
            string status = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            // Same suffix rule: parViewNumber "1" calls dbo.ProcBlockUsedSN1.
            if (string.IsNullOrEmpty(parViewNumber))
                cmd.CommandText = "dbo.ProcBlockUsedSN";
            else
                cmd.CommandText = "dbo.ProcBlockUsedSN" + parViewNumber;
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINEID", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PACKLEVELS", SqlDbType.VarChar, 50, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();

                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@ORDSPLIT"].Value = parOrdSplit;
                        cmd.Parameters["@LINEID"].Value = parLineID;
                        cmd.Parameters["@PACKLEVELS"].Value = parPackLevels;

                        cmd.Connection = _sqlConnection;
                        // No CommandTimeout is set here, so the SqlCommand default of 30 seconds
                        // applies, unlike the 120 seconds in the two calls above.
                        cmd.ExecuteNonQuery();

                        status = cmd.Parameters["@DATA"].Value.ToString();

                        // With an owned transaction, status "OK" commits and any other text,
                        // including an empty one, rolls back.
                        if (sqlTransaction == null)
                        {
                            if (status == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // As in the other serial-number calls, an exception becomes the return
                        // value, and the caller's transaction, if any, stays open.
                        status = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                    }
                    cmd.Transaction = null;
                }
            }

            return status;
        }
        public string ProcChangeStatusPackandChild(string parPntid, string parItemId,
            string parSerno, string parStatus, string parFather, SqlTransaction sqlTransaction)
        {
            return ProcChangeStatusPackandChild(parPntid, parItemId, parSerno, parStatus, parFather, sqlTransaction, 0);
        }
        public string ProcChangeStatusPackandChild(string parPntid, string parItemId,
            string parSerno, string parStatus, string parFather, SqlTransaction sqlTransaction, int resetPONUMBER)
        {
            string data = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcChangeStatusPackandChild";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SERNO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@STATUS", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            // @FATHER holds one character; a longer value such as "YES" reaches the procedure as
            // "Y".
            cmd.Parameters.Add(new SqlParameter("@FATHER", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            // resetPONUMBER is passed through unchanged; the shorter overload always sends 0.
            cmd.Parameters.Add(new SqlParameter("@RESETPONUMBER", SqlDbType.Int, 1, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            
            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();


                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@SERNO"].Value = parSerno;
                        cmd.Parameters["@STATUS"].Value = parStatus;
                        cmd.Parameters["@FATHER"].Value = parFather;
                        cmd.Parameters["@RESETPONUMBER"].Value = resetPONUMBER;

                        cmd.Connection = _sqlConnection;
                        // Allows 180 seconds, the longest limit in this group, shared only with
                        // the unpack call.
                        cmd.CommandTimeout = 180;
                        cmd.ExecuteNonQuery();

                        data = cmd.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // An owned transaction commits only on exactly "OK"; any other @DATA
                            // text is returned to the caller after rollback.
                            if (data == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // After rolling back an owned transaction, the exception is rethrown, so
                        // failures reach the caller as exceptions and a returned string only ever
                        // carries the procedure's @DATA.
                        data = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                        throw;
                    }
                    // Skipped when the catch block rethrows, so the command keeps its transaction
                    // reference on the failure path.
                    cmd.Transaction = null;
                }
            }

            return data;
        }
        public string ProcUpdateActiveToXPackandChild(string parItemId,
            string parSerno, SqlTransaction sqlTransaction)
        {
            string data = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcUpdateActiveToXPackandChild";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SERNO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            lock (this)
            {
                // CheckConnection runs under the same lock as the execution, before a transaction
                // is opened on the connection.
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();

                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@SERNO"].Value = parSerno;
                     

                        cmd.Connection = _sqlConnection;
                        // Runs with the default 30-second command timeout.
                        cmd.ExecuteNonQuery();

                        data = cmd.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // With a supplied transaction nothing is committed here even on "OK",
                            // so the update stays pending until the caller commits.
                            if (data == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        data = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                        // Rethrows, so unlike the serial-number calls a database error surfaces as
                        // an exception rather than as the returned text.
                        throw;
                    }
                    cmd.Transaction = null;
                }
            }

            return data;
        }
        public string ProcOutPackAWMSTUTR(string parPntid, string parItemId,
            string parSerno, string parCheck, SqlTransaction sqlTransaction)
        {
            string data = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcOutPackAWMSTUTR";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SERNO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            // @CHECK is limited to one character, so only the first character of parCheck is sent.
            cmd.Parameters.Add(new SqlParameter("@CHECK", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();


                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@SERNO"].Value = parSerno;
                        cmd.Parameters["@CHECK"].Value = parCheck;

                        cmd.Connection = _sqlConnection;
                        // Uses the default 30-second timeout.
                        cmd.ExecuteNonQuery();

                        data = cmd.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // An owned transaction commits only when @DATA is exactly "OK".
                            if (data == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are swallowed into the return value; callers see the exception
                        // message instead of "OK".
                        data = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                    }
                    cmd.Transaction = null;
                }
            }

            return data;
        }
        public string ProcPackInAWMSTUTR(string parPntid, string parItemId1,
            string parItemId2, SqlTransaction sqlTransaction)
        {
            string data = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcPackInAWMSTUTR";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            // Unlike the other item-id parameters in this class, these two are BigInt, so the
            // string ids must parse as whole numbers.
            cmd.Parameters.Add(new SqlParameter("@IDFILS", SqlDbType.BigInt, 8, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@IDPERE", SqlDbType.BigInt, 8, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    // The transaction is begun before the id conversion, so a conversion failure
                    // below still rolls back an owned transaction.
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();
                        
                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        // Convert.ToInt64 turns "000123" into 123 and a null string into 0; "12A"
                        // throws FormatException and a value beyond the long range throws
                        // OverflowException, and either ends in the catch with its message
                        // returned.
                        cmd.Parameters["@IDFILS"].Value = Convert.ToInt64(parItemId1);
                        cmd.Parameters["@IDPERE"].Value = Convert.ToInt64(parItemId2);

                        cmd.Connection = _sqlConnection;
                        cmd.ExecuteNonQuery();

                        data = cmd.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            if (data == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // No rethrow here: a failed conversion or procedure error is returned as
                        // text after rolling back an owned transaction.
                        data = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                    }

                    cmd.Transaction = null;
                }
            }

            return data;
        }
        public string ProcChangeBoxStatus(string parPntid, string parItemId,
            string parSerno, string parStatus, SqlTransaction sqlTransaction)
        {
            string data = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcChangeBoxStatus";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SERNO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            // @STATUS holds six characters, the same width as the status parameter of the
            // pack-and-child call.
            cmd.Parameters.Add(new SqlParameter("@STATUS", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();


                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@SERNO"].Value = parSerno;
                        cmd.Parameters["@STATUS"].Value = parStatus;

                        cmd.Connection = _sqlConnection;
                        // Uses the default 30-second timeout.
                        cmd.ExecuteNonQuery();

                        data = cmd.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // The returned text is the procedure's own @DATA; only "OK" commits an
                            // owned transaction.
                            if (data == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        data = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                        // Rethrows, so callers of this method must handle exceptions as well as a
                        // non-OK return value.
                        throw;
                    }
                    cmd.Transaction = null;
                }
            }

            return data;
        }
        /// <summary>
        /// Overload that passes a null transaction, so the call always opens, commits or rolls back
        /// its own transaction.
        /// </summary>
        public string ProcUnPackAWMSTUTR(string parPntid, string parItemId, string parSerno, string parStatus)
        {
            return ProcUnPackAWMSTUTR(parPntid, parItemId, parSerno, parStatus, null);
        }
        public string ProcUnPackAWMSTUTR(string parPntid, string parItemId,
            string parSerno, string parStatus, SqlTransaction sqlTransaction)
        {
            string data = "";

            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcUnPackAWMSTUTR";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SERNO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@STATUS", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, System.Data.DataRowVersion.Current, null));

            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    //Transaction control.
                    SqlTransaction tran = null;
                    if (sqlTransaction != null)
                        tran = sqlTransaction;
                    else
                        tran = _sqlConnection.BeginTransaction();


                    try
                    {
                        cmd.Transaction = tran;

                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@SERNO"].Value = parSerno;
                        cmd.Parameters["@STATUS"].Value = parStatus;

                        cmd.Connection = _sqlConnection;
                        // Allows 180 seconds, the same limit as the pack-and-child status change.
                        cmd.CommandTimeout = 180;
                        cmd.ExecuteNonQuery();

                        data = cmd.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // Any @DATA text other than exactly "OK" rolls back an owned
                            // transaction, and that text is still returned to the caller.
                            if (data == "OK")
                            {
                                tran.Commit();
                            }
                            else
                            {
                                tran.Rollback();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        data = e.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                        // Rethrows after rollback, so the transaction-free overload above also
                        // throws on database errors.
                        throw;
                    }

                    cmd.Transaction = null;
                }
            }

            return data;
        }
        /// <summary>
        /// Builds, without executing, an UPDATE that sets PRODDAT on one FDCWORDT row and stamps
        /// UPDDAT; the caller runs the returned SqlParam through its own path.
        /// </summary>
        public static SqlParam UpdateProddatFDCWORDT(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, DateTime parProdDat)
        {
            var parSql = new SqlParam();

            // The row is matched on all four of PNTID, ORDTYP, ORDID and LINID; if none match, the
            // statement updates zero rows without raising an error.
            parSql.SqlString = "UPDATE  FDCWORDT SET PRODDAT = @PRODDAT, UPDDAT = @UPDDAT";
            parSql.SqlString += " WHERE  PNTID = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and LINID = @LINID";

            // Each key is trimmed, so " 00042 " is sent as "00042", and a null argument throws
            // NullReferenceException here before any SqlParam is returned. Parameters bind by
            // name, so their order here need not follow the SQL text. UPDDAT takes the local clock
            // when the statement is built, not when it runs.
            SqlParameter[] parameterArray = new[] {
					new SqlParameter() {ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim()},
					new SqlParameter() {ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdTyp.Trim()},
					new SqlParameter() {ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim()},
					new SqlParameter() {ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim()},
					new SqlParameter() {ParameterName = "@PRODDAT", SqlDbType = SqlDbType.DateTime, Value = parProdDat},
					new SqlParameter() {ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now}
                };

            parSql.SetSqlCustParameter(parameterArray);

            return parSql;
        }
        /// <summary>
        /// Same shape as the production-date builder, but sets EXPDAT instead of PRODDAT and stamps
        /// UPDDAT on the row matched by the same four keys.
        /// </summary>
        public static SqlParam UpdateExpdatFDCWORDT(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, DateTime parExpDat)
        {
            var parSql = new SqlParam();

            parSql.SqlString = "UPDATE  FDCWORDT SET EXPDAT = @EXPDAT, UPDDAT = @UPDDAT";
            parSql.SqlString += " WHERE  PNTID = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and LINID = @LINID";

            // Same trimming and null rule as the production-date builder; the @EXPDAT value is
            // sent exactly as given, and UPDDAT is taken from the local clock at build time.
            SqlParameter[] parameterArray = new[] {
					new SqlParameter() {ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim()},
					new SqlParameter() {ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdTyp.Trim()},
					new SqlParameter() {ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim()},
					new SqlParameter() {ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim()},
					new SqlParameter() {ParameterName = "@EXPDAT", SqlDbType = SqlDbType.DateTime, Value = parExpDat},
					new SqlParameter() {ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now}
                };

            parSql.SetSqlCustParameter(parameterArray);

            return parSql;
        }
    }
}
