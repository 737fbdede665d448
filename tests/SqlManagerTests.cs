using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;
using EVTAVAN.ARC.Engine.Models;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    /// <summary>
    /// SQL Server is not on this machine: these tests run the pure parts the SqlManager jobs rest
    /// on (the SQL text and parameters the builders hand to ExecuteQuery/ExecuteNonQuery, the
    /// objects built from result rows) and the error texts written when no server answers.
    /// </summary>
    public class SqlManagerTests
    {
        private static SqlParameter Param(SqlParam sql, string name)
        {
            return sql.GetSqlCustParameter().Single(p => p.ParameterName == name);
        }

        /// <summary>Every @name in the SQL text has a parameter.</summary>
        private static void AssertEveryNameHasAParameter(SqlParam sql)
        {
            string[] bound = sql.GetSqlCustParameter().Select(p => p.ParameterName).ToArray();
            Assert.Empty(Regex.Matches(sql.SqlString, @"@\w+").Cast<Match>().Select(m => m.Value).Except(bound));
        }

        /// <summary>A connection string to 127.0.0.1 on a port nothing listens on.</summary>
        private static string UnreachableServer()
        {
            return "Data Source=127.0.0.1," + Loopback.FreePort() + ";Initial Catalog=ARC;User ID=arc;Password=arc;Connect Timeout=3;Pooling=false";
        }

        // Work orders: the order-creation procedure gets its row as SQL text built from the
        // configured FDCWORFLD fields.
        [Fact]
        public void OrderCreationRowIsBuiltFromTheConfiguredFields()
        {
            List<FDCWORFLD> fields = new List<FDCWORFLD>
            {
                new FDCWORFLD { COLUMNNAME = "CUSTNAME", FIELDTYPE = "string", FIELDLENGTH = "40", FIELDTEXTVALUE = "O'Brien" },
                new FDCWORFLD { COLUMNNAME = "QTYORD", FIELDTYPE = "int", FIELDTEXTVALUE = "120" },
                new FDCWORFLD { COLUMNNAME = "PRICE", FIELDTYPE = "decimal", FIELDLENGTH = "10", FIELDTEXTVALUE = "" },
                new FDCWORFLD { COLUMNNAME = "RATE", FIELDTYPE = "decimal", FIELDLENGTH = "10,2", FIELDTEXTVALUE = "12.5" },
                new FDCWORFLD { COLUMNNAME = "EXPDAT", FIELDTYPE = "datetime", FIELDTEXTVALUE = "20240305" },
            };

            // The SQL text does not depend on the station's culture, here one with a decimal comma.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            SqlParameter[] parameters;
            try
            {
                parameters = new SqlManager().CreateDynamicQuerySQLParameters(fields, "P1", "PO");
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("IF OBJECT_ID('tempdb..##tmpOrderCreate') IS NOT NULL DROP TABLE ##tmpOrderCreate; CREATE TABLE ##tmpOrderCreate ( PNTID  VARCHAR(6),  ORDTYP VARCHAR(6), CUSTNAME varchar(40), QTYORD int, PRICE decimal(10), RATE decimal(10,2), EXPDAT datetime)",
                parameters.Single(p => p.ParameterName == "@TmpTableCreateQuery").Value);
            Assert.Equal("INSERT INTO ##tmpOrderCreate (PNTID,ORDTYP,CUSTNAME,QTYORD,PRICE,RATE,EXPDAT) VALUES ('P1','PO', 'O''Brien', 120, 0, 12.5, '20240305')",
                parameters.Single(p => p.ParameterName == "@TmpTableInsertQuery").Value);
        }

        // Order assignment to lines: the FDCMACTR row of a newly assigned order.
        [Fact]
        public void AssignedOrderRowStartsWithNothingCompleted()
        {
            SqlParam sql = SqlManager.InsertFDCMACTR_ASSIGN(" P1 ", "LINE1", "U1", "PO", "4500001", "10", "4500001-1", "FERT", "MAT1", "PROD1",
                "1200.5", "EA", "LOT7", new DateTime(2026, 3, 1), "1200", "2", "K1", "12", "CS", "01", "10");

            Assert.StartsWith("INSERT INTO FDCMACTR (", sql.SqlString);
            AssertEveryNameHasAParameter(sql);
            Assert.Equal("P1", Param(sql, "@PNTID").Value);
            Assert.Equal(1200.5m, Param(sql, "@QTYORD").Value);
            Assert.Equal(0, Param(sql, "@QTYCMP").Value);
            Assert.Equal("01", Param(sql, "@TRNSTA").Value);
            Assert.Equal("10", Param(sql, "@STAID").Value);
        }

        // Machine quantities: a count in unit "4" is added to the given line's row held in unit "2".
        [Fact]
        public void MachineQuantityInUnit4IsAddedToTheLineRowInUnit2()
        {
            SqlParam sql = SqlManager.UpdateFDCMACTR_QTYCMP_QTYUOM_USMarket("P1", "LINE1", "U1", "PO", "4500001", "10", "4500001-1", "3", "0", "4");

            Assert.StartsWith("UPDATE  FDCMACTR SET QTYCMP += @QTYCMP", sql.SqlString);
            Assert.Contains(" AND LINID = @LINID AND QTYUOM = @QTYUOM ", sql.SqlString);
            Assert.Equal("2", Param(sql, "@QTYUOM").Value);
        }

        // Serial-number counters: the counter query's value filter (wildcard, range, upper bound)
        // with quotes doubled by EscapeSqlValue.
        [Theory]
        [InlineData("A'B*", null, " AND (ADCCOUNT.CNTVAL LIKE 'A''B%')")]
        [InlineData("0'1", "0'9", " AND (ADCCOUNT.CNTVAL >= '0''1' AND ADCCOUNT.CNTVAL <= '0''9')")]
        [InlineData(null, "Z'", " AND (ADCCOUNT.CNTVAL <= 'Z''')")]
        public void CounterQueryFiltersTheCounterValue(string from, string to, string expectedFilter)
        {
            string sql = SqlManager.GetADCCOUNT("P'1", null, null, from, to, "SSCC", null, 5, null, null, "0");

            Assert.StartsWith(" SELECT TOP 5 ", sql);
            Assert.Contains(" WHERE (ADCCOUNT.PNTID = 'P''1') AND (ADCCOUNT.CNTTYP <> 'ORDERID')" + expectedFilter + " AND (ADCCOUNT.CNTTYP = 'SSCC') AND (CAST (ADCCOUNT.STAID as int) < 10)", sql);
        }

        // Packaging hierarchy: a carrier read from a ProcGetOrderLineTopParents row.
        [Fact]
        public void CarrierIsReadFromAHierarchyRow()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "PNTID", "ORDID", "LINID", "LOTNO", "PRODID", "ITEMID", "SERNO", "FullPath", "EXPDAT", "QTYBOX" })
                table.Columns.Add(column, typeof(string));
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("IDMST", typeof(long));
            DataRow row = table.NewRow();
            row["PNTID"] = "P1"; row["ORDID"] = "4500001"; row["LINID"] = "10"; row["LOTNO"] = "LOT7"; row["PRODID"] = "PROD1";
            row["ITEMID"] = "SSCC"; row["SERNO"] = "000123"; row["FullPath"] = "12"; row["EXPDAT"] = "2026-03-31"; row["QTYBOX"] = " 24 ";
            row["ID"] = 77L; row["IDMST"] = DBNull.Value;

            CarrierBO carrier = new CarrierBO(row);

            Assert.Equal(77L, carrier.ID);
            Assert.Null(carrier.ParentID);
            Assert.Equal(2, carrier.Level);
            Assert.Equal(2, carrier.UnitOfMeasure);
            Assert.Equal(24, carrier.BoxQuantity);
            Assert.Equal("20260331", carrier.ExpiryDate);
            Assert.Null(carrier.PONumber);
        }

        // MES interface tables: the serial numbers of an order line, exact or by order prefix,
        // with quotes doubled by EscapeSqlValue.
        [Theory]
        [InlineData("45'01", "A", "A", " where (ORDID = '45''01') and (LINEID = 'L1') and (PACKTYP = 'A')")]
        [InlineData("%45", "A", "C", " where (ORDID LIKE '%45%') and (LINEID = 'L1') and (PACKTYP <= 'C')")]
        public void MesSerialNumberQuerySelectsTheOrderLine(string order, string packType1, string packType2, string expectedWhere)
        {
            string sql = SqlManager.GetMESITEMSERNO(order, "L1", packType1, packType2, "Y");

            Assert.Equal(" SELECT ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT,PACKTYP FROM MESITEMSERNO "
                + expectedWhere + " and (PRINTED = 'Y') ORDER BY PACKTYP,SERNO", sql);
        }

        // Master data: the bill-of-materials detail lookup; with a pack type MATID wins over PRODID.
        [Theory]
        [InlineData("PROD1", "MAT1", "CS", " WHERE WDCBOMDT.PNTID = @parPntid AND  WDCBOMDT.MATID = @parMatid AND WDCBOMDT.QTYUOM = @parPackTyp")]
        [InlineData("PROD1", "", "CS", " WHERE WDCBOMDT.PNTID = @parPntid AND WDCBOMDT.PRODID = @parProdid AND WDCBOMDT.QTYUOM = @parPackTyp")]
        [InlineData("", "MAT1", "", " WHERE WDCBOMDT.PNTID = @parPntid AND  WDCBOMDT.MATID = @parMatid")]
        [InlineData("", "", "CS", " SELECT TOP 1 WDCBOMDT.PRODID FROM WDCBOMDT WHERE WDCBOMDT.PRODID IS NULL AND WDCBOMDT.MATID IS NULL")]
        public void BomDetailQueryFiltersByMaterialOrProduct(string prodid, string matid, string packTyp, string expectedEnd)
        {
            SqlParam sql = SqlManager.GetWDCBOMDT("P1", prodid, matid, packTyp);

            Assert.EndsWith(expectedEnd, sql.SqlString);
            Assert.Equal(new[] { "@parPntid", "@parProdid", "@parMatid", "@parPackTyp" }, sql.GetSqlCustParameter().Select(p => p.ParameterName));
            Assert.Equal(matid, Param(sql, "@parMatid").Value);
        }

        // Work orders: the creation-date range covers the whole last day and stops before the next
        // midnight, the first value SQL Server datetime rounds 23:59:59.999 up to.
        [Fact]
        public void OrderHeaderQueryEndsItsDateRangeOnTheLastDay()
        {
            SqlParam sql = SqlManager.GetFDCWORHD("P1", null, null, null, new DateTime(2026, 3, 1, 9, 0, 0), new DateTime(2026, 3, 5, 14, 30, 0), 10, null);

            Assert.Equal(new DateTime(2026, 3, 1), Param(sql, "@parDateCreateFrom").Value);
            Assert.Equal(new DateTime(2026, 3, 5, 23, 59, 59, 997), Param(sql, "@parDateCreateTo").Value);
        }

        // Labels: the ADCPRINT row a print job is queued with.
        [Fact]
        public void PrintJobRowCarriesTheLabelXmlAsGiven()
        {
            string xml = "<label><text>O'Brien's</text></label>";

            SqlParam sql = SqlManager.InsertADCPRINT("P1 ", "00000042", " LBL1", "01", 2, xml, "PRN1 ");

            Assert.Equal("INSERT INTO ADCPRINT (PNTID,PRNID,LBLID,STAID,NUMLAB,STRXML,CREDAT,PRNNAM) VALUES (@PNTID,@PRNID,@LBLID,@STAID,@NUMLAB,@STRXML,@CREDAT,@PRNNAM)", sql.SqlString);
            AssertEveryNameHasAParameter(sql);
            Assert.Equal(42m, Param(sql, "@PRNID").Value);
            Assert.Equal("LBL1", Param(sql, "@LBLID").Value);
            Assert.Equal("PRN1", Param(sql, "@PRNNAM").Value);
            Assert.Equal(xml, Param(sql, "@STRXML").Value);
        }

        // EU hub reports: ID 0 inserts a report, any other ID updates that report.
        [Theory]
        [InlineData(0L, "INSERT INTO EUHUB_REPORTS ", 10)]
        [InlineData(7L, "UPDATE EUHUB_REPORTS ", 11)]
        public void EuHubReportIsInsertedOrUpdatedByItsId(long id, string expectedStart, int expectedParameters)
        {
            EUHUB_REPORTS report = new EUHUB_REPORTS { ID = id, PNTID = "P1", REQUEST_TRANSACTIONID = "T1", REPORT_STATUS = 2, REPORT_VALUE = "<r/>" };

            SqlParam sql = SqlManager.InsertUpdateEUHubReport(report);

            Assert.StartsWith(expectedStart, sql.SqlString);
            AssertEveryNameHasAParameter(sql);
            Assert.Equal(expectedParameters, sql.GetSqlCustParameter().Length);
            Assert.Equal(2, Param(sql, "@REPORT_STATUS").Value);
        }

        // The connection every job runs on: TestConnection returns the error text instead of throwing.
        [Theory]
        [InlineData(false, "Impossible to connect to SQL Server database because ConnectionString is empty!")]
        [InlineData(true, "Impossible to connect to SQL Server database! ")]
        public void TestConnectionWithoutAServerReturnsTheErrorText(bool withConnectionString, string expectedStart)
        {
            using (SqlManager manager = new SqlManager())
            {
                manager.ConnectionString = withConnectionString ? UnreachableServer() : "";

                string error = manager.TestConnection();

                Assert.StartsWith(expectedStart, error);
            }
        }

        private class QueuedItem { }

        // SQL queue: a database queue whose server does not answer fails at creation.
        [Fact]
        public void DatabaseQueueWithoutAServerFailsAtCreation()
        {
            ArcException error = Assert.Throws<ArcException>(() =>
                SafeObjectQueueFactory.CreateQueue<QueuedItem>(true, Guid.NewGuid(), "q1", UnreachableServer()));

            Assert.Equal("SQL Server Queues : Unable to connect to SQL Server.", error.Message);
            Assert.NotNull(error.InnerException);
        }

        // Audit log: an audit log whose server does not answer fails at creation.
        [Fact]
        public void AuditLogWithoutAServerFailsAtCreation()
        {
            FieldInfo sharedConnectionString = typeof(ARCAuditLog).GetField("_ConnectionString", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                ArcException error = Assert.Throws<ArcException>(() => new ARCAuditLog(UnreachableServer()));

                Assert.Equal("SQL Audit Log: Unable to connect to SQL Server.", error.Message);
                Assert.NotNull(error.InnerException);
            }
            finally
            {
                // The failed constructor leaves its string as the process-wide one; clear it so
                // no later audit log in this run skips its own connection test.
                sharedConnectionString.SetValue(null, null);
            }
        }
    }
}
