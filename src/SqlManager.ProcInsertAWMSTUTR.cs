/*
 * Each public method runs one version of a SQL Server stored procedure through ADO.NET. It builds
 * a StoredProcedure command with fixed-size VarChar parameters, turns bool options into
 * one-character text flags, binds the caller's strings, and executes on the instance's shared
 * _sqlConnection while holding a lock on the instance. The text of the @DATA output parameter
 * becomes the return value. If the caller passes a SqlTransaction, the command joins it and the
 * caller decides whether to commit. If the caller passes null, the method opens its own
 * transaction, rolls it back when @DATA reads "KO", commits otherwise, and rolls back and rethrows
 * on any exception. The versions differ in which flags and extra inputs they send, in the @DATA
 * size and in the timeout.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        public string ProcInsertAWMSTUTRv5WithSNCheck(string parItems, string parPntid, string parLine, string parModule,
            string parOrdTyp, string parOrdId, string parOrdLine, string parItemType, string parItemId,
            string parItemMst, string parQtyUom, SqlTransaction sqlTransaction, string isImportSnDataSup,
            string parViewNumber, bool parIsCheckValidityOfSN, bool parIsAcceptPrePrintedItems,
            bool parIsManualImportation, bool parIsNotUnpackPackedItems, bool parIsFather2DHelperCode,
            bool parIsChild2DHelperCode, bool parIsSendPreviousProduceItemSN)
        {
            // Each bool becomes a one-character string for a VarChar(1) parameter: true gives "1"
            // and false gives "0".
            var isNotUnpackPackedItems = parIsNotUnpackPackedItems ? "1" : "0";
            var isPrePrinted = parIsAcceptPrePrintedItems ? "1" : "0";
            var isCheckValidityOfSN = parIsCheckValidityOfSN ? "1" : "0";
            // This flag maps the other way round: parIsManualImportation = true sends "0" and
            // false sends "1".
            var isManualImportation = parIsManualImportation ? "0" : "1";
            var isFather2DHelperCode = parIsFather2DHelperCode ? "1" : "0";
            var isChild2DHelperCode = parIsChild2DHelperCode ? "1" : "0";
            var isSendPreviousProduceItemSN = parIsSendPreviousProduceItemSN ? "1" : "0";
            // Starts empty and is replaced by the @DATA text only after ExecuteNonQuery returns
            // normally.
            var res = "";
            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcInsertAWMSTUTRv5WithSNCheck";
            cmd.CommandType = CommandType.StoredProcedure;
            // SqlParameter arguments, in order: name, type, size, direction, nullable, precision,
            // scale, source column, row version, value. The value is left null here and filled in
            // inside the lock.
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
                true, 10, 0, null, DataRowVersion.Current, null));
            // Input VarChar parameters have explicit sizes, and SqlClient truncates longer input
            // strings to that size. So @SN carries at most 8000 characters, and a 7-character
            // parPntid arrives as its first 6.
            cmd.Parameters.Add(new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MATTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMMST", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QTYUOM", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            // isImportSnDataSup is passed through as the caller's string rather than converted
            // from a bool. With size 1, only its first character reaches the procedure.
            cmd.Parameters.Add(new SqlParameter("@isImportSnDataSup", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ViewNumber", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0,
                0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@isCheckValidityOfSN", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@isPrePrinted", SqlDbType.VarChar, 1, ParameterDirection.Input, true,
                0, 0, null, DataRowVersion.Current, null));
            // These five flag parameters are added without the @ prefix. The assignments below
            // look them up by exactly these names.
            cmd.Parameters.Add(new SqlParameter("isManualImportation", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("isNotUnpackPackedItems", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("isFather2DHelperCode", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("isChild2DHelperCode", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("isSendPreviousProduceItemSN", SqlDbType.VarChar, 1,
                ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // The output parameter's declared size caps the text read back. Here it is up to 200
            // characters, which is then compared against "KO" and returned.
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 200, ParameterDirection.Output, true, 0, 0,
                null, DataRowVersion.Current, null));
            // Every method here locks the same instance, so calls on one SqlManager run one at a
            // time. Their commands and transactions therefore never interleave on the shared
            // connection.
            lock (this)
            {
                // The connection check runs before any use of _sqlConnection, under the same lock.
                CheckConnection();
                // The current thread already holds this monitor, so this second lock re-enters at
                // once without blocking.
                lock (this)
                {
                    // A caller-supplied transaction must belong to _sqlConnection, or SqlClient
                    // rejects the command. Passing null makes this call the owner of a new
                    // transaction, which the later sqlTransaction == null checks rely on.
                    var tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
                    try
                    {
                        // The command must be enlisted before it runs. SqlClient refuses to
                        // execute a command on a connection with a pending local transaction
                        // unless the command's Transaction is that transaction.
                        cmd.Transaction = tran;
                        // Caller names differ from the procedure's: parItems goes to @SN, parLine
                        // to @MACGRP, parModule to @MACID, parOrdLine to @LINID and parItemType to
                        // @MATTYP.
                        cmd.Parameters["@SN"].Value = parItems;
                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@MACGRP"].Value = parLine;
                        cmd.Parameters["@MACID"].Value = parModule;
                        cmd.Parameters["@ORDTYP"].Value = parOrdTyp;
                        cmd.Parameters["@ORDID"].Value = parOrdId;
                        cmd.Parameters["@LINID"].Value = parOrdLine;
                        cmd.Parameters["@MATTYP"].Value = parItemType;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@ITEMMST"].Value = parItemMst;
                        cmd.Parameters["@QTYUOM"].Value = parQtyUom;
                        cmd.Parameters["@isImportSnDataSup"].Value = isImportSnDataSup;
                        cmd.Parameters["@ViewNumber"].Value = parViewNumber;
                        cmd.Parameters["@isCheckValidityOfSN"].Value = isCheckValidityOfSN;
                        cmd.Parameters["@isPrePrinted"].Value = isPrePrinted;
                        cmd.Parameters["isManualImportation"].Value = isManualImportation;
                        cmd.Parameters["isNotUnpackPackedItems"].Value = isNotUnpackPackedItems;
                        cmd.Parameters["isFather2DHelperCode"].Value = isFather2DHelperCode;
                        cmd.Parameters["isChild2DHelperCode"].Value = isChild2DHelperCode;
                        cmd.Parameters["isSendPreviousProduceItemSN"].Value = isSendPreviousProduceItemSN;

                        // The command is created fresh on each call and attached to the shared
                        // connection only now, so no parameter values carry over between calls.
                        cmd.Connection = _sqlConnection;
                        // Allows 120 seconds, double the 60 used by the v4 and v3 methods. After
                        // that SqlClient throws a timeout exception, which takes the catch path
                        // below.
                        cmd.CommandTimeout = 120;
                        cmd.ExecuteNonQuery();
                        // Output values are readable only after ExecuteNonQuery returns. If the
                        // procedure leaves @DATA NULL, Value is DBNull and ToString yields an
                        // empty string, which differs from "KO", so an owned transaction commits.
                        res = cmd.Parameters["@DATA"].Value.ToString();
                        // A caller-owned transaction is left open whatever @DATA says. A "KO"
                        // reaches that caller only through the return value, and the caller must
                        // roll back.
                        if (sqlTransaction == null)
                        {
                            // Only the exact text "KO" rolls back, and the comparison is
                            // case-sensitive. For example, "OK" commits, "KO" rolls back and "ko"
                            // commits.
                            if (res != "KO")
                                tran.Commit();
                            else
                                tran.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        res = ex.Message;
                        // Only a transaction this call began is rolled back here; a caller's
                        // transaction stays open for the caller to handle.
                        if (sqlTransaction == null)
                            tran.Rollback();
                        // throw; rethrows the original exception with its stack trace intact, so a
                        // failed call never returns a string.
                        throw;
                    }

                    // Reached only when no exception occurred. It detaches the command from the
                    // transaction, which has already been committed, rolled back or left to the
                    // caller.
                    cmd.Transaction = null;
                }
            }

            // The returned text is whatever @DATA held, including "KO", truncated to the declared
            // output size.
            return res;
        }

        /// <summary>
        /// Runs dbo.ProcInsertAWMSTUTRv4WithSNCheck with the same flow as the v5 method. It omits
        /// the two helper-code flags and the previous-produce flag, and uses a 60-second timeout.
        /// </summary>
        public string ProcInsertAWMSTUTRv4WithSNCheck(string parItems, string parPntid, string parLine, string parModule,
            string parOrdTyp, string parOrdId, string parOrdLine, string parItemType, string parItemId,
            string parItemMst, string parQtyUom, SqlTransaction sqlTransaction, string isImportSnDataSup,
            string parViewNumber, bool parIsCheckValidityOfSN, bool parIsAcceptPrePrintedItems,
            bool parIsManualImportation, bool parIsNotUnpackPackedItems)
        {
            // Same conversion as v5: true becomes "1" and false becomes "0" for each flag except
            // manual importation.
            var isNotUnpackPackedItems = parIsNotUnpackPackedItems ? "1" : "0";
            var isPrePrinted = parIsAcceptPrePrintedItems ? "1" : "0";
            var isCheckValidityOfSN = parIsCheckValidityOfSN ? "1" : "0";
            // Same reversed mapping as in v5: parIsManualImportation = true sends "0".
            var isManualImportation = parIsManualImportation ? "0" : "1";
            var res = "";
            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcInsertAWMSTUTRv4WithSNCheck";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue,
                true, 10, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MATTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMMST", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QTYUOM", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0,
                null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@isImportSnDataSup", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ViewNumber", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0,
                0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@isCheckValidityOfSN", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@isPrePrinted", SqlDbType.VarChar, 1, ParameterDirection.Input, true,
                0, 0, null, DataRowVersion.Current, null));
            // Like the v5 flags, these two are named without @ and are found below by the same
            // names.
            cmd.Parameters.Add(new SqlParameter("isManualImportation", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("isNotUnpackPackedItems", SqlDbType.VarChar, 1, ParameterDirection.Input,
                true, 0, 0, null, DataRowVersion.Current, null));
            // The 200-character output matches v5, so results of up to that length come back
            // whole.
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 200, ParameterDirection.Output, true, 0, 0,
                null, DataRowVersion.Current, null));
            // This takes the same instance lock as the other methods, so a v4 call waits for any
            // v5, v3 or v2 call running on this object.
            lock (this)
            {
                CheckConnection();
                lock (this)
                {
                    // Same ownership rule as v5: with null, this call begins the transaction and
                    // also ends it on every path.
                    var tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
                    try
                    {
                        cmd.Transaction = tran;
                        cmd.Parameters["@SN"].Value = parItems;
                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@MACGRP"].Value = parLine;
                        cmd.Parameters["@MACID"].Value = parModule;
                        cmd.Parameters["@ORDTYP"].Value = parOrdTyp;
                        cmd.Parameters["@ORDID"].Value = parOrdId;
                        cmd.Parameters["@LINID"].Value = parOrdLine;
                        cmd.Parameters["@MATTYP"].Value = parItemType;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@ITEMMST"].Value = parItemMst;
                        cmd.Parameters["@QTYUOM"].Value = parQtyUom;
                        cmd.Parameters["@isImportSnDataSup"].Value = isImportSnDataSup;
                        cmd.Parameters["@ViewNumber"].Value = parViewNumber;
                        cmd.Parameters["@isCheckValidityOfSN"].Value = isCheckValidityOfSN;
                        cmd.Parameters["@isPrePrinted"].Value = isPrePrinted;
                        cmd.Parameters["isManualImportation"].Value = isManualImportation;
                        cmd.Parameters["isNotUnpackPackedItems"].Value = isNotUnpackPackedItems;

                        cmd.Connection = _sqlConnection;
                        // Sixty seconds before SqlClient aborts the call and the
                        // rollback-and-rethrow path runs.
                        cmd.CommandTimeout = 60;
                        cmd.ExecuteNonQuery();
                        // A NULL @DATA reads as an empty string here and commits an owned
                        // transaction.
                        res = cmd.Parameters["@DATA"].Value.ToString();
                        // With a caller's transaction, neither commit nor rollback happens, even
                        // on "KO".
                        if (sqlTransaction == null)
                        {
                            if (res != "KO")
                                tran.Commit();
                            else
                                tran.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown below, so this call returns no string to the
                        // caller.
                        res = ex.Message;
                        // Rollback applies only to the transaction this call began.
                        if (sqlTransaction == null)
                            tran.Rollback();
                        throw;
                    }

                    // Cleared only after a normal run; the exception path leaves the method before
                    // this line.
                    cmd.Transaction = null;
                }
            }

            // The text returned is the @DATA output as read after execution, including "KO".
            return res;
        }

        public string ProcInsertAWMSTUTRv3(string parItems, string parPntid, string parLine, string parModule, string parOrdTyp,
            string parOrdId, string parOrdLine, string parItemType, string parItemId, string parItemMst, string parQtyUom,
            SqlTransaction sqlTransaction, string isImportSnDataSup, string parViewNumber)
        {

            // Stays empty unless execution succeeds, since any exception leaves the method through
            // the rethrow.
            var res = "";
            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcInsertAWMSTUTRv3";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MATTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMMST", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QTYUOM", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // The import flag is sent as the caller's string; at size 1, a longer value keeps only
            // its first character.
            cmd.Parameters.Add(new SqlParameter("@isImportSnDataSup", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // @ViewNumber is capped at 6 characters, the same as in the v4 and v5 calls.
            cmd.Parameters.Add(new SqlParameter("@ViewNumber", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // @DATA is only 5 characters wide here, so a longer result comes back as its first 5
            // characters. "KO" fits, so the commit-or-rollback test still sees it whole.
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 5, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));
            // Same instance lock and re-entrant inner lock as the other versions.
            lock (this)
            {
                CheckConnection();
                lock (this)
                {
                    // A null sqlTransaction makes this call responsible for committing or rolling
                    // back its own transaction.
                    var tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
                    try
                    {
                        cmd.Transaction = tran;
                        cmd.Parameters["@SN"].Value = parItems;
                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@MACGRP"].Value = parLine;
                        cmd.Parameters["@MACID"].Value = parModule;
                        cmd.Parameters["@ORDTYP"].Value = parOrdTyp;
                        cmd.Parameters["@ORDID"].Value = parOrdId;
                        cmd.Parameters["@LINID"].Value = parOrdLine;
                        cmd.Parameters["@MATTYP"].Value = parItemType;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@ITEMMST"].Value = parItemMst;
                        cmd.Parameters["@QTYUOM"].Value = parQtyUom;
                        cmd.Parameters["@isImportSnDataSup"].Value = isImportSnDataSup;
                        cmd.Parameters["@ViewNumber"].Value = parViewNumber;

                        cmd.Connection = _sqlConnection;
                        // Sixty seconds, as in v4.
                        cmd.CommandTimeout = 60;
                        cmd.ExecuteNonQuery();
                        // DBNull reads as an empty string, which is treated as success.
                        res = cmd.Parameters["@DATA"].Value.ToString();
                        // Only an owned transaction is finished here; "KO" under a caller's
                        // transaction is left for the caller.
                        if(sqlTransaction==null)
                        {
                            if (res != "KO")
                                tran.Commit();
                            else
                                tran.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown below, so this call returns no string to the
                        // caller.
                        res = ex.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                        throw;
                    }
                    // Reached only on the success path.
                    cmd.Transaction = null;
                }
            }

            // Returns at most 5 characters of procedure output.
            return res;
        }

        public string ProcInsertAWMSTUTRv2(string parItems, string parPntid, string parLine, string parModule, string parOrdTyp,
            string parOrdId, string parOrdLine, string parItemType, string parItemId, string parItemMst, string parQtyUom,
            SqlTransaction sqlTransaction, string isImportSnDataSup,string parViewNumber, string parSTADEC)
        {

            // Replaced by the @DATA text only when the procedure call completes without an
            // exception.
            var res = "";
            SqlCommand cmd = null;
            cmd = new SqlCommand();
            cmd.CommandText = "dbo.ProcInsertAWMSTUTRv2";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SN", SqlDbType.VarChar, 8000, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MATTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ITEMMST", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QTYUOM", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@isImportSnDataSup", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ViewNumber", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // parSTADEC is capped at 5 characters; anything longer is truncated before it reaches
            // the procedure.
            cmd.Parameters.Add(new SqlParameter("@STADEC", SqlDbType.VarChar, 5, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // As in v3, the output is capped at 5 characters, which still holds "KO" intact.
            cmd.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 5, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));
            // Shares the instance lock with the other versions, so this call never overlaps
            // another on the same connection.
            lock (this)
            {
                CheckConnection();
                lock (this)
                {
                    // The caller's transaction is used as is; with null, this call opens and
                    // closes its own.
                    var tran = sqlTransaction ?? _sqlConnection.BeginTransaction();
                    try
                    {
                        cmd.Transaction = tran;
                        cmd.Parameters["@SN"].Value = parItems;
                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@MACGRP"].Value = parLine;
                        cmd.Parameters["@MACID"].Value = parModule;
                        cmd.Parameters["@ORDTYP"].Value = parOrdTyp;
                        cmd.Parameters["@ORDID"].Value = parOrdId;
                        cmd.Parameters["@LINID"].Value = parOrdLine;
                        cmd.Parameters["@MATTYP"].Value = parItemType;
                        cmd.Parameters["@ITEMID"].Value = parItemId;
                        cmd.Parameters["@ITEMMST"].Value = parItemMst;
                        cmd.Parameters["@QTYUOM"].Value = parQtyUom;
                        cmd.Parameters["@isImportSnDataSup"].Value = isImportSnDataSup;
                        cmd.Parameters["@ViewNumber"].Value = parViewNumber;
                        // STADEC is the only input this version adds to the v3 inputs, and it is
                        // bound with the others before execution.
                        cmd.Parameters["@STADEC"].Value = parSTADEC;

                        cmd.Connection = _sqlConnection;
                        // Runs with the default 30-second timeout, the shortest of the four
                        // versions.
                        cmd.ExecuteNonQuery();
                        // A NULL @DATA reads as an empty string and counts as success.
                        res = cmd.Parameters["@DATA"].Value.ToString();
                        // The "KO" check only finishes a transaction this call began.
                        if (sqlTransaction == null)
                        {
                            if (res != "KO")
                                tran.Commit();
                            else
                                tran.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is rethrown below, so this call returns no string to the
                        // caller.
                        res = ex.Message;
                        if (sqlTransaction == null)
                            tran.Rollback();
                        throw;
                    }
                    // Cleared only when execution and the commit or rollback succeeded.
                    cmd.Transaction = null;
                }
            }

            // Returns the truncated @DATA text, "KO" included.
            return res;
        }

        /// <summary>
        /// Shorter overload for callers that have no view number, import flag or STADEC value. It
        /// forwards to the full v2 method, so the same lock, transaction and "KO" rules apply.
        /// </summary>
        public string ProcInsertAWMSTUTRv2(string parItems, string parPntid, string parLine, string parModule, string parOrdTyp,
            string parOrdId, string parOrdLine, string parItemType, string parItemId, string parItemMst, string parQtyUom,
            SqlTransaction sqlTransaction)
        {
            // Forwards "0" as isImportSnDataSup and empty strings for parViewNumber and parSTADEC,
            // with all other arguments passed through unchanged.
            return ProcInsertAWMSTUTRv2(parItems, parPntid, parLine, parModule, parOrdTyp, parOrdId, parOrdLine, parItemType,
                parItemId, parItemMst, parQtyUom, sqlTransaction, "0", "","");
        }
    }
}
