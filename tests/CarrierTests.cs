/*
 * Tests CarrierBO, the node of a packaging tree built from hierarchy rows. It links rows into
 * parents and children, checks which carriers hold boxes of a single lot and fixes their box
 * counts, groups them by product and writes them as XML. Each test builds rows in a DataTable
 * shaped like the hierarchy query, links them from the top carrier and asserts on the resulting
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class CarrierTests
    {
        [Fact]
        public void HomogeneousPalletIsCountedGroupedAsAProductAndWrittenAsXml()
        {
            // SHIP1 holds PAL1, which holds CASE1 (S1, S2) and CASE2 (S3); every box has lot L1,
            // so the whole tree is homogeneous.
            List<CarrierBO> rows = Carriers(
                Row(1, null, "4", "", "SHIP1"),
                Row(2, 1, "43", "", "PAL1"),
                Row(3, 2, "432", "", "CASE1"),
                Row(4, 3, "4320", "L1", "S1"),
                Row(5, 3, "4320", "L1", "S2"),
                Row(6, 2, "432", "", "CASE2"),
                Row(7, 6, "4320", "L1", "S3"));
            CarrierBO shipment = rows[0];

            shipment.BuildParentalLinks(rows, true);
            // SelectAll(4) on the shipment yields the three boxes, whose paths are four characters
            // long, in row order.
            Assert.Equal(new[] { rows[3], rows[4], rows[6] }, shipment.SelectAll(4));
            Assert.Empty(rows[2].SelectAll(2));
            // Here every one of the seven carriers comes back in the returned list.
            List<CarrierBO> fixedCarriers = shipment.CheckAndFixHomogeneity();

            Assert.Equal(7, fixedCarriers.Count);
            // Counts follow ToList's depth-first order: shipment 3, pallet 3, CASE1 2 (S1, S2),
            // each box 1, then CASE2 1 and S3 1.
            Assert.Equal(new int?[] { 3, 3, 2, 1, 1, 1, 1 }, shipment.ToList().Select(c => c.BoxQuantity));
            // The pallet, not the shipment above it, is the one carrier returned.
            Assert.Equal(new[] { rows[1] }, shipment.GetTopHomogeneousCarriers(false));
            Assert.Equal(3, shipment.CountBoxQuantity());

            shipment.GroupByProduct();
            XmlDocument doc = shipment.ToXml();

            var product = (XmlElement)doc.SelectSingleNode("/carrier[@package='Shipment'][@serialno='SHIP1']/product");
            // The box expiry 2026-01-31 is written as 20260131, and the quantity 3 is the pallet's
            // box count.
            Assert.Equal("P1|L1|20260131|3", string.Join("|", product.GetAttribute("productid"), product.GetAttribute("batch"), product.GetAttribute("expirydate"), product.GetAttribute("quantity")));
            var pallet = (XmlElement)product.SelectSingleNode("carrier[@package='Pallet']");
            Assert.Equal("Sscc", pallet.GetAttribute("type"));
            // The pallet row carries ITEMID "PK", yet no itemid attribute is written.
            Assert.False(pallet.HasAttribute("itemid"));
            Assert.Equal(3, pallet.SelectNodes(".//carrier[@package='Box']").Count);
        }

        [Fact]
        public void PalletWhoseFirstCaseIsMixedIsMarkedMixed()
        {
            // CASE1 mixes lots L1 and L2, while CASE2 holds only L1.
            List<CarrierBO> rows = Carriers(
                Row(2, null, "3", "", "PAL1"),
                Row(3, 2, "32", "", "CASE1"),
                Row(4, 3, "320", "L1", "S1"),
                Row(5, 3, "320", "L2", "S2"),
                Row(6, 2, "32", "", "CASE2"),
                Row(7, 6, "320", "L1", "S3"));
            CarrierBO pallet = rows[0];
            // A preset count of 3 shows that the check clears it, not just that it stays unset.
            pallet.BoxQuantity = 3;

            pallet.BuildParentalLinks(rows, true);
            List<CarrierBO> fixedCarriers = pallet.CheckAndFixHomogeneity();

            // The mixed CASE1 makes both itself and its pallet lose their count; CASE2 keeps 1 for
            // its single box.
            Assert.Null(pallet.BoxQuantity);
            Assert.Null(rows[1].BoxQuantity);
            Assert.Equal(1, rows[4].BoxQuantity);
            Assert.Contains(pallet, fixedCarriers);
            // Both cases remain children of the pallet, in row order.
            Assert.Equal(new[] { rows[1], rows[4] }, pallet.ChildCarriers);
        }

        [Fact]
        public void TopHomogeneousCarriersOfAShipmentSplitAMixedPalletIntoItsHomogeneousCases()
        {
            // PALA holds only LOTA1. PALB has CASEB1 with LOTA1 and CASEB2 with LOTB2, so PALB
            // itself is mixed.
            List<CarrierBO> rows = Carriers(
                Row(1, null, "4", "", "SHIP1"),
                Row(2, 1, "43", "", "PALA"),
                Row(3, 2, "432", "", "CASEA1"),
                Row(4, 3, "4320", "LOTA1", "S1"),
                Row(5, 3, "4320", "LOTA1", "S2"),
                Row(6, 3, "4320", "LOTA1", "S3"),
                Row(7, 2, "432", "", "CASEA2"),
                Row(8, 7, "4320", "LOTA1", "S4"),
                Row(9, 7, "4320", "LOTA1", "S5"),
                Row(10, 1, "43", "", "PALB"),
                Row(11, 10, "432", "", "CASEB1"),
                Row(12, 11, "4320", "LOTA1", "S6"),
                Row(13, 11, "4320", "LOTA1", "S7"),
                Row(14, 10, "432", "", "CASEB2"),
                Row(15, 14, "4320", "LOTB2", "S8"));
            rows[0].BuildParentalLinks(rows, true);
            rows[0].CheckAndFixHomogeneity();

            // PALA is returned whole, while PALB is replaced by its two homogeneous cases.
            Assert.Equal(new[] { rows[1], rows[10], rows[13] }, rows[0].GetTopHomogeneousCarriers(false));
        }

        [Fact]
        public void CaseWithoutBoxesStopsTheCheckAsAnOrphan()
        {
            // The case EMPTY has no boxes under it.
            List<CarrierBO> rows = Carriers(
                Row(2, null, "3", "", "PAL1"),
                Row(3, 2, "32", "", "CASE1"),
                Row(4, 3, "320", "L1", "S1"),
                Row(6, 2, "32", "", "EMPTY"));
            rows[0].BuildParentalLinks(rows, true);

            Exception ex = Assert.Throws<Exception>(() => rows[0].CheckAndFixHomogeneity());

            Assert.StartsWith("Orphan Detected :", ex.Message);
            // The message names the carrier as ITEMID, a slash, then its serial.
            Assert.Contains("SN :GTIN/EMPTY", ex.Message);
        }

        [Fact]
        public void ABlankBoxQuantityIsUnknown()
        {
            object[] values = Row(2, null, "3", "", "PAL1");
            // The last value is QTYBOX; a single space stands in for a blank database field.
            values[values.Length - 1] = " ";

            // A whitespace-only quantity reads as null, not as zero.
            Assert.Null(Carriers(values)[0].BoxQuantity);
        }

        private static List<CarrierBO> Carriers(params object[][] rows)
        {
            // The column order must match the value order built by Row; ID and IDMST are long, and
            // all the others are strings.
            var table = new DataTable();
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("IDMST", typeof(long));
            foreach (string name in new[] { "FullPath", "LOTNO", "SERNO", "PNTID", "ORDID", "LINID", "PRODID", "ITEMID", "EXPDAT", "QTYBOX" })
                table.Columns.Add(name, typeof(string));
            return rows.Select(values => new CarrierBO(table.Rows.Add(values))).ToList();
        }

        private static object[] Row(long id, long? parent, string fullPath, string lot, string serial)
        {
            bool box = fullPath.EndsWith("0");
            // Paths ending in 0 are boxes and get product P1 and an expiry date; other carriers
            // get PK and no date. A null parent becomes DBNull, and QTYBOX is left empty.
            return new object[] { id, parent.HasValue ? (object)parent.Value : DBNull.Value, fullPath, lot, serial, "P01", "ORD1", "10", box ? "P1" : "PK", "GTIN", box ? "2026-01-31" : "", "" };
        }
    }
}
