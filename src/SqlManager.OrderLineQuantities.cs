/*
 * Builds SQL text and parameter sets for the ADCSNLIST, FDCMCMST and AWMSTUTR tables, and runs
 * stored procedures that list, reset, recompute and look up order lines and carriers. The static
 * builders only return a query string or a SqlParam; the caller executes it. The instance methods
 * run their work through ExecuteQuery or ExecuteNonQuery on a SqlTransaction. Where a transaction
 * argument may be null, the method opens its own and then commits or rolls it back itself. A
 * transaction supplied by the caller is never committed or rolled back here. Caught exceptions are
 * rethrown as a new ArcException that carries only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using EVTAVAN.ARC.Engine.BusinessObjects;
using System.Linq;
using System.Collections;
using System.Resources;
using EVTAVAN.ARC.Engine.Configuration;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;


namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {

        #region "SQL COMPOSE REQUEST"

        /// <summary>
        /// Puts the ID into the text as a quoted literal after EscapeSqlValue instead of binding it
        /// as a parameter. Calling ToString on a null parId throws NullReferenceException before
        /// any SQL is built.
        /// </summary>
        public static string GetADCSNLIST_CountTotal(string parId)
        {
            string req = " SELECT COUNT(*) FROM ADCSNLIST WHERE ID = '" + EscapeSqlValue(parId.ToString()) + "'";
            return req;
        }


        /// <summary>
        /// Returns the macgrp, macid and macnam columns of rows in FDCMCMST for one plant that have
        /// actif='Y'. The macgrp filter is added only when parLine is non-empty, so a null or ""
        /// line returns every active group of the plant. Rows are ordered by macgrp, then macid.
        /// </summary>
        public static string GetLineUnit(string parPntid, string parLine)
        {
            string strSql = "Select macgrp,macid,macnam from FDCMCMST";
            strSql += " where pntid='" + EscapeSqlValue(parPntid) + "'";
            strSql += " and actif='Y'";
            if (!string.IsNullOrEmpty(parLine)) { strSql += " and macgrp='" + EscapeSqlValue(parLine) + "'"; }
            strSql += " order by macgrp,macid";
            return strSql;
        }

        /// <summary>
        /// The command is only composed here and the caller runs it. It deletes every ADCSNLIST row
        /// with this ID, whatever its order columns hold, whereas DelADCSNLISTORDERLINE narrows the
        /// delete to one order line and station.
        /// </summary>
        public static SqlParam DelADCSNLIST(string parId)
        {
            SqlParam      P = new SqlParam();
            string strSql = "DELETE ADCSNLIST";
            strSql       += " WHERE ID=@parId";
            SqlParameter[] lstPrm = new SqlParameter[1];
            lstPrm[0]          = new SqlParameter();
            lstPrm[0].ParameterName = "@parId";
            // The parameter is typed BigInt but given the string as its value. The conversion
            // happens when the command runs, so a non-numeric parId fails then and not while the
            // command is built here.
            lstPrm[0].SqlDbType     = System.Data.SqlDbType.BigInt;
            lstPrm[0].Value         = parId;
            P.SqlString             = strSql;
            P.SetSqlCustParameter(lstPrm);
            return P;
        }

        /// <summary>
        /// DelADCSNLISTORDERLINE
        /// </summary>
        public static SqlParam DelADCSNLISTORDERLINE(string parId, string parOrdTyp, string parOrdId, String parOrdLinId, string parStaid)
        {
            // A row is deleted only when all five columns match together. @parId is sent as BigInt
            // and the other four as VarChar. The values are bound by name, so the position of a
            // parameter in the array does not affect the match.
            SqlParam P = new SqlParam();
            string strSql = "DELETE ADCSNLIST";
            strSql += " WHERE ID=@parId AND ORDTYP = @parOrdTyp AND ORDID = @parOrdId AND ORDLINID = @parOrdLinId AND STAID = @parStaid";
            SqlParameter[] lstPrm = new SqlParameter[5];
            lstPrm[0] = new SqlParameter();
            lstPrm[0].ParameterName = "@parId";
            lstPrm[0].SqlDbType = System.Data.SqlDbType.BigInt;
            lstPrm[0].Value = parId;
            lstPrm[1] = new SqlParameter();
            lstPrm[1].ParameterName = "@parOrdTyp";
            lstPrm[1].SqlDbType = System.Data.SqlDbType.VarChar;
            lstPrm[1].Value = parOrdTyp;
            lstPrm[2] = new SqlParameter();
            lstPrm[2].ParameterName = "@parOrdId";
            lstPrm[2].SqlDbType = System.Data.SqlDbType.VarChar;
            lstPrm[2].Value = parOrdId;
            lstPrm[3] = new SqlParameter();
            lstPrm[3].ParameterName = "@parOrdLinId";
            lstPrm[3].SqlDbType = System.Data.SqlDbType.VarChar;
            lstPrm[3].Value = parOrdLinId;
            lstPrm[4] = new SqlParameter();
            lstPrm[4].ParameterName = "@parStaid";
            lstPrm[4].SqlDbType = System.Data.SqlDbType.VarChar;
            lstPrm[4].Value = parStaid;
            P.SqlString = strSql;
            P.SetSqlCustParameter(lstPrm);
            return P;
        }

        /// <summary>
        /// Splits the combined line/unit value through ConfigurablePlugin into a reader (line) part
        /// and a unit part. Each part is filtered on MACGRP or MACID only when it is non-empty.
        /// With both parts empty, the query matches any active machine of the plant.
        /// </summary>
        public static string GetLineUnit_status(string parPntid, string parLineUnit)
        {
            string parLine = ConfigurablePlugin.GetReaderName(parLineUnit);
            string parUnit = ConfigurablePlugin.GetUnitName(parLineUnit);
            // TOP 1 without ORDER BY returns at most one row. When several machines match, the
            // query does not fix which one comes back.
            string strSql = "select top 1 STAID,RSNCOD from FDCMCMST";
            strSql = strSql + " where PNTID='" + EscapeSqlValue(parPntid) + "'";
            strSql += " and ACTIF='Y'";
            if (!string.IsNullOrEmpty(parLine)) { strSql = strSql + " and MACGRP='" + EscapeSqlValue(parLine) + "'"; }
            if (!string.IsNullOrEmpty(parUnit)) { strSql = strSql + " and MACID='" + EscapeSqlValue(parUnit) + "'"; }
            
            return strSql;
        }

        /// <summary>
        /// Plant, order type and order id are always filtered. Order line, MACGRP and MACID are
        /// each added only when non-empty, so empty values widen the result instead of matching
        /// empty columns.
        /// </summary>
        public static string GetAWMSTUTR(string parPntid, string parOrderType, string parOrderIdSplit, string parOrderLine, string parLine, string parUnit)
        {
            string strSql = " SELECT * FROM AWMSTUTR ";
            strSql = strSql + " where PNTID='" + EscapeSqlValue(parPntid) + "'";
            strSql = strSql + " and ORDTYP='" + EscapeSqlValue(parOrderType) + "'";
            strSql = strSql + " and ORDID='" + EscapeSqlValue(parOrderIdSplit) + "'";
            if (!string.IsNullOrEmpty(parOrderLine)) strSql = strSql + " and LINID='" + EscapeSqlValue(parOrderLine) + "'";
            if (!string.IsNullOrEmpty(parLine)) strSql = strSql + " and MACGRP='" + EscapeSqlValue(parLine) + "'";
            if (!string.IsNullOrEmpty(parUnit)) strSql = strSql + " and MACID='" + EscapeSqlValue(parUnit) + "'";
            // Appended after the optional filters, so every query this builds keeps only rows with
            // ACTIVE = 1.
            strSql += " and ACTIVE = 1";
            return strSql;
        }

        #endregion

        #region Procs


        public void UpdateFDCWORDOrderQuantityAndItemAndPONumber(string plantId, string orderId, string orderType, string orderLine, int qttyRemove, string itemId, string serno, ResourceManager ressourceManager, int resetPoNumber, SqlTransaction transaction)
        {

            try
            {
                SqlNonQueryResult nonQueryResult = null;

                SqlParameter[] parameters = new SqlParameter[]
                {
                new SqlParameter("@PLANTID", plantId ?? Convert.DBNull),
                new SqlParameter("@ORDERID", orderId ?? Convert.DBNull),
                new SqlParameter("@ORDERTYPE", orderType ?? Convert.DBNull),
                new SqlParameter("@LINEID", orderLine ?? Convert.DBNull),
                new SqlParameter("@QTTYREMOVE", qttyRemove),
                new SqlParameter("@ITEMID", itemId),
                new SqlParameter("@SERNO", serno),
                new SqlParameter("@PONUMBER", Convert.DBNull),
                new SqlParameter("@RESETPONUMBER", resetPoNumber)               
                };
                nonQueryResult = ExecuteNonQuery("ProcUpdateFDCWORDOrderQuantityAndItemAndPONumber", parameters, transaction, CommandType.StoredProcedure);
                // A result that is not successful becomes the localized msg_14 text, with itemId
                // and serno filled in.
                if (!nonQueryResult.IsSuccess) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_14_ProcUpdateFDCWORDOrderQuantityAndItemAndPONumber", itemId, serno));
            }
            catch (Exception ex)
            {

                // Every exception, including the one thrown just above, is rewrapped here. Only
                // its message survives; the original type and stack trace are lost.
                throw new ArcException(ex.Message);
            }

        }

        /// <summary>
        /// Reads order line headers with ProcGetOrderLineHeader and turns each returned row into
        /// one ArcOrderLine, in row order. An order with no rows gives an empty list.
        /// </summary>
        public IList<ArcOrderLine> ListOfFDCWORDTOrder(string plantId, string orderId, string orderType, ResourceManager ressourceManager, SqlTransaction transaction)
        {
            IList<ArcOrderLine> listOrderLines = new List<ArcOrderLine>();
            // Despite the name, true means this method opened the transaction itself and must
            // commit or roll it back. It becomes false once the caller supplies a transaction.
            bool isExternalTransaction = true;

            try
            {
                // The resource manager is checked first because every later message is looked up
                // through it. All checks run before a transaction is opened, so a failed check
                // never leaves one open.
                if (ressourceManager == null) throw new ArcException("RessourceManager is null: RefreshQuantityInFDCWORDTOrder");
                if (string.IsNullOrEmpty(ConnectionString)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ConnectionStringMissing", ConnectionString ?? string.Empty));
                if (string.IsNullOrEmpty(plantId)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_PlantIdMissing"));
                if (string.IsNullOrEmpty(orderId)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderIdMissing"));
                if (string.IsNullOrEmpty(orderType)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderTypeMissing"));
                // A null argument makes this call the owner of a fresh transaction. Otherwise the
                // caller's transaction is used as it is.
                if (transaction == null)
                    transaction = BeginNewTransaction();
                else
                    isExternalTransaction = false;

                SqlParameter[] parameters = new SqlParameter[]
                {
                new SqlParameter("@PlantId", plantId ?? Convert.DBNull),
                new SqlParameter("@OrderId", orderId ?? Convert.DBNull),
                new SqlParameter("@OrderType", orderType ?? Convert.DBNull),
                };

                SqlQueryResult resultTable = ExecuteQuery("ProcGetOrderLineHeader", parameters, false, 30, transaction, CommandType.StoredProcedure);

                if (!resultTable.IsSuccess) throw new ArcException(resultTable.ErrorMessageMini);

                foreach (DataRow row in resultTable.Table.Rows)
                {
                    ArcOrderLine orderLine = new ArcOrderLine(row);
                    listOrderLines.Add(orderLine);
                }
                // The commit happens only when this method opened the transaction. Work on a
                // caller's transaction stays uncommitted until the caller decides.
                if (transaction != null & isExternalTransaction) transaction.Commit();
            }
            catch (Exception ex)
            {
                // The rollback also happens only for a transaction this method opened. The partial
                // list is cleared, and a caller's transaction is left for the caller to roll back.
                if (transaction != null & isExternalTransaction) transaction.Rollback();
                listOrderLines.Clear();
                throw new ArcException(ex.Message);
            }

            return listOrderLines;
        }

        /// <summary>
        /// Uses the caller's transaction and leaves canUpdateStartOrderQuantity false.
        /// </summary>
        public IList<ArcOrderLine> RefreshQuantityInFDCWORDTOrder(string plantId, string orderId, string orderType, ResourceManager ressourceManager, bool canAssignToDifferentOrderLine, SqlTransaction transaction)
        {
            return RefreshQuantityInFDCWORDTOrder(plantId, orderId, orderType, ressourceManager, canAssignToDifferentOrderLine, transaction, false);
        }

        /// <summary>
        /// Passes no transaction, so the full overload opens, commits or rolls back its own.
        /// </summary>
        public IList<ArcOrderLine> RefreshQuantityInFDCWORDTOrder(string plantId, string orderId, string orderType, ResourceManager ressourceManager, bool canAssignToDifferentOrderLine)
        {
            return RefreshQuantityInFDCWORDTOrder(plantId, orderId, orderType, ressourceManager, canAssignToDifferentOrderLine, null, false);

        }

        /// <summary>
        /// Resets the order's quantities, then recomputes them once for each top-parent carrier of
        /// the order. It returns the distinct order lines touched by those updates. The reset and
        /// all per-carrier updates share one transaction. When this method owns it, a failure in
        /// any carrier also undoes the reset.
        /// </summary>
        public IList<ArcOrderLine> RefreshQuantityInFDCWORDTOrder(string plantId, string orderId, string orderType, ResourceManager ressourceManager, bool canAssignToDifferentOrderLine, SqlTransaction transaction, bool canUpdateStartOrderQuantity)
        {
            IList<ArcOrderLine> toUpdateOrderLine = new List<ArcOrderLine>();
            bool isExternalTransaction = true;

            try
            {
                if (ressourceManager == null) throw new ArcException("RessourceManager is null: RefreshQuantityInFDCWORDTOrder");
                if (string.IsNullOrEmpty(ConnectionString)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ConnectionStringMissing", ConnectionString ?? string.Empty));
                if (string.IsNullOrEmpty(plantId)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_PlantIdMissing"));
                if (string.IsNullOrEmpty(orderId)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderIdMissing"));
                if (string.IsNullOrEmpty(orderType)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderTypeMissing"));
                if (transaction == null)
                    transaction = BeginNewTransaction();
                else
                    isExternalTransaction = false;

                #region RESET QUANTITIES

                SqlParameter[] parameters = new SqlParameter[]
                {
                new SqlParameter("@PlantId", plantId ?? Convert.DBNull),
                new SqlParameter("@OrderId", orderId ?? Convert.DBNull),
                new SqlParameter("@OrderType", orderType ?? Convert.DBNull),
                };

                // Runs before the per-carrier loop so that every UpdateFDCWORDTOrderQuantity call
                // below runs after the reset within the same transaction.
                SqlQueryResult resultTable = ExecuteQuery("ProcResetOrderQuantities", parameters, false, 30, transaction, CommandType.StoredProcedure);

                if (!resultTable.IsSuccess) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcResetOrderQuantitiesFailed", orderId));

            #endregion

                #region START UPDATE

                parameters = new SqlParameter[]
                {
                new SqlParameter("@PlantId", plantId ?? Convert.DBNull),
                new SqlParameter("@OrderId", orderId ?? Convert.DBNull),
                new SqlParameter("@OrderType", orderType ?? Convert.DBNull),
                };

                // Each returned row is one top-parent carrier. With no rows the loop does nothing,
                // and an empty list is returned after the reset is committed.
                resultTable = ExecuteQuery("ProcGetOrderLineTopParents", parameters, false, 30, transaction, CommandType.StoredProcedure);

                if (!resultTable.IsSuccess) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcGetOrderLineTopParentsFailed", orderId));

                foreach (DataRow row in resultTable.Table.Rows)
                {
                    EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO carrierBO = new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(row);
                    // Passes canUpdateStartOrderQuantity through. AddQuantityInFDCWORDTOrder calls
                    // the same method without that argument.
                    foreach (ArcOrderLine orderLine in UpdateFDCWORDTOrderQuantity(plantId, orderId, orderType, carrierBO, transaction, ressourceManager, canAssignToDifferentOrderLine, canUpdateStartOrderQuantity))
                    {
                        // Removing before adding keeps each order line once, placed where it was
                        // last reported, as far as ArcOrderLine equality allows. For example, if
                        // carrier A returns L1 and L2 and carrier B returns L1, the list ends as
                        // L2, L1.
                        toUpdateOrderLine.Remove(orderLine);
                        toUpdateOrderLine.Add(orderLine);
                    }
                }

                #endregion

                if (transaction != null & isExternalTransaction) transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null & isExternalTransaction) transaction.Rollback();
                toUpdateOrderLine.Clear();
                throw new ArcException(ex.Message);
            }

            return toUpdateOrderLine;
        }

        /// <summary>
        /// Always opens and owns its own transaction; there is no transaction argument. It loads
        /// one carrier by id and applies its quantity to the order. It returns a dictionary with
        /// that single carrier mapped to the order lines the update changed.
        /// </summary>
        public Dictionary<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO, IList<ArcOrderLine>> AddQuantityInFDCWORDTOrder(string plantId, string orderId, string orderType, long id, ResourceManager ressourceManager, bool canAssignToDifferentOrderLine)
        {
            SqlTransaction transaction = null;
            EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO theItem = null;
            Dictionary<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO, IList<ArcOrderLine>> toUpdateOrderLine = new Dictionary<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO, IList<ArcOrderLine>>();

            try
            {
                if (ressourceManager == null) throw new ArcException("RessourceManager is null: RefreshQuantityInFDCWORDTOrder");
                if (string.IsNullOrEmpty(ConnectionString)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ConnectionStringMissing", ConnectionString ?? string.Empty));
                if (string.IsNullOrEmpty(plantId)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_PlantIdMissing"));
                if (string.IsNullOrEmpty(orderId)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderIdMissing"));
                if (string.IsNullOrEmpty(orderType)) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderTypeMissing"));

                transaction = BeginNewTransaction();

                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@ID", id)
                };

                SqlQueryResult resultTable = ExecuteQuery("ProcGetItem", parameters, false, 30, transaction, CommandType.StoredProcedure);

                // Only a failed procedure call is reported here with msg_9_ProcGetItemFailed. A
                // successful call that returns no row is handled on the next line.
                if (!resultTable.IsSuccess) throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcGetItemFailed", id + " (ID)"));

                // Reads Rows[0] without a count check. An empty result throws here, is caught
                // below, and rolls the transaction back.
                theItem = new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(resultTable.Table.Rows[0]);

                toUpdateOrderLine.Add(theItem, UpdateFDCWORDTOrderQuantity(plantId, orderId, orderType, theItem, transaction, ressourceManager, canAssignToDifferentOrderLine));

                // Commits the item load and the quantity update together, so the order lines
                // change only if both steps succeed.
                if (transaction != null) transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null) transaction.Rollback();
                throw new ArcException(ex.Message);
            }

            return toUpdateOrderLine;
        }

        /// <summary>
        /// Looks up a carrier in the caller's transaction, which may be null, and never commits or
        /// rolls it back. It returns a carrier only when ProcGetItem gives exactly one row. Zero
        /// rows or several rows both give null.
        /// </summary>
        public EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO getItem(string itemId, SqlTransaction sqlTransaction)
        {
            IList<System.Data.SqlClient.SqlParameter> toExecParams = null;
            SqlQueryResult resultTable = null;
            EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO itemCarrier = null;
            toExecParams = new List<System.Data.SqlClient.SqlParameter>() { new System.Data.SqlClient.SqlParameter("@ID", itemId) };
            resultTable = ExecuteQuery("ProcGetItem", toExecParams.ToArray(), false, 30, sqlTransaction, CommandType.StoredProcedure);
            if (!resultTable.IsSuccess) throw new ArcException(resultTable.ErrorMessage);
            itemCarrier = resultTable.Table.Rows.Count == 1 ? new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(resultTable.Table.Rows[0]) : null;
            if (itemCarrier == null)
                return null;
            else
                return itemCarrier;
        }

        /// <summary>
        /// Performs the same single-row lookup as getItem. It then links the carrier to its
        /// hierarchy, unless the carrier's UnitOfMeasure is 0.
        /// </summary>
        public EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO getItemWithChield(string itemId, SqlTransaction sqlTransaction)
        {
            IList<System.Data.SqlClient.SqlParameter> toExecParams = null;
            SqlQueryResult resultTable = null;
            EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO itemCarrier = null;
            toExecParams = new List<System.Data.SqlClient.SqlParameter>() { new System.Data.SqlClient.SqlParameter("@ID", itemId) };
            resultTable = ExecuteQuery("ProcGetItem", toExecParams.ToArray(), false, 30, sqlTransaction, CommandType.StoredProcedure);
            if (!resultTable.IsSuccess) throw new ArcException(resultTable.ErrorMessage);
            itemCarrier = resultTable.Table.Rows.Count == 1 ? new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(resultTable.Table.Rows[0]) : null;
            if (itemCarrier == null)
                return null;
            else
            {


                // A carrier with UnitOfMeasure 0 is returned without a hierarchy query. This is
                // the same value ReturnAllBoxes uses to pick the entries it keeps.
                if (itemCarrier.UnitOfMeasure == 0) return itemCarrier;

                List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO> parentsList = new List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO>();

                System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[]
                {
                    new System.Data.SqlClient.SqlParameter("@ID", itemId)
                };

                SqlQueryResult resultTable1 = ExecuteQuery("ProcGetOrderLineTopParentHierarchy", parameters, false, 60, sqlTransaction, CommandType.StoredProcedure);
                if (!resultTable1.IsSuccess) throw new ArcException(resultTable1.ErrorMessageMini);

                foreach (DataRow row in resultTable1.Table.Rows) parentsList.Add(new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(row));

                // Hands the whole hierarchy list, with the flag true, to the carrier, which builds
                // its own links from it.
                itemCarrier.BuildParentalLinks(parentsList, true);

                return itemCarrier;
            }

        }

        /// <summary>
        /// Returns the raw ProcGetOrderLineTopParentHierarchy rows as carriers, in row order. It
        /// does no ProcGetItem lookup and no linking, and gives an empty list when the procedure
        /// returns no rows.
        /// </summary>
        public List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO> getItemChield(string itemId, SqlTransaction sqlTransaction)
        {
            List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO> parentsList = new List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO>();

            System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[]
            {
                    new System.Data.SqlClient.SqlParameter("@ID", itemId)
            };

            SqlQueryResult resultTable1 = ExecuteQuery("ProcGetOrderLineTopParentHierarchy", parameters, false, 60, sqlTransaction, CommandType.StoredProcedure);
            if (!resultTable1.IsSuccess) throw new ArcException(resultTable1.ErrorMessageMini);

            foreach (DataRow row in resultTable1.Table.Rows) parentsList.Add(new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(row));


            return parentsList;

        }

        /// <summary>
        /// Finds a carrier by plant, GTIN and serial number, loads its hierarchy, and keeps only
        /// the entries whose UnitOfMeasure is 0. Both queries pass a null transaction.
        /// </summary>
        public List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO> ReturnAllBoxes(string plantId, string gtin, string serno)
        {
            List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO> parentsList = new List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO>();
            CarrierBO theItem = null;
            try
            {
                #region WHOLE BOX
                SqlParameter[] parameters = new SqlParameter[]
                    {
                    new SqlParameter("@PlantId", plantId ?? Convert.DBNull),
                    new SqlParameter("@ItemId", gtin ?? Convert.DBNull),
                    new SqlParameter("@SerialNumber", serno ?? Convert.DBNull),
                    };

                SqlQueryResult resultTable = ExecuteQuery("[ProcGetItemFromItemSerno]", parameters, false, 30, null, CommandType.StoredProcedure);
                if (!resultTable.IsSuccess) throw new ArcException(resultTable.ErrorMessageMini);
                // An unknown plant, GTIN and serial combination gives an empty list instead of an
                // exception.
                if (resultTable.Table.Rows.Count == 0)
                {
                    return parentsList;
                }
                // Only the first matching row is used, even when the lookup returns several.
                theItem = new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(resultTable.Table.Rows[0]);

                #endregion

                #region ALL SUB  NEW
                SqlQueryResult resultTableNew = null;
                IList<ArcOrderLine> toUpdateOrderLine = new List<ArcOrderLine>();

                SqlParameter[] parametersNew = new SqlParameter[]
                 {
                    new System.Data.SqlClient.SqlParameter("@ID", theItem.ID)
                 };

                // The hierarchy is fetched by the found carrier's ID, not by the GTIN and serial
                // that were passed in.
                resultTableNew = ExecuteQuery("ProcGetOrderLineTopParentHierarchy", parametersNew, false, 30, null, CommandType.StoredProcedure);
                if (!resultTableNew.IsSuccess) throw new ArcException(resultTableNew.ErrorMessageMini);

                List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO> childList = new List<EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO>();

                foreach (DataRow row in resultTableNew.Table.Rows) childList.Add(new EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO(row));

                foreach (EVTAVAN.ARC.Engine.BusinessObjects.EmailXml.CarrierBO child in childList)
                {
                    // Filtering keeps the procedure's row order. If no entry has UnitOfMeasure 0,
                    // the result is empty even though the carrier exists.
                    if (child.UnitOfMeasure == 0) parentsList.Add(child);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Failures from either procedure, or from building a carrier from a row, leave
                // this method only as an ArcException with the original message.
                throw new ArcException(ex.Message);

            }

            return parentsList;
        }

        /// <summary>
        /// Returns USERFLD2, USERFLD1 and ORDLEAD, in that order, from the first row of
        /// ProcGetTopParentOrder. A non-numeric id throws FormatException from Convert.ToInt64, and
        /// a null id converts to 0.
        /// </summary>
        public string[] ProcGetTopParentOrder(string id)
        {
            string[] orderLine = new string[3];
            long _id = System.Convert.ToInt64(id);

            System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[]
            {
                new System.Data.SqlClient.SqlParameter("@ID", _id)
            };
            SqlQueryResult resultTable = ExecuteQuery("[ProcGetTopParentOrder]", parameters, false, 30, null, CommandType.StoredProcedure);
            // A failed call raises a plain Exception, not an ArcException as most other methods
            // here do. Callers that catch only ArcException will not stop it.
            if (!resultTable.IsSuccess) throw new Exception("Error with Store Procedure");
            // IndexOf returns -1 for a missing column, which makes this indexing throw. A DBNull
            // value becomes an empty string through ToString.
            orderLine[0] = resultTable.Table.Rows[0].ItemArray[resultTable.Table.Columns.IndexOf("USERFLD2")].ToString();
            orderLine[1] = resultTable.Table.Rows[0].ItemArray[resultTable.Table.Columns.IndexOf("USERFLD1")].ToString();
            orderLine[2] = resultTable.Table.Rows[0].ItemArray[resultTable.Table.Columns.IndexOf("ORDLEAD")].ToString();

            // The first two fields must be non-empty, which includes a DBNull value turned into
            // "". The third field, ORDLEAD, may be empty.
            if (string.IsNullOrEmpty(orderLine[0]) || string.IsNullOrEmpty(orderLine[1])) throw new Exception("Error, GLN code doesn't exist");

            return orderLine;
        }
        #endregion

    }
}
