/*
 * Parses an EPC identity URN of the GTIN or SSCC kind into its parts and builds GS1 element
 * strings from them: a plain one in BarcodeContent and a parenthesised one in TransformEpc. The
 * caller sets EPC, then calls ParseAndTransform, which fills the other properties. An empty EPC
 * changes nothing, and other URN kinds set only UrnTyp.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    public class UrnEPCParserClass
    {
        public string EPC { get; set; }
        public string UrnTyp { get; set; }
        public string CompanyPrefix { get; set; }
        public string ProdId { get; set; }
        public string Ext_IndDigit { get; set; }
        public string SerNo { get; set; }
        public string TransformEpc { get; set; }
        public string BarcodeContent { get; set; }
        public string ItemType { get; set; }

        public void ParseAndTransform()
        {
            if (string.IsNullOrEmpty(EPC)) return;

            // Everything before the last colon is the URN type and the rest is split on dots, so
            // EPC must contain a colon. "urn:epc:id:sgtin:0614141.812345.6789" gives the type
            // "urn:epc:id:sgtin" and the parts "0614141", "812345" and "6789"; "sgtin" also passes
            // the "gtin" test below.
            int j = EPC.LastIndexOf(":");
            UrnTyp = EPC.Substring(0, j);
            string[] parts = EPC.Substring(j + 1).Split('.');
            if (UrnTyp.Contains("gtin"))
            {
                CompanyPrefix = parts[0];
                // The first digit of the second part is the indicator digit and the rest is the
                // item reference, giving "8" and "12345" in the example; at least three parts are
                // needed.
                Ext_IndDigit = parts[1].Substring(0, 1);
                string itemreference = parts[1].Substring(1);
                SerNo = parts[2];
                ItemType = "GTIN";

                ProdId = string.Format("{0}{1}{2}", Ext_IndDigit, CompanyPrefix, itemreference);
                // In the example, ProdId is "8" + "0614141" + "12345", 13 digits, so it gets a
                // check digit from BaseRoutine.AddGS1CheckDigit; other lengths pass through
                // unchanged.
                if (ProdId.Length == 13)
                    ProdId = BaseRoutine.AddGS1CheckDigit(ProdId);

                // Application identifier 01 precedes the product digits (with their check digit)
                // and 21 precedes the serial.
                BarcodeContent = string.Format("01{0}21{1}", ProdId, SerNo);
                TransformEpc = string.Format("(01){0}(21){1}", ProdId, SerNo);
            }
            else if (UrnTyp.Contains("sscc"))
            {
                CompanyPrefix = parts[0];
                // For "urn:epc:id:sscc:0614141.1234567890", the extension digit is "1" and the
                // serial reference "234567890", which combine into the 17-digit
                // "10614141234567890".
                Ext_IndDigit = parts[1].Substring(0, 1);
                SerNo = parts[1].Substring(1);
                ItemType = "SSCC";

                // Application identifier 00 precedes the extension digit, the company prefix, the
                // serial reference and, for the usual 17 digits, the check digit the URN leaves out.
                string sscc = string.Format("{0}{1}{2}", Ext_IndDigit, CompanyPrefix, SerNo);
                if (sscc.Length == 17)
                    sscc = BaseRoutine.AddGS1CheckDigit(sscc);
                BarcodeContent = "00" + sscc;
                TransformEpc = "(00)" + sscc;
                // An SSCC has no product id, so ProdId is cleared.
                ProdId = "";
            }
        }
    }
}
