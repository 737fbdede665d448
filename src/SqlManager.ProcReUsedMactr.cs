/*
 * Runs the stored procedure dbo.ProcReUsedMactr for one order line, split and machine, with a
 * one-character parSnRange flag, and returns its @data text. It shares the lock, transaction and
 * error-to-text handling of the other wrappers, but allows the procedure up to 360 seconds. A
 * transaction begun here commits on an exact "OK" and rolls back otherwise. A caller's transaction
 * is joined and left open.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Arguments follow ProcDeAssignPreassignedOrder's order, with parSnRange added before the
        /// transaction; parSnRange is sent as at most one character.
        /// </summary>
        public string ProcReUsedMactr(string parPntid, string parMacgrp, string parMacid, string parOrdtyp, string parOrdid, string parLinid, string parOrdSplit, string parSnRange, SqlTransaction sqlTransaction)
        {
            string methodResult = "";
            SqlCommand sqlCommand = null;

            sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "dbo.ProcReUsedMactr";
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // Size 24 matches ProcPartialConf's @ORDSPLIT, not the size 6 used in
            // ProcDeAssignPreassignedOrder.
            sqlCommand.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // A longer string such as "YES" reaches the procedure as "Y".
            sqlCommand.Parameters.Add(new SqlParameter("@SNRANGE", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            lock (this)
            {
                //Check connection
                CheckConnection();

                // The lock is held for the whole execution, so during a long run every other call
                // on this instance waits, for up to the full timeout.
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
                        sqlCommand.Parameters["@ORDSPLIT"].Value = parOrdSplit;
                        sqlCommand.Parameters["@SNRANGE"].Value = parSnRange;
                        sqlCommand.Connection = _sqlConnection;
                        // CommandTimeout is in seconds, so 360 gives six minutes instead of the
                        // 30-second default. When it expires, SqlClient throws, the catch returns
                        // the timeout message and a local transaction is rolled back.
                        sqlCommand.CommandTimeout = 360;
                        sqlCommand.ExecuteNonQuery();

                        methodResult = sqlCommand.Parameters["@data"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // Only the exact text "OK" commits; every other message rolls back.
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
