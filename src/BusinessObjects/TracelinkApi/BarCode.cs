/*
 * Holds a carrier label split into GTIN and serial number. The string constructor parses the label
 * through KarreKot and throws ArcException when no valid code comes back, and ToString rebuilds
 * the label from the parts.
 */
using System.Text.RegularExpressions;

namespace EVTAVAN.ARC.Engine.BusinessObjects.TracelinkApi
{
    public class BarCode
    {
        private static Regex regexBarCode = new Regex(@"^(00|(01(?<GTIN>[A-Za-z0-9]*)21))(?<SerialNumber>[A-Za-z0-9]*)$");

        public string GTIN { get; set; }

        public string SerialNumber { get; set; }

        public bool IsSSCC { get { return string.IsNullOrEmpty(GTIN); } }

        public BarCode()
        {
        }

        public BarCode(string value)
        {
            KarreKot kk = new KarreKot("111", new string[] { value });
            if (kk.CountValid > 0)
            {
                string[] sn = kk.SN;
                this.GTIN = kk.GTIN;
                this.SerialNumber = sn[0];
            }
            else
                throw new ArcException("NO VALID SCCC OR SGTIN CODE " + value.ToString());
        }

        public override string ToString()
        {
            // An empty GTIN counts as SSCC. GTIN 123 with serial ABC gives 0112321ABC, and an
            // empty GTIN with serial ABC gives 00ABC.
            return IsSSCC ? "00" + SerialNumber : "01" + GTIN + "21" + SerialNumber;
        }

    }
}
