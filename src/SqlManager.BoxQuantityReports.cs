/*
 * Distributes the box counts held in carrier hierarchies onto the batch lines of a sales order,
 * inside one SQL transaction, and also scans a plant's top-level items for box-quantity anomalies.
 * RefreshQuantityInFDCWORDTOrderReport checks its inputs, opens or joins a transaction and loads
 * the order's top carriers. For each one it calls GetFDCWORDTOrderQuantityReport, which loads that
 * carrier's hierarchy and places each homogeneous carrier's boxes onto matching order lines,
 * recursing into children when a carrier holds no boxes. One updatedOrderLines list is passed by
 * reference through every call, so each carrier sees what earlier carriers already assigned.
 * PreviewStoredProcedure builds a readable text of a procedure call, and the maintenance region
 * walks the plant's items, reporting progress to an optional background worker and collecting the
 * items whose box quantity looks wrong.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EVTAVAN.ARC.Engine.BusinessObjects;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;
using System.Resources;
using EVTAVAN.ARC.Engine;
using System.Data.SqlTypes;
namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager:IDisposable
    {
        /// <summary>
        /// Returns the order lines whose completed quantity was set from the order's carriers. If
        /// any carrier's boxes cannot all be placed, the ArcException from the helper propagates,
        /// the owned transaction is rolled back and nothing is returned.
        /// </summary>
        public IList<ARCOrderLineSBatch> RefreshQuantityInFDCWORDTOrderReport(string plantId, string orderId, string orderType, ResourceManager ressourceManager, bool canAssignToDifferentOrderLine, SqlTransaction transaction)
        {
            IList<ARCOrderLineSBatch> updatedOrderLines = new List<ARCOrderLineSBatch>();
            // True means this method began the transaction and must commit or roll it back itself;
            // a transaction supplied by the caller stays under the caller's control.
            var ownTransaction = true;

            try
            {
                //Exceptions
                if (ressourceManager == null)
                {
                    // This check comes first because every later error message is read through
                    // ressourceManager.
                    throw new ArcException("RessourceManager is null: RefreshQuantityInFDCWORDTOrder");
                }
                if (string.IsNullOrEmpty(ConnectionString))
                {
                    throw new ArcException(ressourceManager.GetStringCheck("msg_9_ConnectionStringMissing", this.ConnectionString ?? string.Empty));
                }
                if (string.IsNullOrEmpty(plantId))
                {
                    throw new ArcException(ressourceManager.GetStringCheck("msg_9_PlantIdMissing"));
                }
                if (string.IsNullOrEmpty(orderId))
                {
                    throw new ArcException(ressourceManager.GetStringCheck("msg_9_OrderIdMissing"));
                }
                if (string.IsNullOrEmpty(orderType))
                {
                    throw new ArcException(ressourceManager.GetStringCheck("msg_9_OrderTypeMissing"));
                }

                // With no transaction supplied, a new one is opened so that all assignments for
                // the order commit or roll back together.
                if (transaction == null)
                {
                    transaction = this.BeginNewTransaction();
                }
                else
                {
                    ownTransaction = false;
                }

                //1/ Compute the quantity
                var result = this.ExecuteQuery(
                                               "ProcGetOrderLineTopParents",
                                               new[]
                                               {
                                                   new SqlParameter("@PlantId", plantId ?? (object)DBNull.Value),
                                                   new SqlParameter("@OrderId", orderId ??(object)DBNull.Value),
                                                   new SqlParameter("@OrderType", orderType ?? (object)DBNull.Value),
                                               },
                                               false,
                                               30,
                                               transaction,
                                               CommandType.StoredProcedure);
                // A failed lookup of top carriers aborts the whole refresh, with the order id
                // placed in the message.
                if (!result.IsSuccess)
                {
                    throw new ArcException(ressourceManager.GetStringCheck("msg_9_ProcGetOrderLineTopParentsFailed", orderId));
                }
                // Each returned row is one top carrier of the order; they are handled in row
                // order, which sets which carrier's boxes claim order lines first.
                foreach (DataRow row in result.Table.Rows)
                {
                    // updatedOrderLines is shared by reference across all top carriers, so
                    // quantities assigned for one carrier reduce what the order lines still have
                    // free for the next.
                    GetFDCWORDTOrderQuantityReport(
                                                   ref updatedOrderLines,
                                                   plantId,
                                                   orderId,
                                                   orderType,
                                                   new CarrierBO(row),
                                                   transaction,
                                                   ressourceManager,
                                                   canAssignToDifferentOrderLine);
                }

                // Commits only when this method opened the transaction; a caller-owned transaction
                // is left open for the caller.
                if ((transaction != null) && (ownTransaction))
                {
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                // Rolls back only a transaction this method began, then rethrows so the caller
                // sees the failure.
                if ((transaction != null) && (ownTransaction))
                {
                    transaction.Rollback();
                }
                updatedOrderLines.Clear();
                throw e;
            }
            return updatedOrderLines;
        }

        /// <summary>
        /// Assigns the boxes under topCarrier to order lines and records each assignment in
        /// updatedOrderLines. It throws an ArcException, carrying the order id, when a carrier has
        /// boxes left that no eligible order line can take.
        /// </summary>
        private void GetFDCWORDTOrderQuantityReport(
                           ref IList<ARCOrderLineSBatch> updatedOrderLines,
                           string plantId,
                           string orderId,
                           string orderType,
                           CarrierBO topCarrier,
                           SqlTransaction transaction,
                           ResourceManager ressourceManager,
                           bool canAssignToDifferentOrderLine)
        {

            SqlQueryResult result = null;

            SqlNonQueryResult result2 = null;

            // Get all carriers from topcarrier (idID)
            var carriersList = new List<CarrierBO>();
            // Loads every carrier beneath topCarrier so the parent and child links can be built
            // before homogeneous carriers are selected.
            result =
                    this.ExecuteQuery(
                                      "ProcGetOrderLineTopParentHierarchyOrderQtyBox",
                                      new[] { new SqlParameter("@ID", topCarrier.ID) },
                                      false,
                                      30,
                                      transaction,
                                      CommandType.StoredProcedure);
            if (!result.IsSuccess)
            {
                // The message names the top carrier by item id and serial number so the failing
                // hierarchy can be found.
                throw new ArcException(ressourceManager.GetStringCheck("msg_9_ProcGetOrderLineTopParentHierarchyFailed", topCarrier.ItemId, topCarrier.SerialNumber));
            }
            foreach (DataRow row in result.Table.Rows)
            {
                carriersList.Add(new CarrierBO(row));
            }
            // Links the loaded rows under topCarrier; GetTopHomogeneousCarriers and ChildCarriers
            // below walk these links.
            topCarrier.BuildParentalLinks(carriersList, true);

            CarrierBO carrierBoxConcerned = null;
            // Box count still to be placed for the current carrier; each assignment lowers it, and
            // it must reach zero or the method throws.
            int boxQty;
            
            // Each selected carrier is handled on its own: its boxes are matched by the lot of its
            // box and placed on order lines.
            foreach (CarrierBO carrier in topCarrier.GetTopHomogeneousCarriers(false))
            {
                // Fix for when lines quantities exceed remaining boxes:
                // In case the top carriers are full, but doesn't have boxes, let deeper carrier to fill lines
                if ((boxQty = carrier.BoxQuantity ?? 0) == 0)
                {
                    // A carrier with a null or zero BoxQuantity takes no lines itself; each of its
                    // children is processed as a top carrier in its own right, so deeper carriers
                    // can fill the lines instead.
                    if (carrier.ChildCarriers != null)
                    {
                        foreach (var childCarrier in carrier.ChildCarriers)
                        {
                            GetFDCWORDTOrderQuantityReport(
                                                           ref updatedOrderLines,
                                                           plantId,
                                                           orderId,
                                                           orderType,
                                                           childCarrier,
                                                           transaction,
                                                           ressourceManager,
                                                           canAssignToDifferentOrderLine);
                        }
                    }
                    // Skips the lot matching below, which would have nothing to place for this
                    // carrier.
                    continue;
                }
                // The box chosen here supplies the product id and lot number used both to fetch
                // order details and to match order lines by lot.
                carrierBoxConcerned = carrier.SelectTop1(PackagesType.Box);

                //2/ Get all the lot
                result =
                    this.ExecuteQuery(
                                      "ProcGetOrderDetailsReport",
                                      new[]
                                      {
                                          new SqlParameter("@PlantId", plantId ?? (object)DBNull.Value),
                                          new SqlParameter("@OrderId", orderId ?? (object)DBNull.Value),
                                          new SqlParameter("@OrderType", orderType ?? (object)DBNull.Value),
                                          new SqlParameter("@BoxProductId", carrierBoxConcerned.ProductId ?? (object)DBNull.Value),
                                          new SqlParameter("@BoxLotNumber", carrierBoxConcerned.LotNumber ?? (object)DBNull.Value),
                                      },
                                      false,
                                      30,
                                      transaction,
                                      CommandType.StoredProcedure);
                if (!result.IsSuccess)
                {
                    // Picks a single digit from a "<MESSAGEID=d>" marker in the error text and
                    // appends it to the resource key; a digit 3 selects
                    // "msg_9_ProcGetOrderDetailsFailed3", and with no marker the base key is used.
                    var match = new Regex(@"\<MESSAGEID=(?<messageId>[0-9])\>").Match(result.ErrorMessageHTML);
                    var messageId = match.Success ? match.Groups["messageId"].Value : string.Empty;

                    throw new ArcException(ressourceManager.GetStringCheck("msg_9_ProcGetOrderDetailsFailed" + messageId, carrierBoxConcerned.ProductId, carrierBoxConcerned.LotNumber, orderId));
                }

                //3/ Update quantity in FDCWORDT
                var orderDetails = new List<ARCOrderLineSBatch>();
                {
                    foreach (DataRow row in result.Table.Rows)
                    {
                        // Each row becomes one order-line batch candidate for the boxes of the
                        // current carrier.
                        orderDetails.Add(new ARCOrderLineSBatch(row));
                    }
                }

                /* Boucle sur les Lignes de commande client */
                // Update exact lots first
                //4/ Fill the batch
                //order details
                for (int i = 0; i < 2 ; i++)
                {
                    foreach (var orderLine in orderDetails)
                    {
                        // At first round, only consider exact batches, then consider from above.
                        if (i == 0 && (orderLine.LotNumber.ToUpper() != carrierBoxConcerned.LotNumber.ToUpper() || orderLine.IsAReplacedBatch))
                        {
                            continue;
                        }
                        // Skip batches that are not directly above from the carriers
                        if (orderLine.LotNumber.ToUpper() != carrierBoxConcerned.LotNumber.ToUpper() && ! orderLine.LotNumber.ToUpper().Contains(carrierBoxConcerned.LotNumber.ToUpper()))
                        {
                            continue;
                        }
                        var completed = 0;
                        // Free quantity is QuantityStarted minus what returnQuantityCompleted
                        // reports for this line against the shared updatedOrderLines, so earlier
                        // carriers' assignments count.
                        var remaining = orderLine.QuantityStarted - ARCOrderLineSBatch.returnQuantityCompleted(orderLine, updatedOrderLines);
                        // Lines with nothing left to fill are passed over.
                        if (remaining < 1)
                        {
                            continue;
                        }
                        // When boxes may not be spread across lines, a line is used only if it can
                        // take all remaining boxes; with 10 boxes left, a line with 4 free is
                        // skipped.
                        if (!canAssignToDifferentOrderLine && remaining < boxQty)
                        {
                            continue;
                        }
                        // quantity completed second
                        var temp1 = boxQty;
                        // Takes the smaller of boxes left and free quantity. With 10 boxes and 4
                        // free, the line gets 4 and 6 boxes remain; with 10 boxes and 12 free, it
                        // gets 10 and none remain.
                        var temp2 = (boxQty <= remaining) ? boxQty : remaining;
                        completed = temp2;

                        // Update boxQty
                        boxQty = temp1 - temp2;

                        // The assignment is written on the line object first; the update call
                        // below carries it into updatedOrderLines.
                        orderLine.QuantityCompleted = completed;

                        // True when the line's lot contains the box lot without equalling it, as
                        // with line lot "L12A" for box lot "L12".
                        var isParentBatch = orderLine.LotNumber.ToUpper() != carrierBoxConcerned.LotNumber.ToUpper()
                                            && orderLine.LotNumber.ToUpper().Contains(carrierBoxConcerned.LotNumber.ToUpper());

                        // Given the lot filter above, lines that differ from the box lot are
                        // recorded together with the box lot, while exact matches use the plain
                        // update.
                        if (
                            (orderLine.LotNumber.ToUpper() != carrierBoxConcerned.LotNumber.ToUpper() 
                            && !isParentBatch 
                            && ! orderLine.IsAReplacedBatch)
                            || isParentBatch)
                        {
                            ARCOrderLineSBatch.UpdateQuantityCompleteBatchValue(orderLine, updatedOrderLines, carrierBoxConcerned.LotNumber);
                        }
                        else
                        {
                            ARCOrderLineSBatch.UpdateQuantityComplete(orderLine, updatedOrderLines);
                        }
                        // Stops scanning lines as soon as every box of this carrier has been
                        // placed.
                        if (boxQty == 0)
                        {
                            break;
                        }
                    }
                    // Also ends the second pass early once no boxes remain.
                    if (boxQty == 0)
                    {
                        break;
                    }
                }

                // Boxes left after both passes mean the order lines cannot absorb this carrier.
                // The HTML message lists every order line with its lot, marked " (R)" when it is a
                // replaced batch, its started quantity and its free quantity.
                if (boxQty != 0)
                {
                    var message = string.Empty;
                    message = ressourceManager.GetStringCheck("msg_9_RemainingBoxesExceed", boxQty.ToString(), carrier.BoxQuantity.ToString(), carrier.ItemId, carrier.SerialNumber, orderId) + "<br><br>";
                    message += ressourceManager.GetStringCheck("msg_18_RemainingBoxesExceedBatch", carrier.LotNumber);
                    message += "<br><br>";
                    message += ressourceManager.GetStringCheck("msg_18_RemainingBoxesExceedSalesOrder");
                    message += "<br>";
                    foreach (var orderLine in orderDetails)
                    {
                        message += ressourceManager.GetStringCheck("msg_18_RemainingBoxesExceedSalesOrderDetail", orderLine.LineId, (orderLine.IsAReplacedBatch ? " (R)": "") + orderLine.LotNumber, orderLine.QuantityStarted.ToString(), (orderLine.QuantityStarted - ARCOrderLineSBatch.returnQuantityCompleted(orderLine, updatedOrderLines)).ToString()) + "<br>";
                    }
                    message += "<br><br>" + ressourceManager.GetStringCheck("msg_18_RemainingBoxesExceedPleaseXCheckReplaceBatch");

                    var e = new ArcException(message);
                    // The order id is stored under the "RecalculOrder" key of the exception's
                    // Data, alongside the message.
                    e.Data.Add("RecalculOrder", orderId);
                    throw e;
                }
            }
        }

        public string PreviewStoredProcedure(string storedProcedure, SqlParameter[] parameters)
        {
            if (parameters == null)
            {
                return storedProcedure;
            }

            var stb = new StringBuilder();
            stb.Append(storedProcedure);
            stb.Append(" ");
            foreach (SqlParameter parameter in parameters)
            {
                stb.Append(parameter.ParameterName);
                stb.Append("=");
                stb.Append(parameter.SqlValue ?? "NULL");
                stb.Append(", ");
            }
            // Drops the final ", " separator; an empty array skips the trim and leaves the name
            // followed by one space.
            return parameters.Length < 1 ? stb.ToString() : stb.ToString().Substring(0, stb.Length - 2);
        }

        #region Maintenance

        /// <summary>
        /// Will first return a list of active pallets, cases, and shrinks
        /// Then a second loop will find anomalies in those items relations. Where the box quantity might be wrong
        /// (with a CarrierBO relations check)
        /// </summary>
        public IList<AwmItemId> GlobalCheckItemBoxQuantity(string plantId)
        {
            // Runs the scan with no background worker, so no progress is reported and no
            // cancellation is checked.
            return GlobalCheckItemBoxQuantity(plantId, null);
        }

        /// <summary>
        /// Returns one entry for each item found with a suspect box quantity, holding its id, the
        /// quantity to record and its unit of measure. With a worker it reports progress and a
        /// summary by unit of measure, and stops early on cancellation.
        /// </summary>
        public IList<AwmItemId> GlobalCheckItemBoxQuantity(string plantId, ArcBackGroundWorker backgroundWorker)
        {
            IList<AwmItemId> invalidItems = new List<AwmItemId>();

            // No transaction is opened, so every query in the scan runs with a null transaction.
            var transaction = (SqlTransaction)null;
            try
            {
                var parameter0 = new List<SqlParameter>
                                     {
                                         new SqlParameter("@PlantId", plantId ?? (object)DBNull.Value), 
                                     };

                // Lists the plant's top-level items with a 300 second timeout; an empty list
                // returns at once with no progress report.
                IList<AwmItemId> globalSerials = GetList<AwmItemId>("ProcGetAlltopParentAWMSTUTR", parameter0, CommandType.StoredProcedure, 300);
                List<CarrierBO> carriersList = null;
                SqlQueryResult result = null;
                AwmItemId currentItem = null;
                CarrierBO carrier = null;
                var serialCount = globalSerials.Count;
                if (serialCount == 0)
                {
                    return invalidItems;
                }

                // Sets the worker's partial-result interval before the loop starts, so
                // PartialResultIsWanted follows that setting.
                if (backgroundWorker != null) backgroundWorker.PartialResultInterval = 5000;

                for (var i = 0; i < serialCount; i++)
                {
                    // Progress and cancellation are checked only when the worker asks for a
                    // partial result, so cancelling takes effect at the next such point.
                    if (backgroundWorker != null && backgroundWorker.PartialResultIsWanted)
                    {
                        if (backgroundWorker.CancellationPending)
                        {
                            break;
                        }

                        // Integer percent; 250 of 1000 items scanned reports 25.
                        backgroundWorker.ReportProgress(100 * i / serialCount);
                        backgroundWorker.ReportPartialResult(new PartialResultEventArgs(new List<string>
                                                                                            {
                                                                                                "Total Scanned: " + i + " / " + serialCount + " (" + 100 * i / serialCount + "%)",
                                                                                                "Invalid items found: " + invalidItems.Count,
                                                                                                "Shipments:  " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "4"),
                                                                                                "Pallets:        " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "3"),
                                                                                                "Cases:         " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "2"),
                                                                                                "Shrinks:       " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "1"),
                                                                                                "Boxes:         " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "0"),
                                                                                                "Unknown:   " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure != "4" && itemSerial.UnitOfmesure != "3" && itemSerial.UnitOfmesure != "2" && itemSerial.UnitOfmesure != "1" && itemSerial.UnitOfmesure != "0")
                                                                                            }));
                    }

                    currentItem = globalSerials[i];

                    result = this.ExecuteQuery(
                                               "ProcGetItem",
                                               new List<SqlParameter> { new SqlParameter("@ID", currentItem.ID) }.ToArray(),
                                               true,
                                               30,
                                               transaction,
                                               CommandType.StoredProcedure);
                    if (!result.IsSuccess)
                    {
                        throw new ArcException(result.ErrorMessage);
                    }

                    // Only a lookup returning exactly one row yields a carrier; zero or several
                    // rows leave it null and the item is skipped.
                    carrier = result.Table.Rows.Count == 1 ? new CarrierBO(result.Table.Rows[0]) : null;

                    if (carrier != null)
                    {
                        // A box should count as exactly one box; any other value, null included,
                        // is reported with 1 as the value to record.
                        if (carrier.PackageType == PackagesType.Box)
                        {
                            if (!(carrier.BoxQuantity == 1))
                            {
                                invalidItems.Add(
                                    new AwmItemId
                                        {
                                            ID = carrier.ID,
                                            BoxQuantity = 1,
                                            UnitOfmesure = carrier.UnitOfMeasure.ToString()
                                        });
                            }
                            continue;
                        }
                        else if (carrier.PackageType == PackagesType.Undefined)
                        {
                            // The id could be a warehouse carton, or a location, or a receipt id
                            invalidItems.Add(
                                 new AwmItemId
                                 {
                                     ID = carrier.ID,
                                     BoxQuantity = carrier.BoxQuantity,
                                     UnitOfmesure = carrier.UnitOfMeasure.ToString()
                                 });
                            continue;
                        }

                        // Other Items are container (except boxes)
                        // Get all carriers from topcarrier (idID)
                        result =
                            this.ExecuteQuery(
                                              "ProcGetOrderLineTopParentHierarchy",
                                              new List<SqlParameter> { new SqlParameter("@ID", currentItem.ID) }.ToArray(),
                                              true,
                                              30,
                                              transaction,
                                              CommandType.StoredProcedure);
                        if (!result.IsSuccess)
                        {
                            throw new ArcException(result.ErrorMessage);
                        }

                        carriersList = new List<CarrierBO>();

                        foreach (DataRow row in result.Table.Rows)
                        {
                            carriersList.Add(new CarrierBO(row));
                        }

                        // Links the loaded rows under the carrier so CheckAndFixHomogeneity can
                        // inspect its descendants.
                        carrier.BuildParentalLinks(carriersList, true);

                        // Every carrier returned by CheckAndFixHomogeneity is reported with its
                        // BoxQuantity as it stands after that call.
                        foreach (CarrierBO modifiedCarrier in carrier.CheckAndFixHomogeneity())
                        {
                            invalidItems.Add(
                                new AwmItemId
                                    {
                                        ID = modifiedCarrier.ID,
                                        BoxQuantity = modifiedCarrier.BoxQuantity,
                                        UnitOfmesure = modifiedCarrier.UnitOfMeasure.ToString()
                                    });
                        }
                    }
                }

                // After the loop, a cancelled run returns the items found so far without the final
                // 100% report.
                if (backgroundWorker != null)
                {
                    if (backgroundWorker.CancellationPending)
                    {
                        return invalidItems;
                    }

                    backgroundWorker.ReportProgress(100);
                    backgroundWorker.ReportPartialResult(new PartialResultEventArgs(new List<string>
                                                                                        {
                                                                                            "Total Scanned: " + serialCount + " / " + serialCount + " (100%)",
                                                                                            "Invalid items found: " + invalidItems.Count,
                                                                                            "Shipments:  " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "4"),
                                                                                            "Pallets:        " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "3"),
                                                                                            "Cases:         " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "2"),
                                                                                            "Shrinks:       " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "1"),
                                                                                            "Boxes:         " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure == "0"),
                                                                                            "Unknown:   " + invalidItems.Count(itemSerial => itemSerial.UnitOfmesure != "4" && itemSerial.UnitOfmesure != "3" && itemSerial.UnitOfmesure != "2" && itemSerial.UnitOfmesure != "1" && itemSerial.UnitOfmesure != "0")
                                                                                        }));
                }
            }
            catch
            {
                throw;
            }
            return invalidItems;
        }

        /// <summary>
        /// Delegates to the three-argument overload with no background worker.
        /// </summary>
        public bool GlobalFixItemBoxQuantity(string plandId, IList<AwmItemId> items)
        {
            return GlobalFixItemBoxQuantity(plandId, items, null);
        }

        #endregion
    }
}
