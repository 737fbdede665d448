/*
 * Holds one product batch of a transfer document as XML attributes plus its serial numbers, and
 * models a single barcode as either a GTIN with a serial or an SSCC serial alone. MohProductList
 * compares batches two ways: IsSameBatchGtinAs matches GTIN and lot only, while Equals also needs
 * the production and expiration dates to agree. BarCode takes its parts from a KarreKot built over
 * the given value and rebuilds the string form in ToString.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using EVTAVAN.ARC.Engine.BusinessObjects.MohXml;

namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml
{
    [XmlRoot("productList")]
    public class MohProductList
    {
        [XmlAttribute("GTIN")]
        public string GTIN { get; set; }

        [XmlAttribute("lotNumber")]
        public string LotNumber { get; set; }

        [XmlAttribute("productionDate")]
        public string ProductionDate { get; set; }

        [XmlAttribute("expirationDate")]
        public string ExpirationDate { get; set; }

        [XmlAttribute("PONumber")]
        public string PONumber { get; set; }

        /// <summary>
        /// Each serialNumber child element becomes one entry, and the batch attributes above apply
        /// to all of them.
        /// </summary>
        [XmlElement("serialNumber")]
        public List<string> SerialNumberList { get; set; }

        /// <summary>
        /// Looser than Equals: two batches with the same GTIN and lot but different dates still
        /// match here.
        /// </summary>
        public bool IsSameBatchGtinAs(MohProductList product)
        {
            if (product == null)
                return false;

            return this.GTIN == product.GTIN && this.LotNumber == product.LotNumber;
        }

        /// <summary>
        /// Hashes only the GTIN length, so any two objects that Equals accepts share a GTIN and
        /// therefore a hash; a 14-character GTIN gives 14.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.GTIN == null)
                return 0;

            return this.GTIN.Length;
        }

        public override bool Equals(object obj)
        {
            MohProductList item = obj as MohProductList;
            if (item == null)
                return false;

            return item.GTIN == this.GTIN && item.LotNumber == this.LotNumber
                && item.ProductionDate == this.ProductionDate && item.ExpirationDate == this.ExpirationDate;
        }
    }

    public class BarCode
    {
        private static Regex regexBarCode = new Regex(@"^(00|(01(?<GTIN>[A-Za-z0-9]*)21))(?<SerialNumber>[A-Za-z0-9]*)$");

        public string GTIN { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// A null or empty GTIN marks the code as an SSCC, which ToString prefixes with 00.
        /// </summary>
        public bool IsSSCC { get { return string.IsNullOrEmpty(this.GTIN); } }

        public BarCode()
        { }

        public BarCode(string value)
        {
            KarreKot k = new KarreKot("111", new string[] { value });
            // Only the first serial returned is kept; with no valid code the constructor throws
            // rather than leaving an empty BarCode.
            if (k.CountValid > 0)
            {
                var serialNumbers = k.SN;
                this.GTIN = k.GTIN;
                this.SerialNumber = serialNumbers[0];
            }
            else throw new ArcException("NO VALID SCCC OR SGTIN CODE " + value.ToString());
        }

        public override string ToString()
        {
            // GTIN 123 with serial ABC gives 0112321ABC, while an SSCC with serial ABC gives
            // 00ABC.
            return this.IsSSCC ? "00" + this.SerialNumber : "01" + this.GTIN + "21" + this.SerialNumber;
        }
    }

}
