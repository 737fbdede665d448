/*
 * Adds database routines to the SqlManager partial class for repairing box quantities, reading and
 * updating good-receipt sampling counts, listing order-line GTINs and batches, creating
 * good-receipt items, and reading single rows from two tables. Most methods build a SqlParameter
 * array, call a stored procedure through ExecuteQuery or ExecuteNonQuery, and turn an unsuccessful
 * result into an ArcException. GetSMPKHD and GetFMSERNO instead catch every failure and return a
 * "$|$|$" placeholder. GlobalFixItemBoxQuantity opens its own transaction and uses a background
 * worker for progress and cancellation. The Create methods join a transaction that the caller
 * passes in, and GetAWMSTUTR_ItemsExpectedItem only builds a query for the caller to run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Repairs stored box quantities for each listed item inside one transaction. If the item's
        /// own carrier is a Box or Undefined package type, its QTYBOX is forced to 1. For any other
        /// package type, the item's top-parent hierarchy is loaded and linked, and every carrier
        /// returned by CheckAndFixHomogeneity is written back. Returns false after a rollback when
        /// cancelled and true after commit. Any exception rolls back and is rethrown. An empty list
        /// commits an empty transaction and reports "0 / 0".
        /// </summary>
        public bool GlobalFixItemBoxQuantity(string plantId, IList<AwmItemId> corruptItems, ArcBackGroundWorker backgroundWorker)
        {
            // Declared outside the try block so the catch block can roll back a transaction that
            // has already begun.
            SqlTransaction transaction = null;
            IList<SqlParameter> parameters = null;
            try
            {
                AwmItemId item;
                IList<CarrierBO> hierarchy = null;
                SqlQueryResult result = null;
                int count = corruptItems.Count;

                // The worker is optional, and every use of it below is guarded by a null check, so
                // a null worker runs the whole fix without progress or cancellation.
                if (backgroundWorker != null) 
                    backgroundWorker.PartialResultInterval = 5000;

                // All reads and updates share this single transaction, so a failure or cancel
                // partway through leaves none of the earlier items' fixes committed.
                transaction = BeginNewTransaction();
                for (int index = 0; index < count; index++)
                {
                    // Cancellation is checked only inside this PartialResultIsWanted branch, so in
                    // the loop a cancel is noticed only on iterations where that flag is true; the
                    // check after the loop catches the rest.
                    if (backgroundWorker != null && backgroundWorker.PartialResultIsWanted)
                    {
                        if (backgroundWorker.CancellationPending)
                        {
                            // Rolls back before returning false, so fixes already applied to
                            // earlier items in this call are undone.
                            if (transaction != null) transaction.Rollback();
                            return false;
                        }
                        // Integer percent of items already finished: index 250 of count 1000 gives
                        // 100 * 250 / 1000 = 25. Multiplying first keeps small fractions from
                        // truncating to 0, and the first report is always 0.
                        backgroundWorker.ReportProgress(100 * index / count);
                        backgroundWorker.ReportPartialResult(new PartialResultEventArgs(new List<string>
                        {
                            "Items Updated: " + index + " / " + count
                        }));
                    }

                    item = corruptItems[index];
                    parameters = new List<SqlParameter>
                    {
                        new SqlParameter("@ID", item.ID)
                    };
                    // Reads the item's own carrier row inside the shared transaction. A failed
                    // read throws, which sends control to the rollback in the catch block.
                    result = ExecuteQuery("ProcGetItem", parameters.ToArray(), false, 30, transaction, CommandType.StoredProcedure);
                    if (!result.IsSuccess)
                        throw new ArcException(result.ErrorMessage);
                    // Exactly one row is required. Zero rows or several rows leave fatherObject
                    // null, and the item is skipped with no update.
                    CarrierBO fatherObject = result.Table.Rows.Count != 1
                        ? null
                        : new CarrierBO(result.Table.Rows[0]);
                    if (fatherObject == null) continue;

                    // Box and Undefined carriers are fixed directly here; every other package type
                    // goes through the hierarchy path in the else branch.
                    if (fatherObject.PackageType == PackagesType.Box || fatherObject.PackageType == PackagesType.Undefined)
                    {
                        // Writes only when the stored quantity is missing or differs from 1. A
                        // BoxQuantity of null or 12 triggers an update to 1, while a BoxQuantity
                        // of 1 costs only the read.
                        if (fatherObject.BoxQuantity == null || fatherObject.BoxQuantity != 1)
                        {
                            parameters = new List<SqlParameter>
                            {
                                new SqlParameter("@ID", fatherObject.ID),
                                new SqlParameter("@QTYBOX", 1)
                            };
                            SqlNonQueryResult nonQueryResult = ExecuteNonQuery("ProcUpdateCarrierQtyBox", parameters.ToArray(), transaction, CommandType.StoredProcedure);
                            if (!nonQueryResult.IsSuccess)
                                throw new ArcException("Failed to Fix QtyBox for: " + fatherObject.ItemId + " / " + fatherObject.SerialNumber);
                        }
                    }
                    else
                    {
                        // The hierarchy is fetched by the original item's ID, which is the same ID
                        // used above to load fatherObject.
                        parameters = new List<SqlParameter>
                        {
                            new SqlParameter("@ID", item.ID),
                        };
                        result = ExecuteQuery("ProcGetOrderLineTopParentHierarchy", parameters.ToArray(), false, 30, transaction, CommandType.StoredProcedure);
                        if (!result.IsSuccess)
                            throw new ArcException(result.ErrorMessage);

                        hierarchy = new List<CarrierBO>();
                        foreach (DataRow dataRow in result.Table.Rows)
                            hierarchy.Add(new CarrierBO(dataRow));
                        // The as-cast succeeds because hierarchy was just created as a
                        // List<CarrierBO>. Linking is done before the homogeneity check on the
                        // next step.
                        fatherObject.BuildParentalLinks(hierarchy as List<CarrierBO>, true);

                        // Each carrier returned by the check is saved with its BoxQuantity. A null
                        // quantity is sent as DBNull rather than 0.
                        foreach (CarrierBO carrierBo in fatherObject.CheckAndFixHomogeneity())
                        {
                            parameters = new List<SqlParameter>
                            {
                                new SqlParameter("@ID", carrierBo.ID),
                                new SqlParameter("@QTYBOX", carrierBo.BoxQuantity.HasValue 
                                    ? (object)carrierBo.BoxQuantity.GetValueOrDefault() : DBNull.Value)
                            };
                            SqlNonQueryResult nonQueryResult = ExecuteNonQuery("ProcUpdateCarrierQtyBox", parameters.ToArray(), transaction, CommandType.StoredProcedure);
                            if (!nonQueryResult.IsSuccess)
                                throw new ArcException("Failed to Fix QtyBox for: " + carrierBo.ItemId + " / " + carrierBo.SerialNumber);
                        }
                    }
                }

                // A cancel that arrives after the last in-loop check still rolls everything back.
                // The method then returns false without reporting 100 percent.
                if (backgroundWorker != null && backgroundWorker.CancellationPending)
                {
                    if (transaction != null) transaction.Rollback();
                    return false;
                }
                else
                {
                    // Commits only when every item has been processed and no cancel is pending.
                    if (transaction != null) transaction.Commit();
                }
                if (backgroundWorker != null)
                {
                    // The final report shows count / count even when some items were skipped for
                    // not having exactly one carrier row, because skips do not reduce the tally.
                    backgroundWorker.ReportProgress(100);
                    backgroundWorker.ReportPartialResult(new PartialResultEventArgs(new List<string>
                    {
                        "Items Updated: " + count + " / " + count
                    }));
                }
            }
            catch
            {
                // Any exception, including the ArcException thrown for a failed read or update,
                // undoes every change made in this call and is rethrown unchanged.
                if (transaction != null) transaction.Rollback();
                throw;
            }
            return true;
        }

        /// <summary>
        /// Returns the first column of each row from ProcGetOrderLinesGtinList as a string, in row
        /// order. A null plant or status ID is sent as DBNull, and the order type is sent by its
        /// enum name. A failed call throws with the short error message. An empty or missing table
        /// also throws, so callers never receive an empty list.
        /// </summary>
        public List<string> GetOrderLinesGtinList(string plantId, BaseRoutine.orderTypes orderType, string statudId, string lang)
        {
            List<string> gtinList = new List<string>();
            SqlParameter[] parameters =
            {
                new SqlParameter("@PlantID", (object)plantId ?? DBNull.Value),
                new SqlParameter("@OrderType", orderType.ToString()),
                new SqlParameter("@StatusID", (object)statudId ?? DBNull.Value)
            };

            SqlQueryResult result = ExecuteQuery("ProcGetOrderLinesGtinList", parameters, CommandType.StoredProcedure);
            if (!result.IsSuccess)
                throw new ArcException(result.ErrorMessageMini);

            if (result.Table == null || result.Table.Rows.Count == 0)
            {
                // When lang is "TR" the Turkish message is thrown; any other value, including
                // null, gets the English one.
                if (lang == "TR") throw new ArcException("GTIN bulunmuyor");
                throw new ArcException("No GTIN Available");
            }

            foreach (DataRow row in result.Table.Rows)
            {
                // DBNull.ToString() returns an empty string, so a NULL GTIN appears in the list as
                // "".
                gtinList.Add(row[0].ToString());
            }

            return gtinList;
        }

        /// <summary>
        /// Returns every row of ProcGetOrderLinesBatchList as a list of that row's column values,
        /// converted to strings and kept in column order. The GTIN filter is passed like the plant
        /// and status IDs, as DBNull when null. Failures and empty results throw in the same way as
        /// GetOrderLinesGtinList, with a batch-specific message.
        /// </summary>
        public List<List<string>> GetOrderLinesBatchList(string plantId,
            BaseRoutine.orderTypes orderType, string statusId, string gtin, string lang)
        {
            List<List<string>> batchList = new List<List<string>>();
            SqlParameter[] parameters =
            {
                new SqlParameter("@PlantID", (object)plantId ?? DBNull.Value),
                new SqlParameter("@OrderType", orderType.ToString()),
                new SqlParameter("@StatusID", (object)statusId ?? DBNull.Value),
                new SqlParameter("@Gtin", (object)gtin ?? DBNull.Value)
            };

            SqlQueryResult result = ExecuteQuery("ProcGetOrderLinesBatchList", parameters, CommandType.StoredProcedure);
            if (!result.IsSuccess)
                throw new ArcException(result.ErrorMessageMini);

            if (result.Table == null || result.Table.Rows.Count == 0)
            {
                if (lang == "TR") throw new ArcException("LOT bulunmuyor");
                throw new ArcException("No BATCH Available");
            }

            List<string> batch = null;
            foreach (DataRow row in result.Table.Rows)
            {
                // Each inner list is sized to the row's column count, so a three-column row yields
                // three strings, with database NULLs as empty strings.
                batch = new List<string>(row.ItemArray.Count());
                for (int i = 0; i < row.ItemArray.Count(); i++)
                    batch.Add(row[i].ToString());
                batchList.Add(batch);
            }

            return batchList;
        }

        /// <summary>
        /// Calls ProcCancelGoodReceiptSamplingCount for one box GTIN and lot within the plant. Each
        /// argument passes through IsNull before binding. Nothing is returned, and an unsuccessful
        /// result raises an ArcException with the short error message.
        /// </summary>
        public void CancelGoodReceiptSamplingCount(string plantId, string boxGtin, string boxLotNumber)
        {
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("@PlantID", IsNull(plantId)),
                new SqlParameter("@BoxGtin", IsNull(boxGtin)),
                new SqlParameter("@BoxLotNumber", IsNull(boxLotNumber))
            };

            SqlNonQueryResult result = ExecuteNonQuery("ProcCancelGoodReceiptSamplingCount", parameters, CommandType.StoredProcedure);
            if (result == null || !result.IsSuccess) 
                throw new ArcException(result.ErrorMessageMini);
        }

        /// <summary>
        /// Reads the sampling state for one box GTIN and lot and returns it as name-to-int pairs. A
        /// failed call or an empty result throws, with the Turkish message when lang is "TR". The
        /// keys FatherUom, ChildUom, Scanned, Asked and IsAllFinished are filled only when the
        /// result has exactly five columns. With any other column count, the method returns an
        /// empty dictionary instead of throwing.
        /// </summary>
        public Dictionary<string, int> GetGoodReceiptSamplingCount(string plantId, 
            string boxGtin, string boxLotNumber, string lang)
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("@PlantID", IsNull(plantId)),
                new SqlParameter("@BoxGtin", IsNull(boxGtin)),
                new SqlParameter("@BoxLotNumber", IsNull(boxLotNumber))
            };

            SqlQueryResult result = ExecuteQuery("ProcGetGoodReceiptSamplingCount", parameters, CommandType.StoredProcedure);
            if (!result.IsSuccess)
                throw new ArcException(result.ErrorMessageMini);

            if (result.Table == null || result.Table.Rows.Count == 0)
            {
                if (lang == "TR") throw new ArcException("Örnekleme mevcut değil");
                throw new ArcException("No Sampling Available");
            }

            if (result.Table.Columns.Count == 5)
            {
                // Only the first row is read. Each value is located by column name, so the
                // procedure may return the five columns in any order. Each unboxing cast to int
                // needs the column to hold an int, not a NULL or another numeric type.
                dictionary.Add("FatherUom", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("FatherUom")]);
                dictionary.Add("ChildUom", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("ChildUom")]);
                dictionary.Add("Scanned", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("Scanned")]);
                dictionary.Add("Asked", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("Asked")]);
                dictionary.Add("IsAllFinished", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("IsAllFinished")]);
            }
            return dictionary;
        }

        /// <summary>
        /// Sends the box GTIN and lot, the father and child UoM, item ID and serial number, and
        /// lang to ProcSetGoodReceiptSamplingCount. It returns the first result row in the same
        /// five-key form, and under the same five-column condition, as GetGoodReceiptSamplingCount.
        /// Unlike that getter, lang is also passed to the procedure itself.
        /// </summary>
        public Dictionary<string, int> SetGoodReceiptSamplingCount(string plantId, 
            string boxGtin, string boxLotNumber, int fatherUom, string fatherItemId, 
            string fatherSerialNumber, int childUom, string childItemId, 
            string childSerialNumber, string lang)
        {
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            // The int UoM values are boxed to object so they can go through the same IsNull helper
            // as the strings; a boxed int is never null.
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("@PlantID", IsNull(plantId)),
                new SqlParameter("@BoxGtin", IsNull(boxGtin)),
                new SqlParameter("@BoxLotNumber", IsNull(boxLotNumber)),
                new SqlParameter("@FatherUom", IsNull((object)fatherUom)),
                new SqlParameter("@FatherItemID", IsNull(fatherItemId)),
                new SqlParameter("@FatherSerialNumber", IsNull(fatherSerialNumber)),
                new SqlParameter("@ChildUom", IsNull((object)childUom)),
                new SqlParameter("@ChildItemID", IsNull(childItemId)),
                new SqlParameter("@ChildSerialNumber", IsNull(childSerialNumber)),
                new SqlParameter("@Lang", IsNull(lang))
            };

            SqlQueryResult result = ExecuteQuery("ProcSetGoodReceiptSamplingCount", parameters, CommandType.StoredProcedure);
            if (!result.IsSuccess)
                throw new ArcException(result.ErrorMessageMini);

            if (result.Table == null || result.Table.Rows.Count == 0) 
            {
                if (lang == "TR") throw new ArcException("Örnekleme mevcut değil");
                throw new ArcException("No Sampling Available");
            }

            // Same five-column guard as the getter: a result of any other shape returns an empty
            // dictionary.
            if (result.Table.Columns.Count == 5)
            {
                dictionary.Add("FatherUom", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("FatherUom")]);
                dictionary.Add("ChildUom", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("ChildUom")]);
                dictionary.Add("Scanned", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("Scanned")]);
                dictionary.Add("Asked", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("Asked")]);
                dictionary.Add("IsAllFinished", (int)result.Table.Rows[0].ItemArray[result.Table.Columns.IndexOf("IsAllFinished")]);
            }
            return dictionary;
        }

        /// <summary>
        /// Calls ProcCreateGoodReceiptItem for one box GTIN and lot, passing 600 as the final
        /// argument. It runs inside the caller's transaction, so its effect commits or rolls back
        /// with the caller's other work. On failure it throws and leaves ending the transaction to
        /// the caller.
        /// </summary>
        public void CreateGoodReceiptSamplingCount(string plantId, string boxGtin, 
            string boxLotNumber, SqlTransaction transaction)
        {
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("@PlantID", IsNull(plantId)),
                new SqlParameter("@BoxGtin", IsNull(boxGtin)),
                new SqlParameter("@BoxLotNumber", IsNull(boxLotNumber))
            };

            SqlNonQueryResult result = ExecuteNonQuery("ProcCreateGoodReceiptItem", 
                parameters, transaction, CommandType.StoredProcedure, 600);
            if (result == null || !result.IsSuccess) 
                throw new ArcException(result.ErrorMessageMini);
        }

        /// <summary>
        /// Follows the same pattern as the method above, calling
        /// ProcCreateSubContractorPackagingItem inside the caller's transaction.
        /// </summary>
        public void CreateSubContractorPackagingItem(string plantId, string boxGtin, 
            string boxLotNumber, SqlTransaction transaction)
        {
            SqlParameter[] parameters = new[]
            {
                new SqlParameter("@PlantID", IsNull(plantId)),
                new SqlParameter("@BoxGtin", IsNull(boxGtin)),
                new SqlParameter("@BoxLotNumber", IsNull(boxLotNumber))
            };

            SqlNonQueryResult result = ExecuteNonQuery("ProcCreateSubContractorPackagingItem",
                parameters, transaction, CommandType.StoredProcedure, 600);
            if (result == null || !result.IsSuccess)
                throw new ArcException(result.ErrorMessageMini);
        }

        /// <summary>
        /// Uses a client-specific procedure when one exists. The client name is appended to
        /// ProcCreateGoodReceiptItemByOrder, and the result is looked up in sysobjects as a stored
        /// procedure (type 'P'). For example, clientName "X" tries
        /// ProcCreateGoodReceiptItemByOrderX and falls back to ProcCreateGoodReceiptItemByOrder
        /// when no such procedure is found.
        /// </summary>
        public void CreateGoodReceiptItemByOrder(string plantId, string ordId, string clientName, SqlTransaction transaction)
        {
            string procName = "ProcCreateGoodReceiptItemByOrder" + clientName;
            string checkSql = "select * from sysobjects where type='P' and name=@ProcName";
            SqlParameter[] checkParameters = new[]
            {
                new SqlParameter("@ProcName", procName)
            };
            // The existence check binds the candidate name as a parameter and runs in the same
            // transaction as the create call that follows.
            SqlQueryResult result = ExecuteQuery(checkSql, checkParameters, false, 30, transaction, CommandType.Text);

            // A failed lookup is treated the same as "not found", so an error here never stops the
            // create; it only selects the generic procedure.
            if (!result.IsSuccess || result.Table.Rows.Count == 0)
            {
                procName = "ProcCreateGoodReceiptItemByOrder";
            }

            SqlParameter[] parameters = new[]
            {
                new SqlParameter("@PlantID", IsNull(plantId)),
                new SqlParameter("@ORDID", IsNull(ordId))
            };

            SqlNonQueryResult qResult = ExecuteNonQuery(procName, parameters, transaction, CommandType.StoredProcedure, 600);
            if (qResult == null || !qResult.IsSuccess)
                throw new ArcException(qResult.ErrorMessageMini);
        }

        /// <summary>
        /// Builds a query without running it. The query selects active rows of AWMSTUTR_TEMP for
        /// one plant, order type, order and line, ordered by serial number and limited to parTop
        /// rows. The returned SqlParam carries the SQL text and seven typed parameters. The method
        /// is static and reads no instance state.
        /// </summary>
        public static SqlParam GetAWMSTUTR_ItemsExpectedItem(string parTop, string parPntid, string parOrdtyp,
            string parOrdSplit, string parLinId, string parSerNoFrom, string parSerNoTo)
        {
            SqlParam sqlParam = new SqlParam();
            // Each parameter has a fixed type and size: VarChar(6) for the plant, order type and
            // line, VarChar(24) for the order, and VarChar(20) for the serial bounds. Longer
            // string values are cut to the declared size when sent.
            SqlParameter[] sqlCustParam = new SqlParameter[7];

            sqlCustParam[0] = new SqlParameter();
            sqlCustParam[0].ParameterName = "@parPntid";
            sqlCustParam[0].SqlDbType = SqlDbType.VarChar;
            sqlCustParam[0].Size = 6;
            sqlCustParam[0].Value = parPntid;

            sqlCustParam[1] = new SqlParameter();
            sqlCustParam[1].ParameterName = "@parOrdSplit";
            sqlCustParam[1].Value = parOrdSplit;
            sqlCustParam[1].SqlDbType = SqlDbType.VarChar;
            sqlCustParam[1].Size = 24;

            sqlCustParam[2] = new SqlParameter();
            sqlCustParam[2].ParameterName = "@parOrdtyp";
            sqlCustParam[2].SqlDbType = SqlDbType.VarChar;
            sqlCustParam[2].Size = 6;
            sqlCustParam[2].Value = parOrdtyp;

            sqlCustParam[3] = new SqlParameter();
            sqlCustParam[3].ParameterName = "@parLinId";
            sqlCustParam[3].SqlDbType = SqlDbType.VarChar;
            sqlCustParam[3].Size = 6;
            sqlCustParam[3].Value = parLinId;

            sqlCustParam[4] = new SqlParameter();
            sqlCustParam[4].ParameterName = "@parSerNoFrom";
            sqlCustParam[4].SqlDbType = SqlDbType.VarChar;
            sqlCustParam[4].Size = 20;
            sqlCustParam[4].Value = parSerNoFrom;

            sqlCustParam[5] = new SqlParameter();
            sqlCustParam[5].ParameterName = "@parSerNoTo";
            sqlCustParam[5].SqlDbType = SqlDbType.VarChar;
            sqlCustParam[5].Size = 20;
            sqlCustParam[5].Value = parSerNoTo;

            sqlCustParam[6] = new SqlParameter();
            sqlCustParam[6].ParameterName = "@parTop";
            // @parTop is typed Int while its value is the string parTop. The conversion to an
            // integer happens when the command executes, so a non-numeric value fails then rather
            // than here.
            sqlCustParam[6].SqlDbType = SqlDbType.Int;
            sqlCustParam[6].Value = parTop;

            string sQuery = "";
            // PACK shows the parent's ITEMID/SERNO, found through IDMST in the same table and
            // plant, or "/" when the row has no parent. SUBITEM is QTYTRA cast to int.
            sQuery = "select top (@parTop) ID, (ITEMID + '/' + SERNO) AS SERNO" +
            " ,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR_TEMP as AW2 where AW2.PNTID = @parPntid and AW2.ID = AW1.IDMST) end) as PACK " +
            ", QTYUOM, QTYBOX , STAID from AWMSTUTR_TEMP as AW1 ";
            sQuery = sQuery + " where AW1.PNTID = @parPntid ";
            // The order filter compares ORDID with the value passed as parOrdSplit.
            sQuery = sQuery + " and AW1.ORDTYP = @parOrdtyp  and AW1.ORDID = @parOrdSplit ";
            sQuery = sQuery + " and AW1.LINID = @parLinId";
            // Either bound may be given alone, which leaves the range open on the other side. Both
            // parameters are always attached even when a bound is not used. The comparison is on
            // the SERNO string, so ordering is textual.
            if (!String.IsNullOrEmpty(parSerNoFrom))
            {
                sQuery = sQuery + " and AW1.SERNO >=@parSerNoFrom ";
            }
            if (!String.IsNullOrEmpty(parSerNoTo))
            {
                sQuery = sQuery + " and AW1.SERNO <=@parSerNoTo ";
            }
            sQuery = sQuery + " and AW1.ACTIVE = 1";
            sQuery = sQuery + " ORDER BY AW1.SERNO ASC ";

            sqlParam.SqlString = sQuery;
            sqlParam.SetSqlCustParameter(sqlCustParam);

            return sqlParam;
        }

        /// <summary>
        /// Wraps a column name in square brackets and doubles any closing bracket inside it. A name
        /// such as a]b becomes [a]]b] and is read as one identifier.
        /// </summary>
        private static string QuoteSelectColumn(string columnName)
        {
            return "[" + columnName.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Reads up to three named columns from the first SMPKHD row matching a plant and slip
        /// number, optionally filtered by slip type. The values are returned as three "|"-separated
        /// slots. A selector that is null, empty or "$" is not queried, and its slot holds "$".
        /// Example: selectors "A", "$", "C" with values 5 and empty give "5|$|$".
        /// </summary>
        public string GetSMPKHD(string parPntid, string parOrder, string parOrderType,
            string varSel1, string varSel2, string varSel3)
        {
            string sQuery = string.Empty;
            string varRet = string.Empty;
            string sTmp = string.Empty;
            try
            {
                sTmp = "*";
                // The column list starts as "*". The first requested selector replaces it, and
                // later ones are appended with commas, so with no selectors every column is
                // selected and all three slots still come back as "$".
                if (varSel1 != "$" && !(String.IsNullOrEmpty(varSel1)))
                {
                    sTmp = QuoteSelectColumn(varSel1);
                }
                if (varSel2 != "$" && !(String.IsNullOrEmpty(varSel2)))
                {
                    sTmp = (sTmp == "*" ? string.Empty : sTmp + ",") + QuoteSelectColumn(varSel2);
                }
                if (varSel3 != "$" && !(String.IsNullOrEmpty(varSel3)))
                {
                    sTmp = (sTmp == "*" ? string.Empty : sTmp + ",") + QuoteSelectColumn(varSel3);
                }
                List<SqlParameter> parameters = new List<SqlParameter>
                {
                    new SqlParameter("@PlantNo", parPntid ?? string.Empty),
                    new SqlParameter("@SlipNo", parOrder ?? string.Empty)
                };
                // Only the bracket-quoted column names enter the SQL text. Plant, slip number and
                // slip type are bound as parameters, with a null plant or slip number sent as an
                // empty string.
                sQuery = "select top 1 " + sTmp + " from SMPKHD";
                sQuery = sQuery + " where PLNTNO=@PlantNo";
                sQuery = sQuery + " and PSLPNO=@SlipNo";
                if (!String.IsNullOrEmpty(parOrderType))
                {
                    sQuery = sQuery + " and PSLPTY=@SlipType";
                    parameters.Add(new SqlParameter("@SlipType", parOrderType));
                }
                SqlQueryResult sqlResult = ExecuteQuery(sQuery, parameters.ToArray(), CommandType.Text);

                if (sqlResult.IsSuccess)
                {
                    if (sqlResult.Table.Rows.Count > 0)
                    {
                        int col = 0;
                        // Fields are read by position in the selected order, counting only the
                        // requested ones, and each is mapped back to its own slot in the returned string.
                        if (varSel1 != "$" && !(String.IsNullOrEmpty(varSel1)))
                        {
                            // ToString on a database NULL gives an empty string, which is reported
                            // as "$", the same as an unrequested field.
                            sTmp = sqlResult.Table.Rows[0].ItemArray[col++].ToString();
                            if (!String.IsNullOrEmpty(sTmp)) varRet = sTmp;
                            else varRet = "$";
                        }
                        else varRet = "$";

                        if (varSel2 != "$" && !(String.IsNullOrEmpty(varSel2)))
                        {
                            sTmp = sqlResult.Table.Rows[0].ItemArray[col++].ToString();
                            if (!String.IsNullOrEmpty(sTmp)) varRet = varRet + "|" + sTmp;
                            else varRet = varRet + "|$";
                        }
                        else varRet = varRet + "|$";

                        if (varSel3 != "$" && !(String.IsNullOrEmpty(varSel3)))
                        {
                            sTmp = sqlResult.Table.Rows[0].ItemArray[col].ToString();
                            if (!String.IsNullOrEmpty(sTmp)) varRet = varRet + "|" + sTmp;
                            else varRet = varRet + "|$";
                        }
                        else varRet = varRet + "|$";
                    }
                    else
                        varRet = "$|$|$";
                }
                else
                    varRet = "$|$|$";
                sqlResult = null;
            }
            catch
            {
                // Every exception, such as a failed query call or an unknown column, is caught
                // here and reported as the all-placeholder result.
                varRet = "$|$|$";
            }
            return varRet;
        }

        /// <summary>
        /// Works like GetSMPKHD against the FMSERNO table. It matches on plant and serial number,
        /// has no optional type filter, and returns the same three-slot string filled with "$".
        /// </summary>
        public string GetFMSERNO(string parPntid, string parPalette, string varSel1, string varSel2, string varSel3)
        {
            string sQuery = string.Empty;
            string varRet = string.Empty;
            string sTmp = string.Empty;
            try
            {
                sTmp = "*";
                if (varSel1 != "$" && !(String.IsNullOrEmpty(varSel1)))
                {
                    sTmp = QuoteSelectColumn(varSel1);
                }
                if (varSel2 != "$" && !(String.IsNullOrEmpty(varSel2)))
                {
                    sTmp = (sTmp == "*" ? string.Empty : sTmp + ",") + QuoteSelectColumn(varSel2);
                }
                if (varSel3 != "$" && !(String.IsNullOrEmpty(varSel3)))
                {
                    sTmp = (sTmp == "*" ? string.Empty : sTmp + ",") + QuoteSelectColumn(varSel3);
                }
                SqlParameter[] parameters = new[]
                {
                    new SqlParameter("@PlantNo", parPntid ?? string.Empty),
                    new SqlParameter("@SerialNo", parPalette ?? string.Empty)
                };
                // As in GetSMPKHD, only bracket-quoted column names enter the SQL text; a null
                // plant or serial number is bound as an empty string.
                sQuery = "select top 1 " + sTmp + " from FMSERNO";
                sQuery = sQuery + " where PLNTNO=@PlantNo";
                sQuery = sQuery + " and SERNO=@SerialNo";
                SqlQueryResult sqlResult = ExecuteQuery(sQuery, parameters, CommandType.Text);

                if (sqlResult.IsSuccess)
                {
                    if (sqlResult.Table.Rows.Count > 0)
                    {
                        int col = 0;
                        if (varSel1 != "$" && !(String.IsNullOrEmpty(varSel1)))
                        {
                            sTmp = sqlResult.Table.Rows[0].ItemArray[col++].ToString();
                            if (!String.IsNullOrEmpty(sTmp)) varRet = sTmp;
                            else varRet = "$";
                        }
                        else varRet = "$";

                        if (varSel2 != "$" && !(String.IsNullOrEmpty(varSel2)))
                        {
                            sTmp = sqlResult.Table.Rows[0].ItemArray[col++].ToString();
                            if (!String.IsNullOrEmpty(sTmp)) varRet = varRet + "|" + sTmp;
                            else varRet = varRet + "|$";
                        }
                        else varRet = varRet + "|$";

                        if (varSel3 != "$" && !(String.IsNullOrEmpty(varSel3)))
                        {
                            // The third read uses col without advancing it, because no field is
                            // read after it.
                            sTmp = sqlResult.Table.Rows[0].ItemArray[col].ToString();
                            if (!String.IsNullOrEmpty(sTmp)) varRet = varRet + "|" + sTmp;
                            else varRet = varRet + "|$";
                        }
                        else varRet = varRet + "|$";
                    }
                    else
                        varRet = "$|$|$";
                }
                else
                    varRet = "$|$|$";
                sqlResult = null;
            }
            catch
            {
                // An exception gives "$|$|$", the same result as no matching row or a failed
                // query, so callers cannot tell these cases apart.
                varRet = "$|$|$";
            }
            return varRet;
        }
    }
}
