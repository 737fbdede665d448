/*
 * Wraps five stored procedures behind the shared SqlManager connection: a filtered item search and
 * a return-item insert that hand back open readers, two line-start requests that return a status
 * string, and a serial-number request that returns a reader or throws. Each method builds a new
 * SqlCommand, declares typed parameters, then locks the instance, calls CheckConnection, fills the
 * values, binds the command to _sqlConnection and executes it. A returned reader is owned by the
 * caller, who must close it. The three methods that take an optional SqlTransaction use the
 * caller's transaction as given, or begin their own on the connection when none is passed.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Summary description for SqlManager.
    /// </summary>
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Searches items for a split order. Each of the four date filters is optional: a default
        /// DateTime means "no bound" and becomes SQL NULL. Lower bounds are cut to midnight and
        /// upper bounds are widened to the end of their day, so a bound like 2020-03-05 14:30 still
        /// matches rows from any time on 2020-03-05. The open reader is returned to the caller and
        /// is not closed here.
        /// </summary>
        public SqlDataReader ProcSearchItemSplitOrder(string parPntid, string parOrdtyp, string parOrdsplit
              , string parOrdline, string parMacgrp, string parMatTyp, string parMatID, string parProdId
            , string parQTYUom, string parSerNoFrom, string parSerNoTo, string parLot
            , DateTime parEXPDateFrom, DateTime parEXPDateTo, DateTime parENDDateFrom, DateTime parENDDateTo
            , string parSiteLocationPO)
        {
            SqlCommand cmd = null;

            cmd = new SqlCommand();			// probably create new cmd 
            cmd.CommandText = "dbo.ProcSearchItemSplitOrder";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 24, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDLINE", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MATTYP", SqlDbType.VarChar, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MATID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PRODID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QTYUOM", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SERNOFROM", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SERNOTO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LOTNO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // The date parameters get only a type here; their values, or DBNull, are set once the
            // sentinel checks below have run.
            cmd.Parameters.Add(new SqlParameter("@EXPDATFROM", SqlDbType.DateTime));
            cmd.Parameters.Add(new SqlParameter("@EXPDATTO", SqlDbType.DateTime));
            cmd.Parameters.Add(new SqlParameter("@ENDDATFROM", SqlDbType.DateTime));
            cmd.Parameters.Add(new SqlParameter("@ENDDATTO", SqlDbType.DateTime));
            cmd.Parameters.Add(new SqlParameter("@SITELOCATIONPO", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, string.Empty));
            SqlDataReader oResult = null;
            // Parameter values are filled and the command is executed while this instance is
            // locked, so other callers using the same lock cannot run a command on the shared
            // connection at the same time. The nested lock on the same object is re-entrant and
            // adds nothing beyond the outer one.
            lock (this)
            {

                CheckConnection();

                lock (this)
                {
                    cmd.Parameters["@PNTID"].Value = parPntid;
                    cmd.Parameters["@ORDTYP"].Value = parOrdtyp;
                    cmd.Parameters["@ORDSPLIT"].Value = parOrdsplit;
                    cmd.Parameters["@ORDLINE"].Value = parOrdline;
                    cmd.Parameters["@MACGRP"].Value = parMacgrp;
                    cmd.Parameters["@MATTYP"].Value = parMatTyp;
                    cmd.Parameters["@MATID"].Value = parMatID;
                    cmd.Parameters["@PRODID"].Value = parProdId;
                    cmd.Parameters["@QTYUOM"].Value = parQTYUom;
                    cmd.Parameters["@SERNOFROM"].Value = parSerNoFrom;
                    cmd.Parameters["@SERNOTO"].Value = parSerNoTo;
                    cmd.Parameters["@LOTNO"].Value = parLot;
                    // new DateTime() is 0001-01-01, which is below the earliest value SQL Server
                    // datetime accepts (1753-01-01). It is therefore used as the "not given"
                    // marker and sent as NULL, not as a value.
                    if (parEXPDateFrom == new DateTime())
                    {
                        cmd.Parameters["@EXPDATFROM"].Value = DBNull.Value;
                    }
                    else
                    {
                        // Dropping the time makes the lower bound start at midnight, e.g.
                        // 2020-03-05 14:30 becomes 2020-03-05 00:00.
                        parEXPDateFrom = parEXPDateFrom.Date;
                        cmd.Parameters["@EXPDATFROM"].Value = parEXPDateFrom;  
                    }
                    if (parEXPDateTo == new DateTime())
                    {
                        cmd.Parameters["@EXPDATTO"].Value = DBNull.Value;
                    }
                    else
                    {
                        // Truncating and adding a day gives the next midnight. The -3 ms step
                        // below then pulls it back into the requested day. A date of 9999-12-31
                        // makes AddDays throw ArgumentOutOfRangeException.
                        parEXPDateTo = parEXPDateTo.Date;
                        parEXPDateTo = parEXPDateTo.AddDays(1);
                        // The upper bound is widened to the last datetime value of the given day so
                        // the whole day is included, e.g. 2020-03-05 14:30 becomes 2020-03-05
                        // 23:59:59.997. SQL Server datetime rounds to 1/300 second, so .997 is
                        // the last value still on the same day.
                        parEXPDateTo = parEXPDateTo.AddMilliseconds(-3);
                        cmd.Parameters["@EXPDATTO"].Value = parEXPDateTo; 
                    }  
                    // The end-date range uses the same sentinel and the same truncation rules as
                    // the expiry range above.
                    if (parENDDateFrom == new DateTime())
                    {
                        cmd.Parameters["@ENDDATFROM"].Value = DBNull.Value;
                    }
                    else
                    {
                        parENDDateFrom = parENDDateFrom.Date; 
                        cmd.Parameters["@ENDDATFROM"].Value = parENDDateFrom; 
                    }
                    if (parENDDateTo == new DateTime())
                    {
                        cmd.Parameters["@ENDDATTO"].Value = DBNull.Value;
                    }
                    else
                    {
                        parENDDateTo = parENDDateTo.Date;
                        parENDDateTo = parENDDateTo.AddDays(1);
                        // Same end-of-day widening as the expiry upper bound; a date-only value of
                        // 2020-03-05 becomes 2020-03-05 23:59:59.997.
                        parENDDateTo = parENDDateTo.AddMilliseconds(-3);
                        cmd.Parameters["@ENDDATTO"].Value = parENDDateTo; 
                    }
                    cmd.Parameters["@SITELOCATIONPO"].Value = parSiteLocationPO;
                    cmd.Connection = this._sqlConnection;
                    // No transaction is set on this command. Exceptions from ExecuteReader are not
                    // caught and reach the caller.
                    oResult = cmd.ExecuteReader();
                }
            }

            // The lock is released here, but the reader stays open on the shared connection until
            // the caller closes it.
            return oResult;

        }

        /// <summary>
        /// Creates a return item for a corresponding follow-up goods movement
        /// </summary>
        public SqlDataReader ProcCreateReturnItem(SqlTransaction transaction, string plantId, string orderId, string orderSplit
            , string orderType, string itemId, string serialNumber, string gtinBox, string lotNumber
            , string lineStatus, DateTime expiryDate, bool isKnownOrder)
        {
            // The caller's transaction, which may be null, is attached as it is. This method never
            // commits or rolls back; that stays with the caller.
            SqlCommand cmd = new SqlCommand();
            cmd.Transaction = transaction;
            cmd.CommandText = "dbo.ProcCreateReturnItem";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@PlantId", SqlDbType.VarChar, 6, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@OrderId", SqlDbType.VarChar, 24, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@OrderSplit", SqlDbType.VarChar, 24, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@OrderType", SqlDbType.VarChar, 6, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ItemId", SqlDbType.VarChar, 20, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SerialNumber", SqlDbType.VarChar, 20, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@GtinBox", SqlDbType.VarChar, 14, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LotNumber", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LineStatus", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // Unlike the search method, the expiry date gets no sentinel handling. A default
            // DateTime is sent as-is, so it must lie inside the SQL datetime range or execution
            // fails.
            cmd.Parameters.Add(new SqlParameter("@ExpiryDate", SqlDbType.DateTime));
            // The bool is assigned directly and SqlClient sends it as a bit, true as 1 and false
            // as 0.
            cmd.Parameters.Add(new SqlParameter("@IsKnownOrder", SqlDbType.Bit));
            SqlDataReader oResult = null;
            lock (this)
            {
                CheckConnection();
                lock (this)
                {
                    cmd.Parameters["@PlantId"].Value = plantId;
                    cmd.Parameters["@OrderId"].Value = orderId;
                    cmd.Parameters["@OrderSplit"].Value = orderSplit;
                    cmd.Parameters["@OrderType"].Value = orderType;
                    cmd.Parameters["@ItemId"].Value = itemId;
                    cmd.Parameters["@SerialNumber"].Value = serialNumber;
                    cmd.Parameters["@GtinBox"].Value = gtinBox;
                    cmd.Parameters["@LotNumber"].Value = lotNumber;
                    cmd.Parameters["@LineStatus"].Value = lineStatus;
                    cmd.Parameters["@ExpiryDate"].Value = expiryDate;
                    cmd.Parameters["@IsKnownOrder"].Value = isKnownOrder;

                    cmd.Connection = this._sqlConnection;
                    // The reader is returned open to the caller. Any exception is left to
                    // propagate.
                    oResult = cmd.ExecuteReader();
                }
            }

            return oResult;
        }

        public string ProcAskStartLine(string parPntid, string parLine, string parModule, int parSuppNumber,
            int parPercOverload,bool parMulti, int parFormat, string parPrefix1Type, string parPrefix2Type, string parPrefix, 
            string parSNType, int parRandom, string parsnxml , int parQuantity, string parSSCC, SqlTransaction sqlTransaction)
        {
            string oResult = "";

            SqlCommand cmd = null;

            cmd = new SqlCommand();			// probably create new cmd 
            cmd.CommandText = "dbo.ProcAskStartLine";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, true, 10, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QUANTITY", SqlDbType.Int, 4,ParameterDirection.Input, true, 0,0, null,DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MULTIORDER" , SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@FORMAT", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PREFIX1TYPE", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PREFIX2TYPE", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PREFIX", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SNTYPE", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@RANDOMMES", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // Carries the uppercased parsnxml text, declared with a size of up to 1000 characters.
            cmd.Parameters.Add(new SqlParameter("@SN", SqlDbType.VarChar, 1000, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@SSCC", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // Output parameter through which the procedure reports its status. Its value is read
            // only after ExecuteNonQuery has finished.
            cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null)); 
         
            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    // When the caller supplies a transaction, the command joins it. Otherwise a
                    // new one is started on the shared connection, and this method alone is
                    // responsible for ending it below.
                    SqlTransaction t = (sqlTransaction != null ? sqlTransaction : _sqlConnection.BeginTransaction());
                    try
                    {
                   
                        cmd.Transaction = t;
                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@MACGRP"].Value = parLine; 
                        cmd.Parameters["@MACID"].Value = parModule;
                        cmd.Parameters["@QUANTITY"].Value = parQuantity; 
                        cmd.Parameters["@FORMAT"].Value = parFormat;
                        // ToUpper is called on several string arguments, so a null in any of them
                        // throws NullReferenceException. That exception is caught below: its
                        // message is returned and any transaction this method started is rolled
                        // back.
                        cmd.Parameters["@PREFIX1TYPE"].Value = parPrefix1Type.ToUpper();
                        cmd.Parameters["@PREFIX2TYPE"].Value = parPrefix2Type.ToUpper();
                        cmd.Parameters["@PREFIX"].Value = parPrefix;
                        cmd.Parameters["@SNTYPE"].Value = parSNType.ToUpper();
                        cmd.Parameters["@RANDOMMES"].Value = parRandom; 
                        cmd.Parameters["@SN"].Value = parsnxml.ToUpper();
                        cmd.Parameters["@SSCC"].Value = parSSCC.ToUpper();
                        if (parMulti) cmd.Parameters["@MULTIORDER"].Value = 'Y'; else cmd.Parameters["@MULTIORDER"].Value = 'N';
                        cmd.Connection = this._sqlConnection;
                        cmd.ExecuteNonQuery();

                        // If the procedure leaves @data as NULL, Value is DBNull and ToString()
                        // gives "". That does not match "OK", so an own transaction is rolled
                        // back.
                        oResult = cmd.Parameters["@data"].Value.ToString();
                        if (sqlTransaction == null)
                        {
                            // The comparisons are case-sensitive. "OK" must match exactly, while
                            // any status that contains the text "NO SN" also counts as success and
                            // is committed.
                            if ((oResult == "OK") || (oResult.Contains("NO SN")))
                                t.Commit();
                            else
                                t.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Error text is returned through the same channel as status strings, so
                        // callers have to treat anything other than "OK" as a failure message.
                        oResult = ex.Message;
                        // Only a transaction started here is rolled back; a caller's transaction
                        // is left for the caller to end.
                        if (sqlTransaction == null) 
                            t.Rollback();
                    }
                    cmd.Transaction = null;
                }
            }
            return oResult;
        }

        public SqlDataReader ProcSNRequest(string parPntid, string parMacGrp
            , string parMacId, string parOrtdTyp, string parOrdId, string parOrdLine, int parQuantity
            , string parSSCC, string parProdId, string parKeyVal, string parFilterval, SqlTransaction sqlTransaction)
        {
            // Holds the status text; the method returns the reader oResult1, not this string.
            string oResult = "";

            SqlCommand cmd = null;

            cmd = new SqlCommand();		
            cmd.CommandText = "dbo.ProcSNRequest";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4,ParameterDirection.ReturnValue, true, 10,0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0,0,null,DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0,0,null,DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0,0,null,DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6,ParameterDirection.Input, true, 0,0,null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@LINID", SqlDbType.VarChar, 6, ParameterDirection.Input, true, 0,0,null,DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QUANTITY", SqlDbType.Int, 4, ParameterDirection.Input, true, 0,0,null,DataRowVersion.Current, null));
            // @SSCC and @FILTERVAL are each declared with one character; @KEYVAL allows ten.
            cmd.Parameters.Add(new SqlParameter("@SSCC", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null)); 
            cmd.Parameters.Add(new SqlParameter("@PRODID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null)); 
            cmd.Parameters.Add(new SqlParameter("@KEYVAL", SqlDbType.VarChar, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null)); 
            cmd.Parameters.Add(new SqlParameter("@FILTERVAL", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            SqlDataReader oResult1 = null;
            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    // Chooses between the caller's transaction and a new one on the shared
                    // connection, the same way ProcAskStartLine does.
                    SqlTransaction t = (sqlTransaction != null ? sqlTransaction : _sqlConnection.BeginTransaction()); 
                    try
                    {

                        cmd.Transaction = t;
                        cmd.Parameters["@PNTID"].Value = parPntid; 
                        cmd.Parameters["@MACGRP"].Value = parMacGrp; 
                        cmd.Parameters["@MACID"].Value = parMacId;
                        cmd.Parameters["@ORDTYP"].Value = parOrtdTyp;
                        cmd.Parameters["@ORDID"].Value = parOrdId;
                        cmd.Parameters["@LINID"].Value = parOrdLine;
                        cmd.Parameters["@QUANTITY"].Value = parQuantity;
                        cmd.Parameters["@SSCC"].Value = parSSCC.ToUpper();
                        cmd.Parameters["@PRODID"].Value = parProdId;
                        cmd.Parameters["@KEYVAL"].Value = parKeyVal;
                        cmd.Parameters["@FILTERVAL"].Value = parFilterval;
                        cmd.Connection = this._sqlConnection;
                        oResult1 = cmd.ExecuteReader();

                        // The status starts as "OK", so a null @data value is treated as success.
                        oResult = "OK"; 

                        if (cmd.Parameters["@data"].Value != null)
                          oResult = cmd.Parameters["@data"].Value.ToString();

                        // Raising ArcException here routes a non-OK status through the same catch
                        // block as any other failure, so the reader is closed and the rollback
                        // runs.
                        if (oResult != "OK")
                            throw new ArcException(oResult); 
                    }
                    catch (Exception ex)
                    {
                        oResult = ex.Message;
                        // The reader is closed before the rollback so the rollback is not sent
                        // while the reader still occupies the connection.
                        if ((oResult1 != null) && (!oResult1.IsClosed)) oResult1.Close();
                        if (sqlTransaction == null)
                            t.Rollback();
                        // Rethrows to the caller after cleanup; the thrown exception could be the
                        // ArcException from above or any error from execution.
                        throw ex;
                    }
                }
            }

            return oResult1; 
        }

        public string ProcAskStartLineSup(string parPntid, string parLine, string parModule, int parFormat, 
            string parPrefix1Type, string parPrefix2Type, string parPrefix, int parRandom,
            int parQuantity, string parQtyuom, SqlTransaction sqlTransaction)
        {
            string oResult = "";

            SqlCommand cmd = null; 

            cmd = new SqlCommand();		
            cmd.CommandText = "dbo.ProcAskStartLineSup";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4,ParameterDirection.ReturnValue, true, 10,0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6,ParameterDirection.Input, true, 0,0,null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACGRP", SqlDbType.VarChar, 20,ParameterDirection.Input, true, 0,0,null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@MACID", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@QUANTITY", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@FORMAT", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PREFIX1TYPE", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PREFIX2TYPE", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@PREFIX", SqlDbType.VarChar, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // This procedure names its random setting @RANDOM, whereas ProcAskStartLine sends
            // @RANDOMMES.
            cmd.Parameters.Add(new SqlParameter("@RANDOM", SqlDbType.Int, 4, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // The unit of measure is declared with one character here, whereas the search method
            // declares @QTYUOM with six.
            cmd.Parameters.Add(new SqlParameter("@QTYUOM", SqlDbType.VarChar, 1, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            cmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null)); 
         
            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    SqlTransaction t = (sqlTransaction != null ? sqlTransaction : _sqlConnection.BeginTransaction());
                    try
                    {
                   
                        cmd.Transaction = t;
                        cmd.Parameters["@PNTID"].Value = parPntid;
                        cmd.Parameters["@MACGRP"].Value = parLine; 
                        cmd.Parameters["@MACID"].Value = parModule;
                        cmd.Parameters["@QUANTITY"].Value = parQuantity; 
                        cmd.Parameters["@FORMAT"].Value = parFormat;
                        cmd.Parameters["@PREFIX1TYPE"].Value = parPrefix1Type.ToUpper();
                        cmd.Parameters["@PREFIX2TYPE"].Value = parPrefix2Type.ToUpper();
                        cmd.Parameters["@PREFIX"].Value = parPrefix;
                        cmd.Parameters["@RANDOM"].Value = parRandom;
                        cmd.Parameters["@QTYUOM"].Value = parQtyuom; 
                        cmd.Connection = this._sqlConnection;
                        cmd.ExecuteNonQuery();

                        // A NULL @data gives "" through DBNull.ToString(), which fails the "OK"
                        // check below and rolls back an own transaction.
                        oResult = cmd.Parameters["@data"].Value.ToString();
                        if (sqlTransaction == null)
                        {
                            if (oResult == "OK")
                                t.Commit();
                            else
                                t.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // As in ProcAskStartLine, errors raised after the transaction has begun
                        // are returned as text rather than thrown, and only a transaction started
                        // here is rolled back.
                        oResult = ex.Message;
                        if (sqlTransaction == null)
                            t.Rollback();
                    }
                    cmd.Transaction = null;
                }
            }

            return oResult;
        }
    }
}
