using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using EVTAVAN;
using EVTAVAN.ARC.Engine.BusinessObjects;



namespace EVTAVAN.ARC.Engine.BusinessObjects
{
    /// <summary>
    /// Reprensentation d'une ligne d'ordre dispensation
    /// </summary>
    public class ARCOrderLineSBatch:ArcOrderLine
    {
        /// <summary>
        /// Constructeur par défaut vide
        /// </summary>
        public ARCOrderLineSBatch()
        {
        }

        /// <summary>
        /// Constructeur à partir d'une DataRow
        /// </summary>
        public ARCOrderLineSBatch(DataRow row)
        {
            // Column names must match exactly; a missing required column throws, while PONUMBER
            // and Origine are optional.
            PlantId = row["PlantId"].ToString();
            OrderId = row["OrderId"].ToString();
            OrderType = row["OrderType"].ToString();
            LineId = row["LineId"].ToString();

            ProductId = row["ProductId"].ToString();
            LotNumber = row["LotNumber"].ToString();
            if (BaseRoutine.ContainColumnName(row, "PONUMBER"))
                PONumber = row["PONUMBER"].ToString();
            if (BaseRoutine.ContainColumnName(row, "Origine"))
                Origin = (BaseRoutine.orderOrigin)Enum.Parse(typeof(BaseRoutine.orderOrigin), row["Origine"].ToString());
            
            IsAReplacedBatch = row["IsAReplacedBatch"].ToString().ToLowerInvariant() == "true";
            // Empty quantities become 0; any other non-integer text throws.
            QuantityOrdered = string.IsNullOrEmpty(row["QuantityOrdered"].ToString()) ? 0 : int.Parse(row["QuantityOrdered"].ToString());
            QuantityStarted = string.IsNullOrEmpty(row["QuantityStarted"].ToString()) ? 0 : int.Parse(row["QuantityStarted"].ToString());
            QuantityCompleted = string.IsNullOrEmpty(row["QuantityCompleted"].ToString()) ? 0 : int.Parse(row["QuantityCompleted"].ToString());
        }
         

        /// <summary>
        /// The hash uses only the OrderId length, so it stays consistent with Equals, which
        /// compares OrderId.
        /// </summary>
        public override int GetHashCode()
        {
            return OrderId.Length;
        }

        /// <summary>
        /// Unlike the base class, lines here also differ by lot number, compared
        /// case-insensitively, so the same line in two batches counts as two entries.
        /// </summary>
        public override bool Equals(object obj)
        {

            ArcOrderLine orderline = obj as ArcOrderLine;

            // A null LotNumber on either side throws on ToUpper.
            return (orderline != null && orderline.PlantId == PlantId && orderline.OrderId == OrderId && orderline.LineId == LineId && orderline.LotNumber.ToUpper() == LotNumber.ToUpper());
        }

        /// <summary>
        /// Retourne le QuantityCompleted a la date T-0 
        /// </summary>
        /// <param name="orderLine">OrderLine a modifier</param>
        /// <param name="returnListOfInitialOrderQuantity">Liste des OrderLine qui contient les quantities initiales</param>
        /// <returns>OrderLine avec la QuantityCompleted initiale</returns>
        public static int returnQuantityCompleted(ARCOrderLineSBatch orderLine, IList<ARCOrderLineSBatch> returnListOfInitialOrderQuantity)
        {
            try
            {
                if (returnListOfInitialOrderQuantity == null)
                {
                    throw new Exception("No Available Order Line");
                }
                int i = returnListOfInitialOrderQuantity.IndexOf(orderLine);
                int quantityCompleted = 0;

                if (i > -1)
                {
                    foreach (ARCOrderLineSBatch ordLine in returnListOfInitialOrderQuantity)
                    {
                        if (ordLine.OrderId == orderLine.OrderId && ordLine.LineId == orderLine.LineId)
                        {
                            quantityCompleted += ordLine.QuantityCompleted;
                        }
                    }
                    return quantityCompleted;
                }
                else
                {
                    foreach (ARCOrderLineSBatch ordLine in returnListOfInitialOrderQuantity)
                    {
                        if (ordLine.OrderId == orderLine.OrderId && ordLine.LineId == orderLine.LineId)
                        {
                            quantityCompleted += ordLine.QuantityCompleted;
                        }
                    }
                    return quantityCompleted;
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }


        // Prérequis: ordre doit etre executé lot par lot || lot très lourd à changer
        /// <summary>
        /// Retourne la Liste des OrderLine qui ont leur QuantityCompleted a jour par rapport a l'ancien etat
        /// </summary>
        /// <param name="orderLine">L'orderLine a mettre à jour</param>
        /// <param name="returnListOfInitialOrderQuantity">La liste des ordres que ont leur QuantityCompleted a mettre à jour</param>
        /// <returns>La nouvelle liste des OrderLine avec leur QuantityCompleted a jour</returns>
        public static IList<ARCOrderLineSBatch> UpdateQuantityComplete(ARCOrderLineSBatch orderLine, IList<ARCOrderLineSBatch> returnListOfInitialOrderQuantity)
        {
            try
            {
                if (returnListOfInitialOrderQuantity == null)
                {
                    throw new Exception("No Available Order Line");
                }
                // Matching uses the batch-aware Equals, so a known line and lot adds up its
                // quantity and a new lot is appended as its own entry.
                int i = returnListOfInitialOrderQuantity.IndexOf(orderLine);

                if (i > -1)
                {
                    // Assigning QuantityCompleted also sets LastQuantityAdded on the stored entry
                    // to the added amount.
                    returnListOfInitialOrderQuantity[i].QuantityCompleted += orderLine.QuantityCompleted;
                }
                else
                {
                    // The given object itself goes into the list, so later changes to it show up
                    // in the list.
                    returnListOfInitialOrderQuantity.Add(orderLine);
                }
                return returnListOfInitialOrderQuantity;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        // Prérequis: ordre doit etre executé lot par lot || lot très lourd à changer
        /// <summary>
        /// Retourne la Liste des OrderLine qui ont leur QuantityCompleted a jour par rapport a l'ancien etat
        /// </summary>
        /// <param name="orderLine">L'orderLine a mettre à jour</param>
        /// <param name="returnListOfInitialOrderQuantity">La liste des ordres que ont leur QuantityCompleted a mettre à jour</param>
        /// <returns>La nouvelle liste des OrderLine avec leur QuantityCompleted a jour</returns>
        public static IList<ARCOrderLineSBatch> UpdateQuantityCompleteBatchValue(ARCOrderLineSBatch orderLine, IList<ARCOrderLineSBatch> returnListOfInitialOrderQuantity, string batchOrder)
        {
            try
            {
                orderLine.LotNumber = batchOrder;
                orderLine.IsAReplacedBatch = true;

                if (returnListOfInitialOrderQuantity == null)
                {
                    throw new Exception("No Available Order Line");
                }
                int i = returnListOfInitialOrderQuantity.IndexOf(orderLine);

                if (i > -1)
                {
                    returnListOfInitialOrderQuantity[i].QuantityCompleted += orderLine.QuantityCompleted;
                }
                else
                {
                    returnListOfInitialOrderQuantity.Add(orderLine);
                }
                return returnListOfInitialOrderQuantity;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
    }
    



}
