/*
 * Six public methods each run one stored procedure on the instance's shared _sqlConnection and
 * return the text of its @DATA output parameter. Each call builds a fresh SqlCommand with fixed
 * parameter sizes, takes a lock on this instance, calls CheckConnection, binds the command to the
 * connection and runs ExecuteNonQuery. The methods differ mainly in transaction handling.
 * ProcInsertAWMSTUTR begins its own transaction when none is passed and commits unless @DATA is
 * "KO". The other five never begin one; when a transaction is passed they commit it on "OK" and
 * roll it back otherwise, ending the caller's transaction before returning.
 */
namespace EVTAVAN.ARC.Engine
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Windows.Forms;

    #region SqlManager class
    public partial class SqlManager : IDisposable
    {
        // ------------------------------------------
        // Description: save message into awmstutr table
        // ------------------------------------------
        public string ProcInsertAWMSTUTR(string parItems, string parPntid, string parLine, string parModule, string parOrdTyp,
       string parOrdId, string parOrdLine, string parItemType, string parItemId, string parItemMst, string parItemQty,
       string parQtyUom, string parQtyBox, SqlTransaction sqlTransaction)
        {
            // Holds the @DATA text that becomes the result; on failure the method rethrows, so the
            // caller never receives this string from the catch path.
            string retValue = "";
            SqlCommand _sqlCommand = null;

            // A new command is built on every call, so no parameter state carries over from one
            // call to the next.
            _sqlCommand = new SqlCommand();
            _sqlCommand.CommandText = "dbo.ProcInsertAWMSTUTR";
            _sqlCommand.CommandType = CommandType.StoredProcedure;
            // The long constructor takes name, type, size, direction, nullability, precision,
            // scale, source column, row version and value; every value is left null here and
            // assigned inside the try block.
            _sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
             true, 10, 0, null, DataRowVersion.Current, null));
            // 8000 is the largest fixed varchar length, so the whole parItems string goes to the
            // procedure as a single value; for variable-length types, Size caps how many
            // characters are sent.
            _sqlCommand.Parameters.Add(new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            // Argument names do not match procedure names here: parLine feeds @MACGRP, parModule
            // feeds @MACID, parOrdLine feeds @LINID and parItemType feeds @MATTYP.
            _sqlCommand.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 24, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@MATTYP", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input,
               true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@ITEMMST", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            // @QTYTRA and @QTYBOX are Int, so their string arguments are converted with
            // Convert.ToInt32 before execution.
            _sqlCommand.Parameters.Add(new SqlParameter("@QTYTRA", SqlDbType.Int, 4, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));

            _sqlCommand.Parameters.Add(new SqlParameter("@QTYUOM", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@QTYBOX", SqlDbType.Int, 4, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            // This @DATA output holds up to 8000 characters; the other five methods declare theirs
            // with 200.
            _sqlCommand.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 8000, ParameterDirection.Output,
           true, 0, 0, null, DataRowVersion.Current, null));
            // Locking the instance serialises all methods of this class that share _sqlConnection,
            // so two threads never run commands on it at once.
            lock (this)
            {
                // CheckConnection runs inside the lock and before _sqlConnection is touched.
                this.CheckConnection();
                // The thread already holds this monitor, so the inner lock on the same object is
                // re-entered at once and does not block.
                lock (this)
                {
                    SqlTransaction tran;
                    // When the caller passes no transaction, this method owns the one it begins
                    // and must commit or roll it back itself; a transaction that is passed in is
                    // left open for the caller.
                    if (sqlTransaction == null)
                    {
                        tran = _sqlConnection.BeginTransaction();
                    }
                    else
                    {
                        tran = sqlTransaction;
                    }
                    try
                    {
                        // The transaction must belong to _sqlConnection, or SqlClient throws at
                        // execution.
                        _sqlCommand.Transaction = tran;

                        _sqlCommand.Parameters["@SN"].Value = parItems;
                        _sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        _sqlCommand.Parameters["@MACGRP"].Value = parLine;
                        _sqlCommand.Parameters["@MACID"].Value = parModule;
                        _sqlCommand.Parameters["@ORDTYP"].Value = parOrdTyp;
                        _sqlCommand.Parameters["@ORDID"].Value = parOrdId;
                        _sqlCommand.Parameters["@LINID"].Value = parOrdLine;
                        _sqlCommand.Parameters["@MATTYP"].Value = parItemType;
                        _sqlCommand.Parameters["@ITEMID"].Value = parItemId;
                        _sqlCommand.Parameters["@ITEMMST"].Value = parItemMst;
                        // Convert.ToInt32 turns a null string into 0 and throws on text such as
                        // "12a" or on values beyond Int32. Because that throw happens inside the
                        // try, after the transaction has begun, the owned transaction is still
                        // rolled back. Example: "12" becomes 12.
                        _sqlCommand.Parameters["@QTYTRA"].Value = Convert.ToInt32(parItemQty, CultureInfo.InvariantCulture);
                        _sqlCommand.Parameters["@QTYUOM"].Value = parQtyUom;
                        _sqlCommand.Parameters["@QTYBOX"].Value = Convert.ToInt32(parQtyBox, CultureInfo.InvariantCulture);

                        _sqlCommand.Connection = _sqlConnection;
                        _sqlCommand.ExecuteNonQuery();

                        // A NULL output turns into DBNull.Value, whose ToString is an empty
                        // string. So the result is "" when the procedure sets no @DATA value.
                        retValue = _sqlCommand.Parameters["@DATA"].Value.ToString();
                        if (sqlTransaction == null)
                        {
                            // Only the exact text "KO" rolls back. For example, "KO" undoes the
                            // insert, while "OK", "" or any other text commits it.
                            if (retValue !="KO") 
                            {   tran.Commit(); }
                            else
                            {   tran.Rollback();  }
                           
                        }
                    }
                    catch (Exception ex)
                    {
                        retValue = ex.Message;
                        // Only a transaction begun above is rolled back; a caller-supplied one
                        // keeps its state and the caller decides its outcome.
                        if (sqlTransaction == null)
                            tran.Rollback();
                        // The bare throw keeps the original stack trace, so callers see the
                        // SqlException, FormatException or OverflowException itself.
                        throw;
                    }
                    // Reached only when execution succeeded; it detaches the transaction from the
                    // command.
                    _sqlCommand.Transaction = null;
                }
            }
            // With an owned transaction, "KO" here means nothing was kept. With a supplied one,
            // the caller must still commit or roll back.
            return retValue;
        }
        // ------------------------------------------
        // Description:  check imported serial before insert into prody - Check in track and trace
        // ------------------------------------------
        public string ProcCheckImportedSn(string parPntid, string parCntVal,string parItems, SqlTransaction sqlTransaction)
        {
            string retValue = "";
            SqlCommand _sqlCommand = null;
            _sqlCommand = new SqlCommand();
            _sqlCommand.CommandText = "dbo.ProcCheckImportedSn";
            _sqlCommand.CommandType = CommandType.StoredProcedure;
            _sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
            true, 10, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@cntVal", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            _sqlCommand.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 200, ParameterDirection.Output,
           true, 0, 0, null, DataRowVersion.Current, null));
            lock (this)
            {
                this.CheckConnection();
                lock (this)
                {
                    // No transaction is created here. A null argument makes the procedure run
                    // under SQL Server's default autocommit, and any later Commit or Rollback
                    // branch is skipped.
                    SqlTransaction tran = sqlTransaction; 
                    try
                    {
                        _sqlCommand.Transaction = tran;
                        _sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        _sqlCommand.Parameters["@cntVal"].Value = parCntVal;
                        _sqlCommand.Parameters["@SN"].Value = parItems;   
                        _sqlCommand.Connection = _sqlConnection;
                        // Raises the wait from SqlCommand's default of 30 seconds to 120 seconds.
                        // The insert method keeps the default.
                        _sqlCommand.CommandTimeout = 120;
                        _sqlCommand.ExecuteNonQuery();
                        retValue = _sqlCommand.Parameters["@DATA"].Value.ToString();
                        // A supplied transaction is finished here rather than by the caller.
                        // Example: "OK" commits it, while "", "KO" or any other text rolls it
                        // back. Either way the SqlTransaction cannot be used again after this
                        // method returns.
                        if (sqlTransaction != null)
                        {
                            if (retValue != "OK")
                            {
                                tran.Rollback();
                            }
                            else
                            {
                                tran.Commit();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // On an exception nothing is rolled back here, so a supplied transaction
                        // stays open for the caller to end.
                        retValue = ex.Message;
                        throw;
                    }
                    _sqlCommand.Transaction = null;
                }
            }
            // The returned text also tells the caller whether its transaction was committed ("OK")
            // or rolled back (any other value).
            return retValue;
        }

        // ------------------------------------------
        // Description:  Check status before update 			
        // ------------------------------------------

        public string ProcUpdatePPCMAwmstutrStatus(string parPntid, string parOrderType, string parOrdSplit,
            string parStaidIni, string parStaidAfterUpdate, string parOrderLine,
            string parItems
            , SqlTransaction sqlTransaction)
        {
            string retValue = "";
            SqlCommand _sqlCommand = null;

            _sqlCommand = new SqlCommand();
            // Unlike the two methods above, the name has no dbo prefix, so SQL Server resolves it
            // through the connecting login's default schema.
            _sqlCommand.CommandText = "ProcUpdatePPCMAwmstutrStatus";
            _sqlCommand.CommandType = CommandType.StoredProcedure;

            // Values are set in the constructors. A null argument is swapped for DBNull.Value
            // because SqlClient sends a parameter whose Value is null as missing rather than as
            // SQL NULL.
            SqlParameter[] myParams =
           {
                new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
                true, 10, 0, null, DataRowVersion.Current, null),

                new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parPntid==null ? DBNull.Value : (object)parPntid),

                new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parOrderType == null ? DBNull.Value : (object)parOrderType),

                new SqlParameter("@ORDIDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parOrdSplit == null ? DBNull.Value : (object)parOrdSplit),

                new SqlParameter("@STAIDINI", SqlDbType.VarChar, 10, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parStaidIni == null ? DBNull.Value : (object)parStaidIni),

                new SqlParameter("@STAIDAFTERUPDATE", SqlDbType.VarChar, 10, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current,parStaidAfterUpdate == null ? DBNull.Value : (object)parStaidAfterUpdate),

                 new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parOrderLine == null ? DBNull.Value : (object)parOrderLine),

                new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parItems == null ? DBNull.Value : (object)parItems),

                new SqlParameter("@DATA", SqlDbType.VarChar, 200, ParameterDirection.Output,
                true, 0, 0, null, DataRowVersion.Current, null)};


            lock (this)
            {
                this.CheckConnection();
                lock (this)
                {
                    // As in ProcCheckImportedSn, a null argument means no transaction at all, not
                    // one begun here.
                    SqlTransaction tran = sqlTransaction; 
                    try
                    {

                        _sqlCommand.Transaction = tran;

                        // The array is built fresh per call; an SqlParameter can belong to only
                        // one collection, so adding a shared instance twice would throw.
                        _sqlCommand.Parameters.AddRange(myParams);
                        _sqlCommand.Connection = _sqlConnection;
                        // Allows the procedure up to 120 seconds before a timeout exception is
                        // thrown.
                        _sqlCommand.CommandTimeout = 120;
                        _sqlCommand.ExecuteNonQuery();
                        retValue = _sqlCommand.Parameters["@DATA"].Value.ToString();
                        // With a supplied transaction this method ends it: exactly "OK" commits,
                        // and anything else, including an empty @DATA, rolls back.
                        if (sqlTransaction != null)
                        {
                            if (retValue != "OK")
                            {
                                tran.Rollback();
                            }
                            else
                            {
                                tran.Commit();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // No rollback happens on error; the exception propagates and the supplied
                        // transaction's state is left to the caller.
                        retValue = ex.Message;
                        throw;
                    }
                    _sqlCommand.Transaction = null;
                }
            }
            // Returns the @DATA text; with no transaction supplied, whatever the procedure changed
            // is already in effect regardless of this value.
            return retValue;
        }

        // Description:  priority - Check status before -Shared function
        // ------------------------------------------
        
        public string ProcCheckPPCMAwmstutrStatus(string parPntid, string parOrderType, string parOrdSplit,
                string parStaid, string parOrderLine,
                string parItems, SqlTransaction sqlTransaction)
        {

            string retValue = "";
            SqlCommand _sqlCommand = null;

            _sqlCommand = new SqlCommand();
            // Shares the parameter layout of ProcUpdatePPCMAwmstutrStatus, except that a single
            // @STAID replaces the initial and after-update pair.
            _sqlCommand.CommandText = "ProcCheckPPCMAwmstutrStatus";
            _sqlCommand.CommandType = CommandType.StoredProcedure;

            // Nulls become DBNull.Value so each parameter is sent as SQL NULL instead of being
            // left out of the call.
            SqlParameter[] myParams =
           {
                new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
                true, 10, 0, null, DataRowVersion.Current, null),

                new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parPntid==null ? DBNull.Value : (object)parPntid),

                new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parOrderType == null ? DBNull.Value : (object)parOrderType),

                new SqlParameter("@ORDIDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parOrdSplit == null ? DBNull.Value : (object)parOrdSplit),

                new SqlParameter("@STAID", SqlDbType.VarChar, 10, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parStaid == null ? DBNull.Value : (object)parStaid),

                new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parOrderLine == null ? DBNull.Value : (object)parOrderLine),

                new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parItems == null ? DBNull.Value : (object)parItems),

                new SqlParameter("@DATA", SqlDbType.VarChar, 200, ParameterDirection.Output,
                true, 0, 0, null, DataRowVersion.Current, null)};


            lock (this)
            {
                this.CheckConnection();
                lock (this)
                {
                    // A null transaction leaves the command without one; no transaction is begun
                    // in this method.
                    SqlTransaction tran = sqlTransaction;                      
                    try
                    {
                       
                        _sqlCommand.Transaction = tran;

                        // The parameters are added only after the transaction is set, and all
                        // inside the try, so an add failure also takes the rethrow path.
                        _sqlCommand.Parameters.AddRange(myParams);
                        _sqlCommand.Connection = _sqlConnection;
                        _sqlCommand.CommandTimeout = 120;
                        _sqlCommand.ExecuteNonQuery();
                        retValue = _sqlCommand.Parameters["@DATA"].Value.ToString();
                        // Even though the procedure name says check, a supplied transaction is
                        // committed on "OK" and rolled back on any other result, just as in the
                        // update methods.
                        if (sqlTransaction != null)
                        {
                            if (retValue != "OK")
                            {
                                tran.Rollback();
                            }
                            else
                            {
                                tran.Commit();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown unchanged; any rollback is the caller's job.
                        retValue = ex.Message;
                        throw;
                    }
                    _sqlCommand.Transaction = null;
                }
            }
            // Returns the procedure's @DATA text unchanged.
            return retValue;
        }

        // Description:  priority - Check status before -Shared function 				
        // ------------------------------------------    
        public string ProcCheckPPCMOrderStatus(string parPntid, string parCntType, string parCntVal,                  
                 string parFilterVal,                
                 string parItems, SqlTransaction sqlTransaction)
        {
            string retValue = "";
            SqlCommand _sqlCommand = null;

            _sqlCommand = new SqlCommand();
            _sqlCommand.CommandText = "ProcCheckPPCMOrderStatus";
            _sqlCommand.CommandType = CommandType.StoredProcedure;

            // Orders are selected here by @CNTTYP and @CNTVAL plus a one-character @FILTERVAL,
            // rather than by the order-type and split-order parameters used above.
            SqlParameter[] myParams =
           {
                new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
                true, 10, 0, null, DataRowVersion.Current, null),

                new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parPntid==null ? DBNull.Value : (object)parPntid),

                new SqlParameter("@CNTTYP", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parCntType == null ? DBNull.Value : (object)parCntType),

                new SqlParameter("@CNTVAL", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parCntVal == null ? DBNull.Value : (object)parCntVal),

                new SqlParameter("@FILTERVAL", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parFilterVal == null ? DBNull.Value : (object)parFilterVal),

              new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parItems == null ? DBNull.Value : (object)parItems),

                new SqlParameter("@DATA", SqlDbType.VarChar, 200, ParameterDirection.Output,
                true, 0, 0, null, DataRowVersion.Current, null)};
            

              lock (this)
              {
                this.CheckConnection();
                lock (this)
                {
                    // As in the other check methods, null means the procedure runs without an
                    // explicit transaction.
                    SqlTransaction tran = sqlTransaction;                         
                    try
                    {
                        
                        _sqlCommand.Transaction = tran;

                        _sqlCommand.Parameters.AddRange(myParams);
                        _sqlCommand.Connection = _sqlConnection;
                        // Allows 120 seconds, the same as the other PPCM procedures.
                        _sqlCommand.CommandTimeout = 120;
                        _sqlCommand.ExecuteNonQuery();
                        retValue = _sqlCommand.Parameters["@DATA"].Value.ToString();
                        // With a supplied transaction, "OK" commits and any other text rolls back,
                        // so the caller's transaction is always finished by the time the method
                        // returns normally.
                        if (sqlTransaction != null)
                        {
                            if (retValue != "OK")
                            {
                                tran.Rollback();
                            }
                            else
                            {
                                tran.Commit();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception propagates with the supplied transaction untouched by this
                        // method.
                        retValue = ex.Message;
                        throw;
                    }
                    _sqlCommand.Transaction = null;
                }
              }
            // The caller reads success from the returned text, where "OK" is the only value that
            // leads to a commit.
            return retValue;
        }

        // Description:  priority - Check status before -Shared function 				
        // ------------------------------------------  
        public string ProcUpdatePPCMOrderStatus(string parPntid, string parCntType, string parCntVal,

                 string parFilterVal,
                 string parItems, SqlTransaction sqlTransaction)
        {

            string retValue = "";
            SqlCommand _sqlCommand = null;

            _sqlCommand = new SqlCommand();
            // Takes exactly the parameter list of ProcCheckPPCMOrderStatus; only the procedure
            // name differs.
            _sqlCommand.CommandText = "ProcUpdatePPCMOrderStatus";
            _sqlCommand.CommandType = CommandType.StoredProcedure;

            // Each nullable argument is mapped to DBNull.Value so the procedure receives SQL NULL.
            SqlParameter[] myParams =
           {
                new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
                true, 10, 0, null, DataRowVersion.Current, null),

                new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parPntid==null ? DBNull.Value : (object)parPntid),

                new SqlParameter("@CNTTYP", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parCntType == null ? DBNull.Value : (object)parCntType),

                new SqlParameter("@CNTVAL", SqlDbType.VarChar, 20, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parCntVal == null ? DBNull.Value : (object)parCntVal),

                new SqlParameter("@FILTERVAL", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parFilterVal == null ? DBNull.Value : (object)parFilterVal),

              new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, parItems == null ? DBNull.Value : (object)parItems),

                new SqlParameter("@DATA", SqlDbType.VarChar, 200, ParameterDirection.Output,
                true, 0, 0, null, DataRowVersion.Current, null)};


            lock (this)
            {
                this.CheckConnection();
                lock (this)
                {
                    // The caller decides whether a transaction is used; none is created here.
                    SqlTransaction tran = sqlTransaction;
                    try
                    {
                      
                        _sqlCommand.Transaction = tran;

                        // A fresh array per call avoids adding one SqlParameter to two
                        // collections.
                        _sqlCommand.Parameters.AddRange(myParams);
                        _sqlCommand.Connection = _sqlConnection;
                        _sqlCommand.CommandTimeout = 120;
                        _sqlCommand.ExecuteNonQuery();
                        retValue = _sqlCommand.Parameters["@DATA"].Value.ToString();
                        // Commit follows only an exact "OK". For example, "KO" or "" rolls back a
                        // supplied transaction, so the update is kept only when the procedure
                        // reports OK.
                        if (sqlTransaction != null)
                        {
                            if (retValue != "OK")
                            {
                                tran.Rollback();
                            }
                            else
                            {
                                tran.Commit();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown without a rollback, so a supplied transaction
                        // may still be open when the exception reaches the caller.
                        retValue = ex.Message;
                        throw;
                    }
                    _sqlCommand.Transaction = null;
                }
            }
            // Returns the @DATA text written by the procedure.
            return retValue;
        }

    }
    #endregion
}
