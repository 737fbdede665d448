/*
 * Checks ArcOrderLineList's quantity comparisons and ARCOrderLineSBatch's per-lot sums on objects
 * built from DataTable rows. The Lines and Line helpers give every row the same eleven string
 * columns, and only the line id, lot, completed and started quantities vary, so each test differs
 * only in those fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EVTAVAN.ARC.Engine.BusinessObjects;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class OrderLineTests
    {
        [Fact]
        public void CompareOrderlineQttReportsChangedAndDroppedLines()
        {
            DataTable before = Lines(Line("10", "L1", "5"), Line("20", "L1", "4"), Line("30", "L1", ""));
            DataTable after = Lines(Line("10", "L2", "8"), Line("30", "L1", ""));
            List<ArcOrderLine> initial = before.Rows.Cast<DataRow>().Select(r => new ArcOrderLine(r)).ToList();
            List<ArcOrderLine> refreshed = after.Rows.Cast<DataRow>().Select(r => new ArcOrderLine(r)).ToList();

            List<ArcOrderLine> changed = new ArcOrderLineList().CompareOrderlineQtt(refreshed, initial);

            Assert.Equal(new[] { "10:8/5", "20:0/4" }, changed.Select(l => l.LineId + ":" + l.QuantityCompleted + "/" + l.QuantityOld));
            Assert.Same(refreshed[0], changed[0]);
            Assert.Equal(-4, changed[1].LastQuantityAdded);
            Assert.Equal(BaseRoutine.orderOrigin.R3, initial[0].Origin);
            Assert.Throws<Exception>(() => new ArcOrderLineList().CompareOrderlineQtt(refreshed, null));
        }

        [Fact]
        public void CompareOrderlineQttStartedReportsOnlyLinesWhoseStartChanged()
        {
            DataTable before = Lines(Line("10", "L1", "5"), Line("20", "L1", "4"), Line("30", "L1", "3"));
            // The fourth argument overrides the started default of 10.
            DataTable after = Lines(Line("10", "L1", "5", "12"), Line("20", "L1", "9"));
            List<ArcOrderLine> initial = before.Rows.Cast<DataRow>().Select(r => new ArcOrderLine(r)).ToList();
            List<ArcOrderLine> refreshed = after.Rows.Cast<DataRow>().Select(r => new ArcOrderLine(r)).ToList();

            List<ArcOrderLine> changed = new ArcOrderLineList().CompareOrderlineQttStarted(refreshed, initial);

            Assert.Equal(new[] { "10:12/10" }, changed.Select(l => l.LineId + ":" + l.QuantityStarted + "/" + l.QuantityOld));
        }

        [Fact]
        public void SBatchUpdatesAddPerLotAndSumPerLine()
        {
            DataTable rows = Lines(Line("10", "l1", "3"), Line("10", "L1", "2"), Line("10", "L2", "4"), Line("10", "X", "1"), Line("20", "L1", "7"));
            List<ARCOrderLineSBatch> lines = rows.Rows.Cast<DataRow>().Select(r => new ARCOrderLineSBatch(r)).ToList();
            // done starts with the first row alone; each Update call below either adds into a
            // matching entry or appends a new one.
            IList<ARCOrderLineSBatch> done = new List<ARCOrderLineSBatch> { lines[0] };

            ARCOrderLineSBatch.UpdateQuantityComplete(lines[1], done);
            ARCOrderLineSBatch.UpdateQuantityComplete(lines[2], done);
            ARCOrderLineSBatch.UpdateQuantityCompleteBatchValue(lines[3], done, "L2");
            ARCOrderLineSBatch.UpdateQuantityComplete(lines[4], done);

            Assert.Equal(new[] { "10/l1:5", "10/L2:5", "20/L1:7" }, done.Select(l => l.LineId + "/" + l.LotNumber + ":" + l.QuantityCompleted));
            Assert.Equal(2, done[0].LastQuantityAdded);
            Assert.True(lines[3].IsAReplacedBatch);
            Assert.Equal(10, ARCOrderLineSBatch.returnQuantityCompleted(lines[0], done));
        }

        private static DataTable Lines(params object[][] rows)
        {
            var table = new DataTable();
            foreach (string name in new[] { "LineId", "LotNumber", "QuantityCompleted", "QuantityStarted", "PlantId", "OrderId", "OrderType", "ProductId", "IsAReplacedBatch", "QuantityOrdered", "Origine" })
                table.Columns.Add(name, typeof(string));
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// started defaults to 10; every other column is fixed, including Origine "R3", which
        /// ArcOrderLine reads as orderOrigin.R3.
        /// </summary>
        private static object[] Line(string lineId, string lot, string completed, string started = "10")
        {
            return new object[] { lineId, lot, completed, started, "P01", "ORD1", "SO", "P1", "False", "10", "R3" };
        }
    }
}
