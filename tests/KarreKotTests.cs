/*
 * Checks that one scan with a ]2d prefix is split by KarreKot into GTIN, BN, XD and a single
 * serial, with CoerCarreKot true and an empty ERROR.
 */
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class KarreKotTests
    {
        [Fact]
        public void SplitsAScannedGs1CodeIntoGtinBatchExpiryAndSerial()
        {
            string gs = ((char)29).ToString();
            KarreKot kot = new KarreKot(null, new[] { "]2d0103400930000120172512311012AB" + gs + "21SER001" });

            Assert.True(kot.CoerCarreKot);
            Assert.Equal("", kot.ERROR);
            Assert.Equal("03400930000120", kot.GTIN);
            Assert.Equal("12AB", kot.BN);
            Assert.Equal("251231", kot.XD);
            Assert.Equal(1, kot.CountValid);
            Assert.Equal("SER001", kot.SN[0]);
        }
    }
}
