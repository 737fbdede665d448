/*
 * Runs the stored procedure dbo.ProcFinalConf for a whole order and returns its @data text. The
 * order is named only by parPntid, parOrdtyp and parOrdid, with no line or split. Locking,
 * transaction ownership and error handling follow the same pattern as the other wrappers: a
 * locally begun transaction commits only on an exact "OK".
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        public string ProcFinalConf(string parPntid, string parOrdtyp, string parOrdid, SqlTransaction sqlTransaction)
        {
            string methodResult = "";
            SqlCommand sqlCommand = null;

            sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "dbo.ProcFinalConf";
            sqlCommand.CommandType = CommandType.StoredProcedure;
            // These parameters are declared with isNullable false, unlike the true used by the
            // other wrappers in SqlManager.
            sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 10, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, false, 0, 0, null, DataRowVersion.Current, null));

            lock (this)
            {
                //Check connection
                CheckConnection();

                // Without a caller transaction, one is begun on _sqlConnection here and is ended
                // within this method.
                lock (this)
                {
                    // Define the current transaction
                    SqlTransaction currentTransaction = sqlTransaction??_sqlConnection.BeginTransaction();

                    try
                    {
                        sqlCommand.Transaction = currentTransaction;
                        sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        sqlCommand.Parameters["@ORDTYP"].Value = parOrdtyp;
                        sqlCommand.Parameters["@ORDID"].Value = parOrdid;
                        sqlCommand.Connection = _sqlConnection;
                        // The call uses the default command timeout, unlike ProcReUsedMactr, which
                        // raises it to 360 seconds.
                        sqlCommand.ExecuteNonQuery();

                        methodResult = sqlCommand.Parameters["@data"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // Example: "OK" commits the local transaction, while "Order not found"
                            // or "" rolls it back; in every case the text is still returned to the
                            // caller.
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
                        // Clearing Transaction drops the command's reference to a transaction that
                        // this method may already have ended.
                        sqlCommand.Transaction = null;
                    }
                }
            }

            return methodResult;
        }

    }
}
