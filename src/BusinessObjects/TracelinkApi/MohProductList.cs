/*
 * One productList element: boxes sharing GTIN, lot, dates and PO, listed by serial number. The
 * scalar values are written as attributes and each serial as a repeated serialNumber element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.TracelinkApi
{
    [XmlRoot("productList")]
    public class MohProductList
    {
        [XmlAttribute("gtin")]
        public string GTIN { get; set; }

        [XmlAttribute("lotNumber")]
        public string LotNumber { get; set; }

        //YYYY-MM-DD formatı olması lazım!!!
        [XmlAttribute("productionDate")]
        public string ProductionDate { get; set; }

        //YYYY-MM-DD formatı olması lazım!!!
        [XmlAttribute("expirationDate")]
        public string ExpirationDate { get; set; }

        [XmlAttribute("PONumber")]
        public string PONumber { get; set; }

        [XmlElement("serialNumber")]
        public List<string> SerialNumberList { get; set; }

        public bool IsSameBatchGtinAs(MohProductList product)
        {
            // Looser than Equals: only GTIN and lot are compared. A null argument gives false.
            return product != null && this.GTIN == product.GTIN && this.LotNumber == product.LotNumber;
        }

        public override int GetHashCode()
        {
            return this.GTIN == null ? 0 : this.GTIN.Length;
        }

        public override bool Equals(object obj)
        {
            MohProductList product = obj as MohProductList;
            if (product == null)
                return false;

            // PONumber and the serial lists are ignored. RefreshBoxQuantity's Distinct and
            // GetBoxProductInfo rely on this equality.
            return product.GTIN == this.GTIN && product.LotNumber == this.LotNumber && product.ProductionDate == this.ProductionDate && product.ExpirationDate == this.ExpirationDate;
        }
    }
}
