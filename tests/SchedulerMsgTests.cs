/*
 * Builds a SchedulerMsg from one DataTable row and sets a few properties by hand. It then checks
 * the values parsed from the row and the SqlParameters that ProcCreateSchedulerMsgClientParam
 * builds for the creation procedure.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVTAVAN.ARC.Engine.BusinessObjects.ShedulerMsg;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class SchedulerMsgTests
    {
        [Fact]
        public void SchedulerMsgReadsItsRowAndBuildsTheProcedureParameters()
        {
            var table = new DataTable();
            foreach (string name in new[] { "HEADER", "MESSAGE", "ID", "LINE", "PREVIOUSFAIL", "SENDERID", "SENDERMODULEID" })
                table.Columns.Add(name);
            // The row values are all strings; Id and Line are read back from them as 42 (a long)
            // and 7.
            var msg = new SchedulerMsg(table.Rows.Add("<h/>", "<m/>", "42", "7", "0", "SRV1", "MOD1"));
            msg.PntId = "P01";
            msg.Param1MOHDPD = "";
            msg.HeaderDataTransfer = "HDT";
            msg.SchedulerTransactionTypeInt = (int)SchedulerMsg.SchedulerTransactionType.GRFinalConf;

            SqlParameter[] parameters = msg.ProcCreateSchedulerMsgClientParam();

            Assert.Equal(42L, msg.Id);
            Assert.Equal(7, msg.Line);
            // Parameter names are trimmed before matching, and Single fails if a name is missing
            // or appears twice.
            Func<string, object> value = name => parameters.Single(p => p.ParameterName.Trim() == name).Value;
            Assert.Equal("P01", value("@PLANTID"));
            // The GRFinalConf transaction type set above comes out as 2.
            Assert.Equal(2, value("@SCHEDULERTRANSACTIONTYPE"));
            Assert.Equal(0, value("@SCHEDULERCUSTOMERSUPPLIERINTERNALDATATRANSFER"));
            Assert.Equal(DBNull.Value, value("@SCHEDULERCUSTOMERSUPPLIERWORKFLOWTYPE"));
            Assert.Equal("SRV1|MOD1|<m/>|<h/>", string.Join("|", value("@SENDERID"), value("@SENDERMODULEID"), value("@MESSAGE"), value("@HEADER")));
            Assert.Equal("", value("@GLNOWNER"));
            // PARAM1DATATRANSFER, which this test never sets, comes out as "_", while the empty
            // Param1MOHDPD stays "".
            Assert.Equal("_", value("@PARAM1DATATRANSFER"));
            Assert.Equal("", value("@PARAM1MOHDPD"));
            Assert.Equal("HDT", value("@HEADERDATATRANSFER"));
            Assert.Equal(DBNull.Value, value("@HEADERMOHDPD"));
            Assert.Equal("DataTransfer|MES|Moh", string.Join("|", value("@TYPCLIDATATRANSFER"), value("@TYPCLIDATATRANSFERSCHEMEID"), value("@TYPCLIMOH")));
        }
    }
}
