/*
 * Holds a carrier code as a GTIN plus a serial number and writes it back out. An empty GTIN marks
 * an SSCC, which prints as "00" plus the serial. Otherwise the code prints as "01", the GTIN, "21"
 * and the serial, so GTIN "123" with serial "AB" gives "0112321AB".
 */
using System.Text.RegularExpressions;

namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013
{
    public class BarCode
    {
        private static Regex regexBarCode = new Regex(@"^(00|(01(?<GTIN>[A-Za-z0-9]*)21))(?<SerialNumber>[A-Za-z0-9]*)$");

        public string GTIN { get; set; }
        public string SerialNumber { get; set; }

        public bool IsSSCC
        {
            get { return string.IsNullOrEmpty(this.GTIN); }
        }

        public BarCode()
        {
        }

        public BarCode(string value)
        {
            // When KarreKot reports a CountValid of zero, an ArcException is thrown. Otherwise its
            // GTIN and the first entry of SN are taken.
            var karreObject = new KarreKot("111", new string[] { value });

            if (karreObject.CountValid > 0)
            {
                var serialNumbers = karreObject.SN;
                this.GTIN = karreObject.GTIN;
                this.SerialNumber = serialNumbers[0];
            }
            else
            {
                throw new ArcException("NO VALID SCCC OR SGTIN CODE " + value.ToString());
            }

        }

        public override string ToString()
        {
            return this.IsSSCC ? "00" + this.SerialNumber : "01" + this.GTIN + "21" + this.SerialNumber; 
        }
    }
}
