/*
 * Records a serialized item's boxes against a work order's lines and its header, all in one SQL
 * transaction. The public entry checks its inputs, opens the transaction, loads the item's carrier
 * through a stored procedure and hands it to the private worker. The worker loads the carrier
 * hierarchy and saves any box quantities that the homogeneity check changes. It then spreads each
 * homogeneous carrier's boxes over matching order lines and writes the summed completed quantity
 * to the order header. The transaction is committed only after the worker returns and is rolled
 * back on any exception; the result maps the root carrier to the order lines that were changed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using EVTAVAN.ARC.Engine.BusinessObjects;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine
{
    #region * SqlManager *

    public partial class SqlManager : IDisposable
    {
        #region * LOT EVTAVAN *

        /// <summary>
        /// Entry point. All arguments except itemId must be non-empty, and itemId must only be
        /// non-null, so an empty item id passes the checks. canAssignToDifferentOrderLine is passed
        /// unchanged to the worker. On success the returned dictionary holds exactly one entry: the
        /// loaded root carrier and the order lines the worker updated.
        /// </summary>
        public Dictionary<CarrierBO, IList<ArcOrderLine>> AddQuantityInFDCWORDTOrder(string plantId, string orderId, string orderType, string itemId, string serialNumber, System.Resources.ResourceManager ressourceManager, bool canAssignToDifferentOrderLine)
        {
            // Stays null until the checks pass, so a failed check reaches the catch with nothing
            // to roll back.
            SqlTransaction transaction = null;
            CarrierBO rootCarrier = null;
            Dictionary<CarrierBO, IList<ArcOrderLine>> updatedCarriers = new Dictionary<CarrierBO, IList<ArcOrderLine>>();
            try
            {
                //---
                #region * CONTROLS *

                if (ressourceManager == null)
                    throw new ArcException("RessourceManager is null: RefreshQuantityInFDCWORDTOrder");
                // Checks run before any transaction exists; their ArcExceptions still go through
                // the catch below and are wrapped again there.
                if (string.IsNullOrEmpty(this.ConnectionString))
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ConnectionStringMissing", this.ConnectionString ?? string.Empty));
                if (string.IsNullOrEmpty(plantId))
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_PlantIdMissing"));
                if (string.IsNullOrEmpty(orderId))
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderIdMissing"));
                if (string.IsNullOrEmpty(orderType))
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_OrderTypeMissing"));
                if (string.IsNullOrEmpty(serialNumber))
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_SerialNumberMissing"));
                // Unlike the other arguments, itemId is tested only for null, so an empty string
                // is accepted.
                if (itemId == null)
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ItemIDMissing"));

                #endregion * CONTROLS *
                //---
                transaction = this.BeginNewTransaction();
                //---
                SqlParameter[] parameters = new SqlParameter[] 
				{
                    new SqlParameter("@PlantId", plantId ?? (object)DBNull.Value),
					new SqlParameter("@ItemId", itemId ?? (object)DBNull.Value),
					new SqlParameter("@SerialNumber", serialNumber ?? (object)DBNull.Value)
				};
                // Loads the carrier row for this item and serial number inside the new
                // transaction, so the later updates and this read share one unit of work.
                SqlQueryResult result = this.ExecuteQuery("ProcGetItemFromItemSerno", parameters, false, 30, transaction, CommandType.StoredProcedure);
                if (!result.IsSuccess)
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcGetItemFailed", itemId, serialNumber));
                // Only the first returned row is used; if the procedure returns no rows, indexing
                // throws, and the catch rolls back and wraps that error.
                rootCarrier = new CarrierBO(result.Table.Rows[0]);
                //---
                updatedCarriers.Add(rootCarrier, UpdateFDCWORDTOrderQuantity(plantId, orderId, orderType, rootCarrier, transaction, ressourceManager, canAssignToDifferentOrderLine));
                //---
                if (transaction != null)
                    transaction.Commit();
            }
            catch (Exception ex)
            {
                //--- Other exception : rollback current transaction and raise a new exception
                if (transaction != null)
                    transaction.Rollback();
                // Every exception, including the ArcExceptions raised above, is rethrown as a new
                // ArcException that carries only the original message.
                throw new ArcException(ex.Message);
            }
            // Reached only after a successful commit.
            return updatedCarriers;
        }

        /// <summary>
        /// Calls the full overload with canUpdateStartOrderQuantity false. On this path any boxes
        /// that no order line can absorb always end in the RemainingBoxesExceed exception and never
        /// raise a line's started quantity.
        /// </summary>
        private IList<ArcOrderLine> UpdateFDCWORDTOrderQuantity(string plantId, string orderId, string orderType, CarrierBO topCarrier, SqlTransaction transaction, ResourceManager ressourceManager, bool canAssignToDifferentOrderLine)
        {
            return UpdateFDCWORDTOrderQuantity(plantId, orderId, orderType, topCarrier, transaction, ressourceManager, canAssignToDifferentOrderLine, false);
        }

        /// <summary>
        /// The caller owns the transaction and must commit or roll it back; every read and write
        /// here runs inside it. Order lines are updated in memory and in the database step by step,
        /// so a later throw leaves the database consistent only if the caller rolls back. Returns
        /// the order lines changed for all carriers, which also feed the header total at the end.
        /// </summary>
        private IList<ArcOrderLine> UpdateFDCWORDTOrderQuantity(string plantId, string orderId, string orderType, CarrierBO topCarrier, SqlTransaction transaction, ResourceManager ressourceManager, bool canAssignToDifferentOrderLine, bool canUpdateStartOrderQuantity)
        {
            SqlQueryResult result = null;
            SqlNonQueryResult nonQueryResult = null;
            IList<ArcOrderLine> ordersDetail = new List<ArcOrderLine>();
            // en 1er checker si le HOT a une incohérence d'affectation des QTYBOX
            SqlParameter[] orderLinesParameters = new SqlParameter[] 
		    {
				new SqlParameter("@ID", topCarrier.ID)
		    };
            // Loads every carrier row in topCarrier's hierarchy so that the in-memory tree can be
            // built before homogeneity is checked.
            result = this.ExecuteQuery("ProcGetOrderLineTopParentHierarchyOrderQtyBox", orderLinesParameters, false, 30, transaction, CommandType.StoredProcedure);
            if (!result.IsSuccess)
                throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcGetOrderLineTopParentHierarchyFailed", topCarrier.ItemId, topCarrier.SerialNumber));
            List<CarrierBO> ltcarriers = new List<CarrierBO>();
            foreach (DataRow r in result.Table.Rows)
                ltcarriers.Add(new CarrierBO(r));
            // The homogeneity check and GetTopHomogeneousCarriers below walk the links built here,
            // so this call must come first.
            topCarrier.BuildParentalLinks(ltcarriers, true); // une fois HOT,... pour la gestion correcte des carriers chargés en mémoire du DTO qui seront mis à jour
            // Each carrier that CheckAndFixHomogeneity returns has its box quantity saved, and a
            // null quantity is written as DBNull.
            foreach (CarrierBO carrier in topCarrier.CheckAndFixHomogeneity())
            {
                orderLinesParameters = new SqlParameter[] 
			    {
				    new SqlParameter("@ID", carrier.ID),
				    new SqlParameter("@QTYBOX", carrier.BoxQuantity ?? (object)DBNull.Value)
			    };
                nonQueryResult = this.ExecuteNonQuery("ProcUpdateCarrierQtyBox", orderLinesParameters, transaction, CommandType.StoredProcedure);
                if (!nonQueryResult.IsSuccess)
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcUpdateCarrierQtyBoxFailed", carrier.BoxQuantity.ToString(), carrier.ItemId, carrier.SerialNumber));
            }
            // puis upadte homogène et affectation du qtybox
            CarrierBO lastBoxCarrier = null;
            // Box quantities are assigned per homogeneous carrier, each with its own set of order
            // lines and its own remaining count.
            foreach (CarrierBO carrier in topCarrier.GetTopHomogeneousCarriers(false)) //on onorera la demande top pour chaque carrier MACARON qui contient des carriers BOX, en faisant abstraction des totaux CAISSE (le UpdateCarrierQty a déjà fait l'abstraction de toutes les instances intermédiaires simples aussi)
            {
                // A carrier with no box quantity or zero boxes adds nothing to any order line.
                if (!carrier.BoxQuantity.HasValue || carrier.BoxQuantity.Value == 0)
                    continue;
                // Counts down as boxes are placed on order lines. It starts above zero because of
                // the check above.
                int remainingBoxes = carrier.BoxQuantity.Value;
                // The product and lot of this box carrier choose which order details are fetched,
                // and its lot decides which lines the first pass may use.
                lastBoxCarrier = carrier.SelectTop1(PackagesType.Box);
                orderLinesParameters = new SqlParameter[] 
				{
					new SqlParameter("@PlantId", plantId ?? (object)DBNull.Value),
					new SqlParameter("@OrderId", orderId ?? (object)DBNull.Value),
					new SqlParameter("@OrderType", orderType ?? (object)DBNull.Value),
					new SqlParameter("@BoxProductId", lastBoxCarrier.ProductId ?? (object)DBNull.Value),
					new SqlParameter("@BoxLotNumber", lastBoxCarrier.LotNumber ?? (object)DBNull.Value)
				};
                // Fetches the order lines of this order for the box's product and lot; the
                // fallbacks below search only within this list.
                result = this.ExecuteQuery("ProcGetOrderDetails", orderLinesParameters, false, 30, transaction, CommandType.StoredProcedure);
                if (!result.IsSuccess)
                {
                    // Only a single digit after MESSAGEID= is captured. It is appended to the
                    // resource key, so an error text containing <MESSAGEID=3> selects
                    // msg_9_ProcGetOrderDetailsFailed3; with no match the base key is used.
                    Regex exMsgId = new Regex(@"<MESSAGEID=(?<messageId>[0-9])>");
                    string msgId = exMsgId.IsMatch(result.ErrorMessageHTML) ? exMsgId.Match(result.ErrorMessageHTML).Groups["messageId"].Value : string.Empty;
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcGetOrderDetailsFailed" + msgId, lastBoxCarrier.ProductId, lastBoxCarrier.LotNumber, orderId));
                }

                // Rebuilt for each carrier, so quantities changed for an earlier carrier are seen
                // here only through what the procedure returns.
                List<ArcOrderLine> orderLines = new List<ArcOrderLine>();
                foreach (DataRow r in result.Table.Rows)
                    orderLines.Add(new ArcOrderLine(r));

                // Tracks the line that last received boxes for this carrier; it is the second
                // fallback when boxes remain.
                ArcOrderLine lastModifiedOrderLine = null;
                // Pass 0 uses only lines whose lot matches the box carrier's lot, ignoring case.
                // Pass 1 may use any line, and lines already filled in pass 0 now show no free
                // quantity.
                for (int pass = 0; pass < 2; pass++) // une seconde passe (idx=1) est ajouté au cas où on aurait pas assez de QtyBox pour le lot considéré, ceci en considérant les autres lots 
                {
                    foreach (ArcOrderLine orderline in orderLines)
                    {
                        if (pass == 0 && orderline.LotNumber.ToUpper() != lastBoxCarrier.LotNumber.ToUpper())
                            continue;

                        //--- Check available start quantity in ordeline :
                        int completedQtyUpdated = 0;
                        // Free quantity is started minus completed, for example 10 started and 7
                        // completed leaves 3.
                        int availableOrderLineQuantity = (orderline.QuantityStarted - orderline.QuantityCompleted);
                        if (availableOrderLineQuantity < 1)
                            continue;
                        // When boxes may not be split across lines, a line is used only if it can
                        // take every remaining box; with 5 boxes left, a line with 3 free is
                        // skipped.
                        if (!canAssignToDifferentOrderLine)
                        {
                            if (availableOrderLineQuantity < remainingBoxes)
                                continue;
                        }
                        // Takes the smaller of remaining and free quantity. With 5 boxes, line A
                        // with 3 free gets 3 and leaves 2, and the next line with 4 free gets
                        // those 2.
                        completedQtyUpdated = remainingBoxes <= availableOrderLineQuantity ? remainingBoxes : availableOrderLineQuantity;
                        remainingBoxes -= completedQtyUpdated;
                        // The in-memory value is raised first so that the database write, the
                        // second pass and the header sum all see the new total.
                        orderline.QuantityCompleted += completedQtyUpdated;
                        //--- Update orderline's quantity completed:
                        orderLinesParameters = new SqlParameter[] 
						{
							new SqlParameter("@PlantId", orderline.PlantId ?? (object)DBNull.Value),
							new SqlParameter("@OrderId", orderline.OrderId ?? (object)DBNull.Value),
							new SqlParameter("@OrderType", orderline.OrderType ?? (object)DBNull.Value),
							new SqlParameter("@LineId", orderline.LineId ?? (object)DBNull.Value),
							new SqlParameter("@LotNumber", orderline.LotNumber ?? (object)DBNull.Value),
							new SqlParameter("@ProductId", orderline.ProductId ?? (object)DBNull.Value),
							new SqlParameter("@QuantityCompleted", orderline.QuantityCompleted)
						};
                        // Writes the new absolute completed quantity, not the increment.
                        nonQueryResult = this.ExecuteNonQuery("ProcUpdateOrderQuantity", orderLinesParameters, transaction, CommandType.StoredProcedure);
                        if (!nonQueryResult.IsSuccess)
                            throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcUpdateOrderQuantityFailed", orderline.OrderId, orderline.LineId));

                        // Removing before adding lists a line once even if it gets boxes again,
                        // and moves it to the end; Remove matches by Equals.
                        ordersDetail.Remove(orderline);
                        ordersDetail.Add(orderline);
                        //---
                        if (!canAssignToDifferentOrderLine)
                        {
                            //--- Update carrier's PONumber:
                            orderLinesParameters = new SqlParameter[]
					        {
						        new SqlParameter("@ID", carrier.ID),
						        new SqlParameter("@PONUMBER", orderline.PONumber ?? (object)DBNull.Value)
					        };
                            // Reached only when one line took all of the carrier's boxes, since
                            // without splitting completedQtyUpdated equals remainingBoxes. The
                            // carrier therefore takes that line's PO number at most once.
                            nonQueryResult = this.ExecuteNonQuery("ProcUpdateCarrierPONumber", orderLinesParameters, transaction, CommandType.StoredProcedure);
                            if (!nonQueryResult.IsSuccess)
                                throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_14_ProcUpdateCarrierPONumber", carrier.PONumber, carrier.ItemId, carrier.SerialNumber));

                            // Keeps the in-memory carrier in step with the PONumber just written.
                            carrier.PONumber = orderline.PONumber;
                        }
                        //---
                        lastModifiedOrderLine = orderline;
                        // Stops scanning lines once every box is placed; the check after the loop
                        // then also ends the pass loop.
                        if (remainingBoxes == 0)
                            break;
                    }
                    if (remainingBoxes == 0)
                        break;
                } // pass

                // Boxes are left when, after both passes, no line had enough free quantity, or,
                // without splitting, no single line could take them all.
                if (remainingBoxes != 0) 
                {
                    bool isSystemOK = false;
                    // Only here may a line's started quantity be raised to absorb the extra boxes.
                    // Three fallbacks are tried in order, and each puts all remaining boxes on one
                    // line.
                    if (canUpdateStartOrderQuantity)
                    {
                        //--- Update start quantity of lastBoxCarrier, so that starts becomes completed:
                        foreach (ArcOrderLine orderline in orderLines) // on cherche une ligne avec le même LOT
                        {
                            // First fallback: the first line with the box carrier's lot, ignoring
                            // case. Raising both started and completed by the same amount keeps
                            // its free quantity; for example 10 started and 10 completed with 2
                            // extra boxes becomes 12 and 12.
                            if (orderline.LotNumber.ToUpper() == lastBoxCarrier.LotNumber.ToUpper())
                            {
                                isSystemOK = true;
                                orderline.QuantityCompleted += remainingBoxes;
                                orderline.QuantityStarted += remainingBoxes;
                                remainingBoxes = 0;
                                orderLinesParameters = new SqlParameter[] 
						        {
							        new SqlParameter("@PlantId", orderline.PlantId ?? (object)DBNull.Value),
							        new SqlParameter("@OrderId", orderline.OrderId ?? (object)DBNull.Value),
							        new SqlParameter("@OrderType", orderline.OrderType ?? (object)DBNull.Value),
							        new SqlParameter("@LineId", orderline.LineId ?? (object)DBNull.Value),
							        new SqlParameter("@LotNumber", orderline.LotNumber ?? (object)DBNull.Value),
							        new SqlParameter("@ProductId", orderline.ProductId ?? (object)DBNull.Value),
							        new SqlParameter("@QuantityCompleted", orderline.QuantityCompleted),
                                    new SqlParameter("@QuantityStarted", orderline.QuantityStarted)
						        };
                                // Writes both quantities, unlike ProcUpdateOrderQuantity, which
                                // sets completed only.
                                nonQueryResult = this.ExecuteNonQuery("ProcUpdateOrderQuantityCompletedAndOrdered", orderLinesParameters, transaction, CommandType.StoredProcedure);
                                if (!nonQueryResult.IsSuccess)
                                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcUpdateOrderQuantityFailed", orderline.OrderId, orderline.LineId));

                                ordersDetail.Remove(orderline);
                                ordersDetail.Add(orderline);
                                break;
                            }
                        }
                        // sinon on cherche une ligne avec le même sales order
                        if (!isSystemOK && lastModifiedOrderLine!=null)
                        {
                            // Second fallback, tried only if a line got boxes during the passes:
                            // the line in this list with that line's lot, order id and line id.
                            foreach (ArcOrderLine orderline in orderLines) // on cherche une ligne avec le même sales order
                            {
                                if (orderline.LotNumber.ToUpper() == lastModifiedOrderLine.LotNumber.ToUpper() && 
                                    orderline.OrderId==lastModifiedOrderLine.OrderId && 
                                    orderline.LineId==lastModifiedOrderLine.LineId)
                                {
                                    isSystemOK = true;
                                    orderline.QuantityCompleted += remainingBoxes;
                                    orderline.QuantityStarted += remainingBoxes;
                                    remainingBoxes = 0;
                                    orderLinesParameters = new SqlParameter[] 
						            {
							            new SqlParameter("@PlantId", orderline.PlantId ?? (object)DBNull.Value),
							            new SqlParameter("@OrderId", orderline.OrderId ?? (object)DBNull.Value),
							            new SqlParameter("@OrderType", orderline.OrderType ?? (object)DBNull.Value),
							            new SqlParameter("@LineId", orderline.LineId ?? (object)DBNull.Value),
							            new SqlParameter("@LotNumber", orderline.LotNumber ?? (object)DBNull.Value),
							            new SqlParameter("@ProductId", orderline.ProductId ?? (object)DBNull.Value),
							            new SqlParameter("@QuantityCompleted", orderline.QuantityCompleted) ,
                                        new SqlParameter("@QuantityStarted", orderline.QuantityStarted)
						            };
                                    nonQueryResult = this.ExecuteNonQuery("ProcUpdateOrderQuantityCompletedAndOrdered", orderLinesParameters, transaction, CommandType.StoredProcedure);
                                    if (!nonQueryResult.IsSuccess)
                                        throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcUpdateOrderQuantityFailed", orderline.OrderId, orderline.LineId));

                                    ordersDetail.Remove(orderline);
                                    ordersDetail.Add(orderline);
                                    break;
                                }
                            }
                        }
                        // sinon on prend la dernière ligne
                        if (!isSystemOK)
                        {
                            // Last fallback: the final line of the fetched list. With an empty
                            // list nothing is assigned and the error below is raised.
                            if (orderLines.Count > 0)
                            {
                                isSystemOK = true;
                                orderLines[orderLines.Count - 1].QuantityCompleted += remainingBoxes;
                                orderLines[orderLines.Count - 1].QuantityStarted += remainingBoxes;
                                remainingBoxes = 0;
                                orderLinesParameters = new SqlParameter[] 
						        {
							        new SqlParameter("@PlantId", orderLines[orderLines.Count - 1].PlantId ?? (object)DBNull.Value),
							        new SqlParameter("@OrderId", orderLines[orderLines.Count - 1].OrderId ?? (object)DBNull.Value),
							        new SqlParameter("@OrderType", orderLines[orderLines.Count - 1].OrderType ?? (object)DBNull.Value),
							        new SqlParameter("@LineId", orderLines[orderLines.Count - 1].LineId ?? (object)DBNull.Value),
							        new SqlParameter("@LotNumber", orderLines[orderLines.Count - 1].LotNumber ?? (object)DBNull.Value),
							        new SqlParameter("@ProductId", orderLines[orderLines.Count - 1].ProductId ?? (object)DBNull.Value),
							        new SqlParameter("@QuantityCompleted", orderLines[orderLines.Count - 1].QuantityCompleted) ,
                                    new SqlParameter("@QuantityStarted", orderLines[orderLines.Count - 1].QuantityStarted)
						        };
                                nonQueryResult = this.ExecuteNonQuery("ProcUpdateOrderQuantityCompletedAndOrdered", orderLinesParameters, transaction, CommandType.StoredProcedure);
                                if (!nonQueryResult.IsSuccess)
                                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcUpdateOrderQuantityFailed", orderLines[orderLines.Count - 1].OrderId, orderLines[orderLines.Count - 1].LineId));

                                ordersDetail.Add(orderLines[orderLines.Count - 1]);
                            }
                        }
                    }
                    // The error is built as HTML. It lists each fetched line with its lot, marked
                    // " (R)" when replaced, its started quantity and its free quantity, so the
                    // user can see why the boxes did not fit.
                    if (!isSystemOK)
                    {
                        //---
                        string rgExtraBoxesErrorMsg = string.Empty;
                        // Reports the boxes still unassigned next to the carrier's total, for
                        // example 2 of 12.
                        rgExtraBoxesErrorMsg = BaseRoutine.GetStringCheck(ressourceManager, "msg_9_RemainingBoxesExceed", remainingBoxes.ToString(), carrier.BoxQuantity.ToString(), carrier.ItemId, carrier.SerialNumber, orderId) + "<br><br>";
                        rgExtraBoxesErrorMsg += BaseRoutine.GetStringCheck(ressourceManager, "msg_18_RemainingBoxesExceedBatch", carrier.LotNumber);
                        rgExtraBoxesErrorMsg += "<br><br>";
                        rgExtraBoxesErrorMsg += BaseRoutine.GetStringCheck(ressourceManager, "msg_18_RemainingBoxesExceedSalesOrder");
                        rgExtraBoxesErrorMsg += "<br>";
                        foreach (ArcOrderLine orderline in orderLines)
                        {
                            rgExtraBoxesErrorMsg += BaseRoutine.GetStringCheck(ressourceManager, 
                                                                               "msg_18_RemainingBoxesExceedSalesOrderDetail", 
                                                                               orderline.LineId, 
                                                                               (orderline.IsAReplacedBatch ? " (R)" : "")+orderline.LotNumber, 
                                                                               orderline.QuantityStarted.ToString(), 
                                                                               (orderline.QuantityStarted - orderline.QuantityCompleted).ToString()) + "<br>";
                        }
                        // The exception leaves earlier writes uncommitted; the public entry point
                        // rolls them back.
                        rgExtraBoxesErrorMsg += "<br><br>"+BaseRoutine.GetStringCheck(ressourceManager, "msg_18_RemainingBoxesExceedPleaseXCheckReplaceBatch");
                        //---
                        throw new ArcException(rgExtraBoxesErrorMsg);
                    }
                }
            }
            //---We update quantity in order header:
            if (ordersDetail.Count > 0)
            {
                // The header gets the sum of completed quantities over the lines changed in this
                // call, not over all lines of the order; lines at 12 and 5 give 17. Nothing is
                // written when no line changed.
                int quantityCompleted = ordersDetail.Sum(orderDetail => orderDetail.QuantityCompleted);
                orderLinesParameters = new SqlParameter[] 
			    {
				    new SqlParameter("@PlantId", plantId ?? (object)DBNull.Value),
				    new SqlParameter("@OrderId", orderId ?? (object)DBNull.Value),
				    new SqlParameter("@OrderType", orderType ?? (object)DBNull.Value),
				    new SqlParameter("@QuantityCompleted", quantityCompleted)
			    };
                // Sets the header's completed quantity to that sum in the same transaction.
                nonQueryResult = this.ExecuteNonQuery("ProcUpdateOrderHeaderQuantity", orderLinesParameters, transaction, CommandType.StoredProcedure);
                if (!nonQueryResult.IsSuccess)
                    throw new ArcException(BaseRoutine.GetStringCheck(ressourceManager, "msg_9_ProcUpdateOrderHeaderQuantityFailed", orderId));
            }
            //---
            return ordersDetail;
        }

        #endregion
    }

    #endregion //* SqlManager *
}
