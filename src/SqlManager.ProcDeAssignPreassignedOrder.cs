/*
 * Runs the stored procedure dbo.ProcDeAssignPreassignedOrder for one order line plus a split value
 * and returns the text written to @data. It takes the same route as ProcDeAssignOrder, with
 * parOrdSplit as the only extra input. A transaction begun here is committed on an exact "OK" and
 * rolled back on any other result or on an exception caught in the try. A caller's transaction is
 * left for the caller to end.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// The key arguments line up with ProcDeAssignOrder's, with parOrdSplit added after
        /// parLinid and before the transaction.
        /// </summary>
        public string ProcDeAssignPreassignedOrder(string parPntid, string parMacgrp, string parMacid, string parOrdtyp, string parOrdid, string parLinid, string parOrdSplit, SqlTransaction sqlTransaction)
        {
            string methodResult = "";
            SqlCommand sqlCommand = null;

            sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "dbo.ProcDeAssignPreassignedOrder";
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // @ORDSPLIT is declared with size 6 here but 24 in ProcPartialConf and
            // ProcReUsedMactr. A ten-character split value is therefore cut to six characters by
            // this method but sent whole by those two.
            sqlCommand.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            // Holding the instance lock across begin, execute and commit means no other wrapper in
            // this class can use _sqlConnection between these steps.
            lock (this)
            {
                //Check connection
                CheckConnection();

                lock (this)
                {
                    // Define the current transaction
                    SqlTransaction currentTransaction = sqlTransaction ?? _sqlConnection.BeginTransaction();

                    try
                    {
                        // The command must carry the transaction open on the connection, or
                        // SqlClient rejects the execution.
                        sqlCommand.Transaction = currentTransaction;
                        sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        sqlCommand.Parameters["@MACGRP"].Value = parMacgrp;
                        sqlCommand.Parameters["@MACID"].Value = parMacid;
                        sqlCommand.Parameters["@ORDTYP"].Value = parOrdtyp;
                        sqlCommand.Parameters["@ORDID"].Value = parOrdid;
                        sqlCommand.Parameters["@LINID"].Value = parLinid;
                        sqlCommand.Parameters["@ORDSPLIT"].Value = parOrdSplit;
                        sqlCommand.Connection = _sqlConnection;
                        // Errors raised by the procedure surface here as a SqlException and go to
                        // the catch, so they are returned as text rather than thrown.
                        sqlCommand.ExecuteNonQuery();

                        methodResult = sqlCommand.Parameters["@data"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            if (methodResult == "OK")
                                currentTransaction.Commit();
                            else
                                currentTransaction.Rollback();
                        }

                    }
                    catch (Exception exc)
                    {
                        // A caller-supplied transaction stays open here too, so after a failure
                        // the caller decides whether to roll it back.
                        methodResult = exc.Message;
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
