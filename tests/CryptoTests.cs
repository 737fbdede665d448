/*
 * Round-trips text and XML through the engine's CryptoTool, CryptoString and CryptoXml helpers:
 * each test encrypts with a key, checks that the stored form hides or differs from the input, and
 * decrypts back to the same text. CryptoXml is exercised in a temporary folder that is deleted in
 * finally. An XmlDocument, a DataSet and a raw XML string are written in turn to the same .dat
 * file.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using EVTAVAN.ARC.Engine.Utilities;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void CryptoToolEncryptsDecryptsAndChecksSha1()
        {
            string secret = CryptoTool.Encrypt("operator-pwd", "stationKey");

            Assert.NotEqual("operator-pwd", secret);
            Assert.Equal("operator-pwd", CryptoTool.Decrypt(secret, "stationKey"));
            // CheckSha1 compares text with a Sha1 digest; one changed character makes it false.
            Assert.True(CryptoTool.CheckSha1("operator-pwd", CryptoTool.Sha1("operator-pwd")));
            Assert.False(CryptoTool.CheckSha1("operator-pwe", CryptoTool.Sha1("operator-pwd")));
        }

        [Fact]
        public void CryptoToolDecryptsTextLongerThanOneHundredCharacters()
        {
            // 131 characters in all (90 + 1 + 40), so the round trip covers input past one hundred
            // characters.
            string text = new string('a', 90) + "|" + new string('z', 40);

            Assert.Equal(text, CryptoTool.Decrypt(CryptoTool.Encrypt(text, "k"), "k"));
        }

        [Fact]
        public void CryptoStringRoundTripsWithTheSameKey()
        {
            string text = "user1|pwd|Admin\r\nuser2|pwd2|Operator";

            // The key is over thirty-two characters long; the NoKey pair below round-trips without
            // any caller key.
            string secret = CryptoString.Encrypt(text, "a key longer than thirty-two characters");

            Assert.Equal(text, CryptoString.Decrypt(secret, "a key longer than thirty-two characters"));
            Assert.Equal(text, CryptoString.DecryptNoKey(CryptoString.EncryptNoKey(text)));
        }

        [Fact]
        public void CryptoXmlWritesAnEncryptedDatFileAndReadsItBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "arc-crypto-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // GetEncryptedFilename maps station.xml to a path ending in station.dat, as the
                // EndsWith assertion checks.
                string file = CryptoXml.GetEncryptedFilename(Path.Combine(dir, "station.xml"));
                var doc = new XmlDocument();
                doc.LoadXml("<Station Name=\"ST1\"><Reader Name=\"R1\" /></Station>");

                CryptoXml.SaveToCryptedXml(file, doc);

                Assert.EndsWith("station.dat", file);
                // The root element's name must not appear in the file's text, showing the contents
                // are stored encrypted.
                Assert.DoesNotContain("Station", File.ReadAllText(file));
                Assert.Equal(doc.InnerXml, CryptoXml.ReadFromCryptedXml(file).InnerXml);

                var table = new DataTable("Line");
                table.Columns.Add("Name");
                table.Rows.Add("L1");
                var ds = new DataSet("Lines");
                ds.Tables.Add(table);
                // Saving the DataSet overwrites the same file; reading fills the DataSet passed
                // in, and the table and row come back by name.
                CryptoXml.SaveToCryptedXml(file, ds);
                var back = new DataSet();
                CryptoXml.ReadFromCryptedXml(file, back);
                Assert.Equal("L1", back.Tables["Line"].Rows[0]["Name"]);

                CryptoXml.SaveToCryptedXml(file, "<Cfg a=\"1\" />");
                Assert.Equal("1", CryptoXml.ReadFromCryptedXml(file).DocumentElement.GetAttribute("a"));
                // Reading a file that does not exist gives null, not an exception.
                Assert.Null(CryptoXml.ReadFromCryptedXml(Path.Combine(dir, "missing.dat")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
