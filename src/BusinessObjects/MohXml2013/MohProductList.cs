/*
 * Describes one batch of boxes inside a carrier: GTIN, lot, dates, PO number and serial numbers.
 * They are written as attributes and serialNumber elements of a productList element.
 * IsSameBatchGtinAs checks only GTIN and lot and is false for null. Equals also needs equal
 * production and expiry dates. Neither looks at the PO number or the serials.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013
{
    [XmlRoot("productList")]
    public class MohProductList
    {
        [XmlAttribute("gtin")]
        public string GTIN { get; set; }

        [XmlAttribute("lotNumber")]
        public string LotNumber { get; set; }

        [XmlAttribute("productionDate")]
        public string ProductionDate { get; set; }

        [XmlAttribute("expirationDate")]
        public string ExpirationDate { get; set; }

        [XmlAttribute("PONumber")]
        public string PONumber { get; set; }

        [XmlElement("serialNumber")]
        public List<string> SerialNumberList { get; set; }

        public bool IsSameBatchGtinAs(MohProductList product)
        {
            return product != null && this.GTIN == product.GTIN && this.LotNumber == product.LotNumber;
        }

        public override int GetHashCode()
        {
            // The hash is the GTIN length, so lists that are Equal always hash alike, as Distinct
            // requires.
            return this.GTIN == null ? 0 : this.GTIN.Length;
        }

        public override bool Equals(object obj)
        {
            MohProductList otherProduct = obj as MohProductList;

            return otherProduct != null
                && otherProduct.GTIN == this.GTIN
                && otherProduct.LotNumber == this.LotNumber
                && otherProduct.ProductionDate == this.ProductionDate
                && otherProduct.ExpirationDate == this.ExpirationDate;
        }
    }
}
