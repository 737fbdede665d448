/*
 * Exercises KarreKot's parsing of GS1 scans and several BaseRoutine helpers: mod-10 check digits,
 * building EPC URNs (sgtin, sgln, sscc) from a code, serial and company prefix, and reading them
 * back with UrnEPCParserClass. It also covers the label tracelinkGetGtinSerno builds for each
 * material type. The tests are data-driven, and GS is the ASCII group separator (29) that ends a
 * variable-length field such as the lot.
 */
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class Gs1Tests
    {
        private const string Gtin = "03400930000120";
        private static readonly string GS = ((char)29).ToString();

        [Fact]
        public void KarreKotSplitsACartonListAndSendsARejectedStatusToSnko()
        {
            // The list is a header, two plain GS1 strings, one prefixed with 99000 and one
            // starting with *111 followed by GTIN and serial; the asserts show three serials
            // counted valid and SER002 counted not valid and listed in SNKO.
            KarreKot kot = new KarreKot(null, new[]
            {
                "<header>CARTON7</header>",
                "01" + Gtin + "10LOT1" + GS + "21SER001",
                "99000" + "01" + Gtin + "10LOT1" + GS + "21SER002",
                "*111" + Gtin + "SER003",
                // A last serial without separator may hold up to 20 characters; this one has 19.
                "01" + Gtin + "10LOT1" + GS + "21SER0000000000000004",
            });

            Assert.True(kot.CoerCarreKot);
            Assert.Equal("CARTON7", kot.Header);
            Assert.Equal(3, kot.CountValid);
            // SN keeps the valid serials in input order, and the 19-character last serial survives
            // whole.
            Assert.Equal(new[] { "SER001", "SER003", "SER0000000000000004" }, new[] { kot.SN[0], kot.SN[1], kot.SN[2] });
            Assert.Equal(1, kot.CountNoValid);
            Assert.Equal("SER002", kot.SNKO[0]);
        }

        /// <summary>
        /// Cases: a second GTIN differing from the first, a GS1 string mixed with a bare serial in
        /// either order, an unknown application identifier 55, and an empty field after a ']';
        /// ERROR must hold the given text.
        /// </summary>
        [Theory]
        [InlineData("01" + Gtin + "21SER001", "0103400930000137" + "21SER002", "GTIN Mixte OLD " + Gtin + " NEW 03400930000137")]
        [InlineData("01" + Gtin + "21SER001", "SER0000002", "Mix structure")]
        [InlineData("SER0000002", "01" + Gtin + "21SER001", "Mix structure")]
        [InlineData("01" + Gtin + "55ABCDEF", null, "Unknown identifier")]
        [InlineData("01" + Gtin + "10AB]21SER]X", null, "Empty Data X")]
        public void KarreKotFlagsABadScan(string first, string second, string error)
        {
            KarreKot kot = new KarreKot(null, second == null ? new[] { first } : new[] { first, second });

            Assert.False(kot.CoerCarreKot);
            Assert.Equal(error, kot.ERROR);
        }

        [Theory]
        [InlineData("03400930000120", true)]
        [InlineData("4006381333931", true)]
        [InlineData("106141411234567897", true)]
        [InlineData("106141411234567891", false)]
        [InlineData("00000000000017", true)]
        public void CheckGS1CheckDigitAcceptsOnlyTheRightMod10Digit(string code, bool valid)
        {
            // Weights 3 and 1 alternate from the rightmost data digit: for 4006381333931 the
            // twelve data digits sum to 89, so the check digit is (10 - 9) = 1.
            Assert.Equal(valid, BaseRoutine.CheckGSICheckDigit(code));
            // AddGS1CheckDigit on the code without its last digit must rebuild the code exactly
            // when that digit is valid.
            Assert.Equal(valid, BaseRoutine.AddGS1CheckDigit(code.Substring(0, code.Length - 1)) == code);
        }

        [Theory]
        [InlineData(Gtin, "SER1", "3400930", "urn:epc:id:sgtin:3400930.000012.SER1")]
        [InlineData("4006381333931", "", "4006381", "urn:epc:id:sgln:4006381.33393.0")]
        [InlineData("", "106141411234567897", "0614141", "urn:epc:id:sscc:0614141.1123456789")]
        [InlineData("urn:epc:id:sgtin:1.2.3", "X", "", "urn:epc:id:sgtin:1.2.3")]
        public void TransformToEpcTagBuildsSgtinSglnAndSsccUrns(string gtin, string serial, string company, string urn)
        {
            // In these cases the first argument picks the scheme: 14 characters give sgtin, 13
            // give sgln, an empty one with an 18-digit serial gives sscc, and input already
            // starting with urn: comes back unchanged.
            Assert.Equal(urn, BaseRoutine.transformToEpcTag(gtin, serial, company));
        }

        [Fact]
        public void TransformToEpcTagRejectsOtherLengths()
        {
            // A 5-character code fits none of those cases and throws ArcException.
            Assert.Throws<ArcException>(() => BaseRoutine.transformToEpcTag("12345", "SER", "1234567"));
        }

        [Theory]
        [InlineData(Gtin, "SER1", "3400930", "01" + Gtin + "21SER1", "(01)" + Gtin + "(21)SER1", Gtin)]
        [InlineData("", "106141411234567897", "0614141", "00106141411234567897", "(00)106141411234567897", "")]
        public void UrnParserTurnsEpcUrnsBackIntoGs1Codes(string gtin, string serial, string company, string barcode, string readable, string prodId)
        {
            // Builds a URN with transformToEpcTag, then parses it back into barcode content, a
            // readable form with bracketed application identifiers, the product id and the company
            // prefix.
            var parser = new UrnEPCParserClass { EPC = BaseRoutine.transformToEpcTag(gtin, serial, company) };

            parser.ParseAndTransform();

            Assert.Equal(barcode, parser.BarcodeContent);
            Assert.Equal(readable, parser.TransformEpc);
            Assert.Equal(prodId, parser.ProdId);
            Assert.Equal(company, parser.CompanyPrefix);
        }

        [Theory]
        [InlineData(Gtin, "SER1", "SGTIN-96", "01" + Gtin + "21SER1")]
        [InlineData(Gtin, "106141411234567897", "sscc", "00106141411234567897")]
        [InlineData(Gtin, "DM1", "EDMC", "DM1")]
        [InlineData("", "106141411234567897", null, "00106141411234567897")]
        [InlineData("", "00106141411234567897", "", "00106141411234567897")]
        [InlineData(Gtin, "SER1", "OTHER", "01" + Gtin + "21SER1")]
        [InlineData("", "SER1", null, "SER1")]
        public void TracelinkGetGtinSernoBuildsTheLabelForEachMaterialType(string itemId, string serial, string matType, string label)
        {
            // With a GTIN, SGTIN-96 and unknown types give 01+GTIN+21+serial, sscc gives 00+serial
            // and EDMC returns the serial alone; without a GTIN, an 18-digit serial gets 00 in
            // front, a 20-digit one starting 00 is kept, and any other serial is returned as is.
            Assert.Equal(label, BaseRoutine.tracelinkGetGtinSerno(itemId, serial, matType));
        }
    }
}
