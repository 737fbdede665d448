/*
 * Builds a semicolon-separated export of CNTID values for either a count list or an order and
 * returns the text along with the number of CNTID lines. The two short overloads feed into the
 * full one, which first checks the file extension and then follows one of two lookup paths chosen
 * by exportProcess. Each path reads master data, then loads the CNTID list; every query runs on
 * the caller's transaction. The text is built as a header line, one summary line, and then one
 * line per CNTID row. Every failure is thrown as an exception, so no partial text is ever
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace EVTAVAN.ARC.Engine.BusinessObjects
{
    public class ExportSN
    {
        /// <summary>
        /// Picks the lookup path: ADCSNLIST starts from a count record, while AWMSTUTR and
        /// ADCSNLISTORD start from an order and differ only in which CNTID query they run.
        /// </summary>
        public enum exportProcess
        {
            AWMSTUTR = 0,
            ADCSNLISTORD = 1,
            ADCSNLIST = 2, 
        };

        /// <summary>
        /// Count-list entry point: order type, id, split, line and UOM are passed as null. Only
        /// ADCSNLIST works from here, because the other processes throw "Order mandatory" when the
        /// order id is null.
        /// </summary>
        public static string[] CreatePPCMfile(SqlManager mSQL, string parPlant, long parAdcountID, string parFileNameExtension, string parSNStatus, exportProcess parProcess, SqlTransaction transaction)
        {
            return CreatePPCMfile(mSQL, parPlant, null, null, null, null, null, parFileNameExtension, parSNStatus, parProcess, parAdcountID, transaction);
        }

        /// <summary>
        /// Order entry point: the count id is forwarded as 0, and only the ADCSNLIST path reads it.
        /// </summary>
        public static string[] CreatePPCMfile(SqlManager mSQL, string parPlant, string parOrderType, string parOrderId, string parOrderSplit, string parOrderLine, string parQtyuom, string parFileNameExtension, string parSNStatus, exportProcess parProcess, SqlTransaction transaction)
        {
            return CreatePPCMfile(mSQL, parPlant, parOrderType, parOrderId, parOrderSplit, parOrderLine, parQtyuom, parFileNameExtension, parSNStatus, parProcess, 0, transaction);
        }

        /// <summary>
        /// Returns a two-element array: [0] is the full text and [1] is the CNTID line count as a
        /// string.
        /// </summary>
        public static string[] CreatePPCMfile (SqlManager mSQL, string parPlant, string parOrderType, string parOrderId, string parOrderSplit, string parOrderLine, string parQtyuom, string parFileNameExtension, string parSNStatus, exportProcess parProcess, long parAdcountID, SqlTransaction transaction)
        {
            StringBuilder partialReturnFile = new StringBuilder();
            StringBuilder returnFile = new StringBuilder();
            string prodid = string.Empty;
            string matid = string.Empty;
            string lotno = string.Empty;
            string expDate = string.Empty;
            string prodDat = string.Empty;
            string fdcwqueRef = string.Empty;
            string externId = string.Empty;
            string version = string.Empty;
            string resCode = string.Empty;
            string productDate = string.Empty;
            string expiryNomberDate = string.Empty;
            string productNomberDate = string.Empty;
            // Counts appended CNTID lines; the same value fills the QTY column and the second
            // returned element.
            int counter = 0;
            string orderSplit = string.Empty;
            string orderLine = string.Empty;
            string sn;

            // Only CSV and TXT are accepted, and the comparison ignores case.
            if (parFileNameExtension.ToUpper() != "CSV" && parFileNameExtension.ToUpper() != "TXT")
                throw new ArcException("Format " + parFileNameExtension.ToUpper() + " not supported");

            SqlParam mysqlparam = null;
            SqlQueryResult queryResponse = null;

            if (parProcess == exportProcess.ADCSNLIST)
            {
                // The ORDER column becomes a label built from the count id; for example, count 42
                // gives "ID_42".
                parOrderSplit = "ID_" + parAdcountID.ToString();
                String CntTypVal = mSQL.GetFileRequest("ADCCOUNT", parPlant, "ID", parAdcountID.ToString(), "", "", "", "", "", "", "", "", "", "", "CNTVAL", "CNTTYP", "ORIGIN");
                // Tokens 1, 2 and 3 of the returned string become the product, the reference and
                // the origin.
                prodid = SqlManager.GetTokenAt(CntTypVal, 1);
                fdcwqueRef = SqlManager.GetTokenAt(CntTypVal, 2);
                String orig = SqlManager.GetTokenAt(CntTypVal, 3);
                // Only origin "L" is accepted, in either case.
                if(orig.ToUpper() != "L")
                    throw new Exception("Export available only for list");
                    // Master data is looked up by product only, with material and UOM passed as
                    // empty.
                    mysqlparam = SqlManager.GetWDCBOMDT(parPlant, prodid, "","");
                queryResponse = mSQL.ExecuteQuery(mysqlparam.SqlString, mysqlparam.GetSqlCustParameter(), transaction);

                if (!queryResponse.IsSuccess)
                    throw new Exception("GetWDCBOMDT error: " + queryResponse.ErrorMessage);
                if (queryResponse.Table.Rows.Count == 0)
                    throw new ArcException("No master data detail find");
                // DTKEYVAL is used as the reference only when the count record gave none; the
                // other master fields always come from the first row.
                if (string.IsNullOrEmpty(fdcwqueRef))
                fdcwqueRef = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("DTKEYVAL")].ToString();
                externId = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("HDEXTERID")].ToString();
                version = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("DTCNCODEVERSION")].ToString();
                resCode = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("DTCNRESCODE")].ToString();
                matid = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("HDMATID")].ToString();

                // The rows of this result become the CNTID lines below. No rows, or a single row
                // whose first column is empty, counts as an empty list.
                queryResponse = mSQL.ExecuteQuery(SqlManager.GetAdcSnListStatus(parAdcountID, parSNStatus), transaction);
                if (!queryResponse.IsSuccess)
                    throw new Exception("SN requet error GetAdcSnListStatus: " + queryResponse.ErrorMessage);
                if (queryResponse.Table.Rows.Count == 0 || (queryResponse.Table.Rows.Count == 1 && queryResponse.Table.Rows[0].ItemArray[0].ToString() == ""))
                    throw new Exception("SN List empty");
            }

            if (parProcess == exportProcess.AWMSTUTR || parProcess == exportProcess.ADCSNLISTORD)
            {
                if (string.IsNullOrEmpty(parOrderId))
                    throw new Exception("Order mandatory");

                // Without a line, the order is looked up by order and UOM; with a line, it is
                // looked up by that line.
                if (string.IsNullOrEmpty(parOrderLine))
                    mysqlparam = SqlManager.GetFDCWORDT_QtyUom(parPlant, parOrderId, parOrderType, parQtyuom);
                else
                    mysqlparam = SqlManager.GetFDCWORDT(parPlant, string.Empty, parOrderId, string.Empty, DateTime.MinValue, DateTime.MinValue, string.Empty, string.Empty, 1, parOrderLine, parOrderType, string.Empty, string.Empty);

                queryResponse = mSQL.ExecuteQuery(mysqlparam.SqlString, mysqlparam.GetSqlCustParameter(), transaction);
                if (!queryResponse.IsSuccess)
                    throw new Exception("GetFDCWORDT PPCM error: " + queryResponse.ErrorMessage);
                if (queryResponse.Table.Rows.Count == 0)
                    throw new Exception("No order found");

                // A missing line or UOM is filled from the first order row, so the later queries
                // and the LEVEL column get a value.
                if (string.IsNullOrEmpty(parOrderLine))
                    parOrderLine = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("LINID")].ToString();
                if (string.IsNullOrEmpty(parQtyuom))
                    parQtyuom = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("QTYUOM")].ToString();

                prodid = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("PRODID")].ToString();
                matid = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("MATID")].ToString();
                lotno = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("LOTNO")].ToString();

                // Both dates are read with the invariant culture and rewritten as yyyy/MM/dd; for
                // example, 5 March 2024 becomes "2024/03/05".
                DateTime expDateTime = Convert.ToDateTime(queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("EXPDAT")], System.Globalization.CultureInfo.InvariantCulture);
                DateTime prodDatTime = Convert.ToDateTime(queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("PRODDAT")], System.Globalization.CultureInfo.InvariantCulture);

                expDate = expDateTime.ToString("yyyy/MM/dd");
                prodDat = prodDatTime.ToString("yyyy/MM/dd");
                queryResponse = null;
                
                // The second master lookup is narrowed by product, material and UOM, and DTKEYVAL
                // here always replaces the reference.
                mysqlparam = SqlManager.GetWDCBOMDT(parPlant, prodid, matid, parQtyuom);
                queryResponse = mSQL.ExecuteQuery(mysqlparam.SqlString, mysqlparam.GetSqlCustParameter(), transaction);
                if (!queryResponse.IsSuccess)
                    throw new Exception("GetWDCBOMDT error: " + queryResponse.ErrorMessage);
                if (queryResponse.Table.Rows.Count == 0)
                    throw new ArcException("No master data detail find");
                fdcwqueRef = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("DTKEYVAL")].ToString();
                externId = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("HDEXTERID")].ToString();
                version = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("DTCNCODEVERSION")].ToString();
                resCode = queryResponse.Table.Rows[0].ItemArray[queryResponse.Table.Columns.IndexOf("DTCNRESCODE")].ToString();

                // AWMSTUTR also filters the CNTID list by plant, reference and product. It passes
                // the caller's split rather than the order id.
                if (parProcess == exportProcess.AWMSTUTR)
                {
                    mysqlparam = SqlManager.GetADCSNLIST_OrderSlitProduce(parPlant, parOrderType, parOrderSplit, parOrderLine, fdcwqueRef, prodid, parSNStatus);
                    queryResponse = mSQL.ExecuteQuery(mysqlparam.SqlString, mysqlparam.GetSqlCustParameter(), transaction);
                    if (!queryResponse.IsSuccess)
                        throw new Exception("SN requet error GetADCSNLIST_OrderSplitProduce: " + queryResponse.ErrorMessage);
                    if (queryResponse.Table.Rows.Count == 0 || (queryResponse.Table.Rows.Count == 1 && queryResponse.Table.Rows[0].ItemArray[0].ToString() == ""))
                        throw new Exception("SN List empty");
                }

                // ADCSNLISTORD filters only by order type, split, line and status, and uses the
                // same empty-list rule.
                if (parProcess == exportProcess.ADCSNLISTORD)
                {
                    mysqlparam = SqlManager.GetADCSNLIST_Order(parOrderType, parOrderSplit, parOrderLine, parSNStatus);
                    queryResponse = mSQL.ExecuteQuery(mysqlparam.SqlString, mysqlparam.GetSqlCustParameter(), transaction);
                    if (!queryResponse.IsSuccess)
                        throw new Exception("SN requet error GetADCSNLIST_Order: " + queryResponse.ErrorMessage);
                    if (queryResponse.Table.Rows.Count == 0 || (queryResponse.Table.Rows.Count == 1 && queryResponse.Table.Rows[0].ItemArray[0].ToString() == ""))
                        throw new Exception("SN List empty");
                }
            }
            counter = 0;

            // The rows come from whichever CNTID query ran last. CSV output puts a single quote
            // before each CNTID, while TXT writes it unchanged.
            for (int index = 0; index < queryResponse.Table.Rows.Count; index++)
            {
                counter++;

                if (parFileNameExtension.ToUpper() == "CSV")
                    partialReturnFile.AppendLine("'" + queryResponse.Table.Rows[index].ItemArray[queryResponse.Table.Columns.IndexOf("CNTID")].ToString());
                else
                    partialReturnFile.AppendLine(queryResponse.Table.Rows[index].ItemArray[queryResponse.Table.Columns.IndexOf("CNTID")].ToString());
            }
            // Column mapping: LEVEL receives the UOM, MATTYP the reference, ORDER the split, and
            // QTY the counter. On the ADCSNLIST path, BATCH, EXPDAT and PRODDAT stay empty. LEVEL
            // is also empty when the UOM came in as null, since concatenating null adds nothing.
            returnFile.AppendLine("MATID;EXTERNALID;PRODID;CNCODEVERSION;CNCODE;LEVEL;MATTYP;ORDER;QTY;BATCH;EXPDAT;PRODDAT");
            returnFile.AppendLine(matid + ";" + externId + ";" + prodid + ";" + version + ";" + resCode + ";" + parQtyuom + ";" + fdcwqueRef + ";" + parOrderSplit + ";" + counter.ToString() + ";"
                + lotno + ";" + expDate + ";" + prodDat);
            // CNTID lines follow the summary line; for example, three rows give QTY "3", three
            // trailing lines, and "3" as the second returned element.
            returnFile.Append(partialReturnFile);
            return new string[] { returnFile.ToString(), counter.ToString() };
        }
    }
}
