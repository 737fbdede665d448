/*
 * Runs the stored procedure dbo.ProcAssignOrder on the shared _sqlConnection and returns the text
 * it writes to @data. Under a lock on this instance, each call checks the connection, joins the
 * caller's transaction or begins its own, fills the inputs and executes. Only a transaction it
 * began is finished here: it is committed on an exact "OK" and rolled back otherwise. Errors
 * inside the try come back as the exception message instead of being thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        public string ProcAssignOrder(string parPntid, string parMacgrp, string parMacid, string parOrdtyp, string parOrdid, string parLinid, bool parMulti, string parAddPercOverload, string parAddSuppNumber, string parSnRange, string parDblAssign, SqlTransaction sqlTransaction)
        {
            return ProcAssignOrder(parPntid, parMacgrp, parMacid, parOrdtyp, parOrdid, parLinid, parMulti, parAddPercOverload, parAddSuppNumber, parSnRange, parDblAssign, "N", sqlTransaction);
        }


        /// <summary>
        /// parMulti is the only bool flag. parSnRange, parDblAssign and parFromPreassign pass
        /// through as strings, and with a declared size of 1 only their first character reaches the
        /// procedure.
        /// </summary>
        public string ProcAssignOrder(string parPntid, string parMacgrp, string parMacid, string parOrdtyp, string parOrdid, string parLinid, bool parMulti, string parAddPercOverload, string parAddSuppNumber, string parSnRange, string parDblAssign, string parFromPreassign, SqlTransaction sqlTransaction)
        {
            string methodResult = "";
            SqlCommand sqlCommand = null;

            sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "dbo.ProcAssignOrder";
            sqlCommand.CommandType = CommandType.StoredProcedure;
            // The integer return code lands here but is never read; the outcome is judged only
            // from @data.
            sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MULTIORDER", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDPERCOVERLOAD", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDSUPPNUMBER", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@SNRANGE", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@DBLASSIGN", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@FROMPREASSIGN", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            // Calls on one instance run one at a time, so two threads never check the connection,
            // begin a transaction or execute on the shared _sqlConnection at once.
            lock (this)
            {
                //Check connection
                CheckConnection();

                // CheckConnection and BeginTransaction sit outside the try, so an exception from
                // either reaches the caller rather than being returned as text.
                lock (this)
                {
                    // Define the current transaction
                    SqlTransaction currentTransaction = sqlTransaction ?? _sqlConnection.BeginTransaction();

                    try
                    {
                        // SqlClient refuses to execute a command on a connection with a pending
                        // local transaction unless the command carries that transaction.
                        sqlCommand.Transaction = currentTransaction;
                        sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        sqlCommand.Parameters["@MACGRP"].Value = parMacgrp;
                        sqlCommand.Parameters["@MACID"].Value = parMacid;
                        sqlCommand.Parameters["@ORDTYP"].Value = parOrdtyp;
                        sqlCommand.Parameters["@ORDID"].Value = parOrdid;
                        sqlCommand.Parameters["@LINID"].Value = parLinid;
                        // true is sent as 'Y' and false as 'N', a single character that fits the
                        // size of 1.
                        if (parMulti)
                            sqlCommand.Parameters["@MULTIORDER"].Value = 'Y';
                        else
                            sqlCommand.Parameters["@MULTIORDER"].Value = 'N';
                        sqlCommand.Parameters["@ADDPERCOVERLOAD"].Value = parAddPercOverload;
                        sqlCommand.Parameters["@ADDSUPPNUMBER"].Value = parAddSuppNumber;
                        sqlCommand.Parameters["@SNRANGE"].Value = parSnRange;
                        sqlCommand.Parameters["@DBLASSIGN"].Value = parDblAssign;
                        sqlCommand.Parameters["@FROMPREASSIGN"].Value = parFromPreassign;
                        sqlCommand.Connection = _sqlConnection;
                        sqlCommand.ExecuteNonQuery();

                        // If the procedure leaves @data unset, its value is DBNull, whose ToString
                        // gives "". That is not "OK", so a local transaction is rolled back.
                        methodResult = sqlCommand.Parameters["@data"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // The match is exact and case-sensitive: "ok", or "OK " with a
                            // trailing space, rolls back.
                            if (methodResult == "OK")
                                currentTransaction.Commit();
                            else
                                currentTransaction.Rollback();
                        }

                    }
                    catch (Exception exc)
                    {
                        methodResult = exc.Message;
                        // A caller-supplied transaction is left untouched on error; the caller
                        // must read the returned text and decide whether to roll it back.
                        if (sqlTransaction == null)
                            currentTransaction.Rollback();
                    }
                    finally
                    {
                        sqlCommand.Transaction = null;
                    }
                }
            }

            return methodResult;
        }

    }
}
