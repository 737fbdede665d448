using System;





namespace EVTAVAN.ARC.Engine.BusinessObjects
{
    /// <summary>
    /// Reprensentation d'une ligne d'ordre 
    /// </summary>
    public class ArcOrderLine
    {

        #region Members

        /// <summary>
        /// Backing field, so that every assignment to QuantityCompleted updates LastQuantityAdded.
        /// </summary>
        private int _quantityCompleted;

        #endregion


        #region Properties

        /// <summary>
        /// Retourne ou défini l'ID du site 
        /// </summary>
        public string PlantId { get; set; }

        /// <summary>
        /// Type de l'ordre 
        /// </summary>
        public string OrderType { get; set; }


        /// <summary>
        /// Retourne ou défini l'Id de l'ordre lot/serial 
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// Retourne ou défini l'Id de la ligne d'ordre 
        /// </summary>
        public string LineId { get; set; }

        /// <summary>
        /// Retourne ou défini la quantité important sur l'ordre 
        /// </summary>
        public int QuantityOrdered { get; set; }

        /// <summary>
        /// Retourne ou défini la quantité démarré sur l'ordre 
        /// </summary>
        public int QuantityStarted { get; set; }

        /// <summary>
        /// Identifiant du produit a fabriquer d'une ligne d'ordre 
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Numero de lot lié à l'ordre 
        /// </summary>
        public string LotNumber { get; set; }

        /// <summary>
        /// Date d'expiration
        /// </summary>
        public string ExpiryDate { get; set; }

        /// <summary>
        /// Date de production
        /// </summary>
        public string ProductDate { get; set; }

        /// <summary>
        /// MRP WorkOrder number 
        /// </summary>
        public string Company { get; set; }

        public string PONumber { get; set; }

        /// <summary>
        /// Revient à chaque fois à true lors du call du CreateArcOrderLine sil existe un lotNumber qui lui à était donné stocker par la suite dans un collection dans ARCSharedApplicationData
        /// </summary>
        public Boolean IsAReplacedBatch { get; set; } 
           
        /// <summary>
        /// Retourne ou défini la quantité déjà complété sur l'ordre 
        /// </summary>
         public int QuantityCompleted
        {
            get
            {
                return _quantityCompleted;
            }
             set
            {
                // The delta is taken against the value before it is overwritten, for example going
                // from 3 to 10 gives 7; the first assignment from a row gives the full value.
                this.LastQuantityAdded = value - this._quantityCompleted;
                this._quantityCompleted = value;
            }
        }

        /// <summary>
        /// Retourne la Valeur de la dernière valeur ajouter au QuantityCompleted
        /// </summary>
        public int LastQuantityAdded { get; internal set; }
        
        /// <summary>
        /// Retourne l'origine de l'ordre 
        /// </summary>
        public BaseRoutine.orderOrigin Origin { get; set; }

        /// <summary>
        /// Retourne ou défini la quantité complété sur l'ordre
        /// </summary>
        public int QuantityOld { get; set; }

        /// <summary>
        /// Retourne l'uom de l'item de la ligne d'ordre
        /// </summary>
        public string QtyUom { get; set; }
        /// <summary>
        /// Code mattyp de l'item de l'ordre ordre de type ENTMAT
        /// </summary>
        public string Mattyp { get; set; }
        /// <summary>
        /// Valeur de MatId de l'item de l'ordre ordre de type ENTMAT
        /// </summary>
        public string Keyval { get; set; }
        /// <summary>
        /// Numero article de l'ordre ordre de type ENTMAT
        /// </summary>
        public string Matid { get; set; }
        /// <summary>
        /// Numero article de l'ordre ordre de type ENTMAT
        /// </summary>
        public string Matnam { get; set; }
        /// <summary>
        /// Date d'expiration de l'adr ordre de type ENTMAT
        /// </summary>
        public string ExpiryDteInDateTime { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur par défaut vide
        /// </summary>
        public ArcOrderLine()
        {
        }

        /// <summary>
        /// Constructeur à partir d'une DataRow
        /// </summary>
        public ArcOrderLine(System.Data.DataRow row)
        {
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
            QuantityOrdered = string.IsNullOrEmpty(row["QuantityOrdered"].ToString()) ? 0 : int.Parse(row["QuantityOrdered"].ToString());
            QuantityStarted = string.IsNullOrEmpty(row["QuantityStarted"].ToString()) ? 0 : int.Parse(row["QuantityStarted"].ToString());
            // QuantityCompleted is assigned last here, so LastQuantityAdded starts equal to the
            // loaded quantity.
            QuantityCompleted = string.IsNullOrEmpty(row["QuantityCompleted"].ToString()) ? 0 : int.Parse(row["QuantityCompleted"].ToString());
        }


        #endregion

        #region overrided methods


        public override string ToString()
        {
                return LineId +": "+ QuantityCompleted + "/" + QuantityStarted;
        }

        /// <summary>
        /// Length-based hash: equal lines always share a hash, but many unequal lines collide, so
        /// hashed collections run slowly.
        /// </summary>
        public override int GetHashCode()
        {
            return OrderId.Length;
        }

        public override bool Equals(object obj)
        {

            ArcOrderLine orderline = obj as ArcOrderLine;

            // Identity is plant, order and line; lot and quantities are ignored.
            return (orderline != null && orderline.PlantId == PlantId && orderline.OrderId == OrderId && orderline.LineId == LineId );
        }


        #endregion
    }
}
