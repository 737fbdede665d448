/*
 * Checks the transfer documents of three XML models: MohXml, MohXml2013 (alias Moh13) and
 * TracelinkApi (alias Tl). Each test builds a carrier tree in memory, serializes it with ToXml and
 * checks the result with XPath. WithFile then saves the document to a temporary file and reads it
 * back with the model's DeserializeFromFile. The Tracelink model builds its tree from flat rows
 * linked by ParentID through BuildHierarchy. Bad input is expected to raise ArcException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EVTAVAN.ARC.Engine.BusinessObjects.MohXml;
using Xunit;
using Moh13 = EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013;
using Tl = EVTAVAN.ARC.Engine.BusinessObjects.TracelinkApi;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class TransferXmlTests
    {
        private const string Gtin = "03400930000120";
        private const string PalletSscc = "106141411234567897";
        private const string CaseSerial = "CASE0001";

        [Fact]
        public void MohXmlTransferWritesPalletCaseAndBoxesAndReadsThemBackFromAFile()
        {
            // The case label joins GS1 application identifiers: "01" before the GTIN and "21"
            // before the serial. The pallet label is "00" before the SSCC. Reading back splits
            // these apart, as the asserts below expect.
            var caseCarrier = new MohCarrier
            {
                CarrierLabel = "01" + Gtin + "21" + CaseSerial,
                ContainerType = "C",
                ProductList = new List<MohProductList> { new MohProductList { GTIN = Gtin, LotNumber = "L1", ExpirationDate = "2026-01-31", SerialNumberList = new List<string> { "S1", "S2" } } }
            };
            var pallet = new MohCarrier { CarrierLabel = "00" + PalletSscc, ContainerType = "P", ChildCarriers = new List<MohCarrier> { caseCarrier } };
            var transfer = new MohTransfer { SourceGLN = "8680000000011", DestinationGLN = "8680000000028", ActionType = "S", DocumentNumber = "D1", DocumentDate = "2024-05-01", Carriers = new List<MohCarrier> { pallet } };

            XmlDocument doc = transfer.ToXml();

            Assert.Equal("8680000000011", doc.SelectSingleNode("/transfer/sourceGLN").InnerText);
            // Label and container type are attributes, and the case carrier is nested inside the
            // pallet carrier element.
            var caseXml = (XmlElement)doc.SelectSingleNode("/transfer/carrier[@carrierLabel='00" + PalletSscc + "'][@containerType='P']/carrier");
            Assert.Equal("C", caseXml.GetAttribute("containerType"));
            Assert.Equal(2, caseXml.SelectNodes("productList[@GTIN='" + Gtin + "'][@lotNumber='L1']/serialNumber").Count);

            // Goes through a real file, so DeserializeFromFile is tested on the same text that
            // ToXml produced.
            MohTransfer back = WithFile(doc, MohTransfer.DeserializeFromFile);
            MohCarrier backPallet = back.Carriers[0], backCase = backPallet.ChildCarriers[0];
            Assert.Equal(PalletSscc, backPallet.SerialNumber);
            Assert.Equal(Gtin, backCase.GTIN);
            Assert.Equal(CaseSerial, backCase.SerialNumber);
            // The case's "C" container type comes back as MohCarrierFormat.Case.
            Assert.Equal(MohCarrierFormat.Case, backCase.CarrierFormat);
            Assert.Equal(new[] { "S1", "S2" }, backCase.ProductList[0].SerialNumberList);
            // The pallet's BoxQuantity counts the two serial numbers held by its one case.
            Assert.Equal(2, backPallet.BoxQuantity);
        }

        [Fact]
        public void MohXml2013TransferUsesItsOwnElementNamesAndReadsBack()
        {
            var caseCarrier = new Moh13.MohCarrier
            {
                CarrierLabel = "00" + PalletSscc,
                ContainerType = "C",
                ProductList = new List<Moh13.MohProductList> { new Moh13.MohProductList { GTIN = Gtin, LotNumber = "L1", SerialNumberList = new List<string> { "S1" } } }
            };
            // Version is a property only this model has; it is written as its own element.
            var transfer = new Moh13.MohTransfer { SourceGLN = "8680000000011", DestinationGLN = "8680000000028", ActionType = "S", Version = "1.2", Carriers = new List<Moh13.MohCarrier> { caseCarrier } };

            XmlDocument doc = transfer.ToXml();

            // Same kind of data, other names: the source GLN is written as sender and the GTIN
            // attribute as lower-case gtin.
            Assert.Equal("8680000000011", doc.SelectSingleNode("/transfer/sender").InnerText);
            Assert.Equal("1.2", doc.SelectSingleNode("/transfer/version").InnerText);
            Assert.NotNull(doc.SelectSingleNode("/transfer/carrier/productList[@gtin='" + Gtin + "']/serialNumber[.='S1']"));

            Moh13.MohTransfer back = WithFile(doc, Moh13.MohTransfer.DeserializeFromFile);
            Assert.Equal("8680000000028", back.DestinationGLN);
            // This "C" carrier carries an SSCC label, and its serial number still reads back as
            // the SSCC without the "00".
            Assert.Equal(PalletSscc, back.Carriers[0].SerialNumber);
            // One serial number gives a BoxQuantity of 1.
            Assert.Equal(1, back.Carriers[0].BoxQuantity);
        }

        [Fact]
        public void TracelinkTransferBuildsTheTreeFromFlatRowsAndReadsBack()
        {
            // The last constructor argument is the row's id, and Child sets ParentID on the rows
            // below it: pallet 1, case 2 under the pallet, and two boxes under the case.
            var pallet = new Tl.MohCarrier("", PalletSscc, "", DateTime.MinValue, false, "3", 1);
            var rows = new List<Tl.MohCarrier>
            {
                pallet,
                Child(new Tl.MohCarrier("", "106141410000000014", "", DateTime.MinValue, false, "2", 2), 1),
                Child(new Tl.MohCarrier(Gtin, "S1", "L1", new DateTime(2026, 1, 31), true, "0", 3), 2),
                Child(new Tl.MohCarrier(Gtin, "S2", "L1", new DateTime(2026, 1, 31), true, "0", 4), 2),
            };
            // Attaches the rows to the pallet by matching each ParentID to an id, which yields
            // pallet, then case, then boxes.
            pallet.BuildHierarchy(rows, true);
            var transfer = new Tl.MohTransfer { SourceGLN = "8680000000011", Carriers = new List<Tl.MohCarrier> { pallet } };

            XmlDocument doc = transfer.ToXml();

            // The case's SSCC is written with a "00" prefix, the expiry date as yyyy-MM-dd on
            // productList, and each box as a serialNumber element of that one list.
            var list = (XmlElement)doc.SelectSingleNode("/transfer/carrier[@containerType='P']/carrier[@carrierLabel='00106141410000000014']/productList");
            Assert.Equal("2026-01-31", list.GetAttribute("expirationDate"));
            Assert.Equal(2, list.SelectNodes("serialNumber").Count);

            Tl.MohTransfer back = WithFile(doc, Tl.MohTransfer.DeserializeFromFile);
            // After reading back, the pallet counts the case's two boxes, and the case keeps the
            // Case format.
            Assert.Equal(2, back.Carriers[0].BoxQuantity);
            Assert.Equal(Tl.MohCarrierFormat.Case, back.Carriers[0].ChildCarriers[0].CarrierFormat);
        }

        [Fact]
        public void BoxesOfTwoLotsMakeTwoProductListsAndAnUnknownBoxQuantity()
        {
            var caseCarrier = new Tl.MohCarrier("", "106141410000000014", "", DateTime.MinValue, false, "2", 2);
            var rows = new List<Tl.MohCarrier>
            {
                Child(new Tl.MohCarrier(Gtin, "S1", "L1", DateTime.MinValue, true, "0", 3), 2),
                Child(new Tl.MohCarrier(Gtin, "S1", "L1", DateTime.MinValue, true, "0", 4), 2),
                Child(new Tl.MohCarrier(Gtin, "S3", "L2", DateTime.MinValue, true, "0", 5), 2),
            };

            caseCarrier.BuildHierarchy(rows, true);

            // S1 appears twice under lot L1 and S3 once under L2, giving one product list per lot;
            // the repeated S1 shows up only once in the first list.
            Assert.Equal(2, caseCarrier.ProductList.Count);
            Assert.Equal(new[] { "S1" }, caseCarrier.ProductList[0].SerialNumberList);
            // With two lots the box quantity is expected to be null, while KOCountBoxes still
            // returns 2.
            Assert.Null(caseCarrier.RefreshBoxQuantity());
            Assert.Equal(2, caseCarrier.KOCountBoxes());

            // A root built from a row without a unit of measure is the shipment, and the mixed
            // case under it leaves the root without one box product.
            var root = new Tl.MohCarrier("", PalletSscc, "", DateTime.MinValue, false, "", 1);
            // Child sets the case's ParentID to 1, the root's id, so the root takes the case, and
            // the boxes stay under the case through ParentID 2.
            rows.Add(Child(caseCarrier, 1));
            root.BuildHierarchy(rows, true);
            Assert.Equal(Tl.MohCarrierFormat.Shipment, root.CarrierFormat);
            Assert.Null(root.GetBoxProductInfo());
        }

        [Fact]
        public void ReadingABadLabelOrAMissingFileGivesAnArcException()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<transfer><carrier carrierLabel=\"XY\" containerType=\"P\" /></transfer>");

            // "XY" is neither an SSCC nor a GTIN-and-serial label, so reading fails with a message
            // that names the label.
            var bad = Assert.Throws<ArcException>(() => WithFile(doc, MohTransfer.DeserializeFromFile));
            Assert.Contains("NO VALID SCCC OR SGTIN CODE XY", bad.Message);
            // A fresh GUID file name gives a path with no file behind it.
            var missing = Assert.Throws<ArcException>(() => MohTransfer.DeserializeFromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml")));
            Assert.StartsWith("Deserialize error:", missing.Message);
        }

        /// <summary>
        /// Sets ParentID on the same instance and returns it, so it can be used inside a collection
        /// initializer; it changes the carrier it is given.
        /// </summary>
        private static Tl.MohCarrier Child(Tl.MohCarrier carrier, long parentId)
        {
            carrier.ParentID = parentId;
            return carrier;
        }

        /// <summary>
        /// Each call gets its own temp folder. The finally deletes the folder even when read
        /// throws, so the bad-label test cleans up before Assert.Throws sees the exception.
        /// </summary>
        private static T WithFile<T>(XmlDocument doc, Func<string, T> read)
        {
            string dir = Path.Combine(Path.GetTempPath(), "arc-xml-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "transfer.xml");
                doc.Save(file);
                return read(file);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
