using System;


using System.Collections.Generic;



namespace EVTAVAN.ARC.Engine.BusinessObjects
{  
    /// <summary>
    /// Représentation d'un ordre
    /// </summary>
    public class ArcOrder
    {
        /// <summary>
        /// Retourne ou défini l'ID du site 
        /// </summary>
        public string PlantId { get; set; }

        /// <summary>
        /// Retourne ou défini le type de l'ordre 
        /// </summary>
        public BaseRoutine.orderTypes OrderType { get; set; }

        /// <summary>
        /// Retourne ou défini le numéro d'ordre 
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// Retourne ou défini la quantité important sur l'ordre 
        /// </summary>
        public int QuantityOrdered { get; set; }

        /// <summary>
        /// Retourne ou défini la quantité déjà complété sur l'ordre 
        /// </summary>
        public int QuantityCompleted { get; set; }

        /// <summary>
        /// Retourne ou défini le statut de l'ordre 
        /// </summary>
        public string StatusId { get; set; }

        /// <summary>
        /// Retourne ou défini la date de creation de l'ordre 
        /// </summary>
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// Retourne ou défini la date du dernier update de l'ordre 
        /// </summary>
        public DateTime UpdatedDate { get; set; }

        /// <summary>
        /// Retourne ou défini le numérateur de sous lot 
        /// </summary>
        public int CounterSplit { get; set; }
        
        /// <summary>
        /// Retourne le nombre de jours de use by date (DUR) 
        /// </summary>  
        public int DURDAY { get; set; }
        
        /// <summary>
        /// Origne de l'ordre (XFD DB option)
        /// </summary>
        public BaseRoutine.orderOrigin Origin { get; set; }

        /// <summary>
        /// Raw column-named fields, copied as strings without conversion or checks.
        /// </summary>
        public string MATID { get; set; }
        public string QTYUOM { get; set; }
        public string MACORD { get; set; }
        public string ORDCAT { get; set; }
        public string ORDLEAD { get; set; }
        public string ORDNAM { get; set; }
        public string MATNAM { get; set; }
        public string MATTYP { get; set; }
        public string SLORID { get; set; }
        public string SLORLN { get; set; }
        public string STKIND { get; set; }
        public string REVLVL { get; set; }
        public string PROID { get; set; }
        public string NICNAM { get; set; }
        public string BATID { get; set; }
        public string SLCID { get; set; }
        public string NXTWORID { get; set; }
        public string NXTOPID { get; set; }
        public string DURTIM { get; set; }
        public string USERFLG1 { get; set; }
        public string USERFLG2 { get; set; }
        public string USERFLG3 { get; set; }
        public string USERFLG4 { get; set; }
        public string USERFLD1 { get; set; }
        public string USERFLD2 { get; set; }
        public string USERFLD3 { get; set; }
        public string USERFLD4 { get; set; }
        public string ADDR1 { get; set; }
        public string ADDR2 { get; set; }
        public string ADDR3 { get; set; }
        public string ADDR4 { get; set; }
        public string ADDR5 { get; set; }
        public string ADDR6 { get; set; }
        

        /// <summary>
        /// Retourne une liste d'ordres
        /// </summary>
        public List<ArcOrderLine> OrderLines { get; set; }
    }
}
