/*
 * Runs the stored procedure dbo.ProcDeAssignOrder for the order line named by parPntid, parMacgrp,
 * parMacid, parOrdtyp, parOrdid and parLinid, and returns its @data text. It follows the same path
 * as ProcAssignOrder: lock, connection check, caller or local transaction, then execution. A
 * transaction it began is committed only on an exact "OK". Exceptions inside the try are returned
 * as their message.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// The six string inputs match the first six of ProcAssignOrder in name, type and size, and
        /// any of them may be null and be sent as an unsupplied parameter.
        /// </summary>
        public string ProcDeAssignOrder(string parPntid, string parMacgrp, string parMacid, string parOrdtyp, string parOrdid, string parLinid, SqlTransaction sqlTransaction)
        {
            string methodResult = "";
            SqlCommand sqlCommand = null;

            sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "dbo.ProcDeAssignOrder";
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // An order id longer than 20 characters is cut to its first 20 before sending, so two
            // ids that differ only after that point reach the procedure as the same value.
            sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            lock (this)
            {
                //Check connection
                CheckConnection();

                // When sqlTransaction is null, a new transaction is begun on _sqlConnection and
                // this method owns it; otherwise the caller's transaction is reused and left open.
                lock (this)
                {
                    // Define the current transaction
                    SqlTransaction currentTransaction = sqlTransaction ?? _sqlConnection.BeginTransaction();

                    try
                    {
                        sqlCommand.Transaction = currentTransaction;
                        sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        sqlCommand.Parameters["@MACGRP"].Value = parMacgrp;
                        sqlCommand.Parameters["@MACID"].Value = parMacid;
                        sqlCommand.Parameters["@ORDTYP"].Value = parOrdtyp;
                        sqlCommand.Parameters["@ORDID"].Value = parOrdid;
                        sqlCommand.Parameters["@LINID"].Value = parLinid;
                        sqlCommand.Connection = _sqlConnection;
                        sqlCommand.ExecuteNonQuery();

                        // The status text is at most 100 characters, the declared size of @data,
                        // so longer text written by the procedure does not arrive whole.
                        methodResult = sqlCommand.Parameters["@data"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // Any result other than "OK", including the empty text from an unset
                            // @data, rolls the local transaction back.
                            if (methodResult == "OK")
                                currentTransaction.Commit();
                            else
                                currentTransaction.Rollback();
                        }

                    }
                    catch (Exception exc)
                    {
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
