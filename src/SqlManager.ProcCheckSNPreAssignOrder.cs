/*
 * Runs the stored procedure dbo.ProcCheckEnoughSN for one order and machine group, with four pairs
 * of integer values suffixed B, S, C and P, and returns the text it writes to @data. The call
 * follows the same lock, transaction and error-to-text path as the other procedure wrappers in
 * SqlManager, with one difference in how a local transaction ends: a result starting with "Not
 * Enough" is committed like "OK". Any other text, or an exception inside the try, rolls back a
 * locally begun transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// The eight int arguments cannot be null, so unlike the string inputs they are always sent
        /// as values. The pairs are bound by position, so swapping two arguments of the same type
        /// still compiles.
        /// </summary>
        public string ProcCheckSNPreAssignOrder(string parPntid, string parOrdid, string parOrdtyp, string parMacgrp, int parAddPercOverloadB, int parAddSuppNumberB, int parAddPercOverloadS, int parAddSuppNumberS, int parAddPercOverloadC, int parAddSuppNumberC, int parAddPercOverloadP, int parAddSuppNumberP, SqlTransaction sqlTransaction)
        {
            string methodResult = "";
            SqlCommand sqlCommand = null;

            sqlCommand = new SqlCommand();
            sqlCommand.CommandText = "dbo.ProcCheckEnoughSN";
            sqlCommand.CommandType = CommandType.StoredProcedure;
            sqlCommand.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            // A null string argument is sent as an unsupplied parameter, not as SQL NULL. The
            // procedure's default then applies or SQL Server raises an error, and the catch turns
            // that error into the returned text.
            sqlCommand.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDPERCOVERLOADB", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDSUPPNUMBERB", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDPERCOVERLOADS", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDSUPPNUMBERS", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDPERCOVERLOADC", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDSUPPNUMBERC", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDPERCOVERLOADP", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@ADDSUPPNUMBERP", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlCommand.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            // The instance lock keeps this check from interleaving with any other wrapper on the
            // same connection.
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
                        sqlCommand.Transaction = currentTransaction;
                        sqlCommand.Parameters["@PNTID"].Value = parPntid;
                        sqlCommand.Parameters["@ORDID"].Value = parOrdid;
                        sqlCommand.Parameters["@ORDTYP"].Value = parOrdtyp;
                        sqlCommand.Parameters["@MACGRP"].Value = parMacgrp;
                        sqlCommand.Parameters["@ADDPERCOVERLOADB"].Value = parAddPercOverloadB;
                        sqlCommand.Parameters["@ADDSUPPNUMBERB"].Value = parAddSuppNumberB;
                        sqlCommand.Parameters["@ADDPERCOVERLOADS"].Value = parAddPercOverloadS;
                        sqlCommand.Parameters["@ADDSUPPNUMBERS"].Value = parAddSuppNumberS;
                        sqlCommand.Parameters["@ADDPERCOVERLOADC"].Value = parAddPercOverloadC;
                        sqlCommand.Parameters["@ADDSUPPNUMBERC"].Value = parAddSuppNumberC;
                        sqlCommand.Parameters["@ADDPERCOVERLOADP"].Value = parAddPercOverloadP;
                        sqlCommand.Parameters["@ADDSUPPNUMBERP"].Value = parAddSuppNumberP;
                        sqlCommand.Connection = _sqlConnection;
                        // @data is read only after ExecuteNonQuery returns, since output values
                        // are filled in once execution completes.
                        sqlCommand.ExecuteNonQuery();

                        methodResult = sqlCommand.Parameters["@data"].Value.ToString();

                        // A caller-supplied transaction is never committed or rolled back here,
                        // even for a "Not Enough" result.
                        if (sqlTransaction == null)
                        {
                            // StartsWith accepts any text with that prefix, so both "Not Enough"
                            // and "Not Enough SN" commit, and whatever the procedure wrote is
                            // kept. Example: "OK" commits, "Not Enough" commits, "Error" or ""
                            // rolls back.
                            if ((methodResult == "OK") || (methodResult.StartsWith("Not Enough")))
                                currentTransaction.Commit();
                            else
                                currentTransaction.Rollback();
                        }

                    }
                    catch (Exception exc)
                    {
                        // The exception message replaces the result, and a locally begun
                        // transaction is rolled back even if the message happens to start with
                        // "Not Enough".
                        methodResult = exc.Message;
                        if (sqlTransaction == null)
                            currentTransaction.Rollback();
                    }
                    finally
                    {
                        // Clearing the transaction leaves the command without a link to a
                        // transaction that is now finished or still owned by the caller.
                        sqlCommand.Transaction = null;
                    }
                }
            }

            return methodResult;
        }

    }
}
