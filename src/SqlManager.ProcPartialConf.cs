/*
 * Runs the stored procedure dbo.ProcPartialConf for one order line and split and returns its @data
 * text. The flow matches ProcFinalConf, except that parLinid and parOrdSplit narrow the call below
 * the whole order. A transaction this method begins commits on an exact "OK" and rolls back on
 * anything else or on an exception caught in the try.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// parOrdSplit may be up to 24 characters here. A caller's transaction, when given, is only
        /// joined and never ended.
        /// </summary>
        public string ProcPartialConf(string parPntid, string parOrdtyp, string parOrdid, string parLinid, string parOrdSplit, SqlTransaction sqlTransaction)
        {
            string methodResult = "";
            SqlCommand sqlCommand = null;

            sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "dbo.ProcPartialConf";
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // Size 24 lets a split value longer than the six characters accepted by
            // ProcDeAssignPreassignedOrder reach the procedure whole; anything beyond 24
            // characters is cut.
            sqlCommand.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            lock (this)
            {
                //Check connection
                CheckConnection();

                // A caller that needs this step to succeed or fail together with other steps
                // passes its own transaction, and must then commit or roll back itself.
                lock (this)
                {
                    // Define the current transaction
                    SqlTransaction currentTransaction = sqlTransaction ?? _sqlConnection.BeginTransaction();

                    try
                    {
                        sqlCommand.Transaction = currentTransaction;
                        sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        sqlCommand.Parameters["@ORDTYP"].Value = parOrdtyp;
                        sqlCommand.Parameters["@ORDID"].Value = parOrdid;
                        sqlCommand.Parameters["@LINID"].Value = parLinid;
                        sqlCommand.Parameters["@ORDSPLIT"].Value = parOrdSplit;
                        sqlCommand.Connection = _sqlConnection;
                        sqlCommand.ExecuteNonQuery();

                        // The procedure's status text is copied out before the transaction is
                        // ended, and it is returned unchanged whether the transaction commits or
                        // not.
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
                        // Exceptions from ExecuteNonQuery, from reading @data or from Commit all
                        // land here. After a failed Commit, the Rollback below is attempted on the
                        // same transaction.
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
