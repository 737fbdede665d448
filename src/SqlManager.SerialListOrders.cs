/*
 * Builds the SQL text and parameters that move serial numbers for an order line between ADCSNLIST,
 * MESSNLIST/MESITEMSERNO, AWMSTUTR and the other order tables. Most of the static builders pair a
 * statement with a SqlParameter array inside a SqlParam and return it without running anything, so
 * the caller chooses the connection and transaction. The serial-number statements filter on order
 * type, order split and order line, and several of them select or change rows by STAID, for
 * example moving '02' rows to '03' or back to '01'. The instance UpdateADCSNLIST_Staid is the one
 * method here that executes, calling a stored procedure on the shared _sqlConnection under a lock.
 * Two private helpers prepare caller text for concatenation: one doubles single quotes and one
 * strips a table suffix to letters, digits and underscores.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        #region Public method

        /// <summary>
        /// To copy scanned Item from ADCSNLIST to MESSNLIST.
        /// </summary>
        public static SqlParam CopyADCSNLIST_MESSNLIST(string parOrdType, string parOrdSplit, string parOrdLine,
                                                       string parLinid, string parPacktyp, string parItemtyp)
        {
            // Returns an INSERT...SELECT that copies every ADCSNLIST row of the given order line
            // that is in STAID '02' into MESSNLIST, stamped with the supplied line, pack type and
            // item type; nothing runs here.
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[6];

            // ORDID is copied from the source row, CNTID becomes SNID, and every copied row starts
            // with STAID '0'; the three @par values are bound constants repeated on each inserted
            // row.
            string tmpSql = "INSERT INTO MESSNLIST (ORDID,LINID,PACKTYP,ITEMTYP,SNID,STAID) ";
            tmpSql += "SELECT ORDID, @parLinid, @parPacktyp, @parItemtyp, CNTID, '0' FROM ADCSNLIST ";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @parOrdSplit";
            tmpSql += " and ORDLINID = @parOrdLine";
            // The source rows are not updated, so they stay at '02' and a second run of this
            // statement copies the same serial numbers again.
            tmpSql += " and STAID = '02'";

            // SqlClient binds parameters by name, so the array order (ordtype, split, linid,
            // packtyp, itemtyp, ordline) does not need to match the order of the placeholders in
            // the SQL text.
            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@parOrdSplit";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 30;
            sqlPa[1].Value = parOrdSplit;

            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@parLinid";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 6;
            sqlPa[2].Value = parLinid;

            sqlPa[3] = new SqlParameter();
            sqlPa[3].ParameterName = "@parPacktyp";
            sqlPa[3].SqlDbType = SqlDbType.VarChar;
            sqlPa[3].Size = 10;
            sqlPa[3].Value = parPacktyp;

            sqlPa[4] = new SqlParameter();
            sqlPa[4].ParameterName = "@parItemtyp";
            sqlPa[4].SqlDbType = SqlDbType.VarChar;
            sqlPa[4].Size = 10;
            sqlPa[4].Value = parItemtyp;

            sqlPa[5] = new SqlParameter();
            sqlPa[5].ParameterName = "@parOrdLine";
            sqlPa[5].SqlDbType = SqlDbType.VarChar;
            sqlPa[5].Size = 10;
            sqlPa[5].Value = parOrdLine;

            sqlCust.SqlString = tmpSql;
            // The text and the parameter array travel together in the returned SqlParam, so each
            // placeholder in tmpSql must have a parameter of the same name in sqlPa.
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// To copy scanned Item from ADCSNLIST to MESSNLIST.
        /// </summary>
        public static SqlParam CopyADCSNLIST_MESSNLISTx(string parViewNumber, string parOrdType, string parOrdSplit,
                                                       string parOrdLine, string parLinid, string parPacktyp,
                                                       string parItemtyp)
        {
            // Same copy as CopyADCSNLIST_MESSNLIST, but into a MESSNLIST table whose name is
            // extended by a caller-supplied suffix.
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[6];

            // The suffix cannot be bound as a parameter because it is part of a table name, so it
            // is concatenated after SafeSqlIdentifier; for example "01-A" becomes "01A", giving
            // MESSNLIST01A, and a null suffix gives plain MESSNLIST.
            string tmpSql = "INSERT INTO MESSNLIST" + SafeSqlIdentifier(parViewNumber) + " (ORDID,LINID,PACKTYP,ITEMTYP,SNID,STAID) ";
            tmpSql += "SELECT ORDID, @parLinid, @parPacktyp, @parItemtyp, CNTID, '0' FROM ADCSNLIST ";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @parOrdSplit";
            tmpSql += " and ORDLINID = @parOrdLine";
            tmpSql += " and STAID = '02'";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@parOrdSplit";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 30;
            sqlPa[1].Value = parOrdSplit;

            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@parLinid";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 6;
            sqlPa[2].Value = parLinid;

            sqlPa[3] = new SqlParameter();
            sqlPa[3].ParameterName = "@parPacktyp";
            sqlPa[3].SqlDbType = SqlDbType.VarChar;
            sqlPa[3].Size = 10;
            sqlPa[3].Value = parPacktyp;

            sqlPa[4] = new SqlParameter();
            sqlPa[4].ParameterName = "@parItemtyp";
            sqlPa[4].SqlDbType = SqlDbType.VarChar;
            sqlPa[4].Size = 10;
            sqlPa[4].Value = parItemtyp;

            sqlPa[5] = new SqlParameter();
            sqlPa[5].ParameterName = "@parOrdLine";
            sqlPa[5].SqlDbType = SqlDbType.VarChar;
            sqlPa[5].Size = 10;
            sqlPa[5].Value = parOrdLine;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// Returns two statements in one string: copy the order line's '02' serial numbers from
        /// ADCSNLIST into a suffixed MESITEMSERNO table, then mark the same source rows '03'.
        /// </summary>
        public static SqlParam CopyADCSNLIST_MESITEMSERNOx(string parViewNumber, string parOrdType, string parOrdSplit,
                                                    string parOrdLine, string parLinid, string parItemId,
                                                    string parItemType, string parPackType, string parPrinted,
                                                    string parVerified, string parValid)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[10];

            // Besides the bound values, every inserted row gets ITEMMST and SERNOMST as '',
            // QUANTITY 1, aPSEFLAG '0' and CREDAT from the server clock at insert time.
            string tmpSql = "INSERT INTO MESITEMSERNO" + SafeSqlIdentifier(parViewNumber) + " (ORDID,LINEID,ITEM,SERNO,ITEMTYP,PACKTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,aPSEFLAG,CREDAT) ";
            tmpSql += "SELECT ORDID, @parLinid, @parItemId, CNTID,@parItemType,@parPackType,'','',1,@parPrinted,@parVerified,@parValid,'0',getdate() FROM ADCSNLIST ";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @parOrdSplit";
            tmpSql += " and ORDLINID = @parOrdLine";
            // The semicolon separates the batch; the INSERT must come first, because once the
            // UPDATE below has moved the rows to '03' the '02' filter would find nothing to copy.
            tmpSql += " and STAID = '02';";

            // Uses the same four conditions as the INSERT, so it changes the rows that were just
            // copied plus any '02' rows added in between by others.
            tmpSql += "UPDATE ADCSNLIST ";
            tmpSql += " SET STAID = '03' ";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @parOrdSplit";
            tmpSql += " and ORDLINID = @parOrdLine";
            tmpSql += " and STAID = '02'";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@parOrdSplit";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 30;
            sqlPa[1].Value = parOrdSplit;

            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@parLinid";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 6;
            sqlPa[2].Value = parLinid;

            sqlPa[3] = new SqlParameter();
            sqlPa[3].ParameterName = "@parPackType";
            sqlPa[3].SqlDbType = SqlDbType.VarChar;
            sqlPa[3].Size = 10;
            sqlPa[3].Value = parPackType;

            sqlPa[4] = new SqlParameter();
            sqlPa[4].ParameterName = "@parItemType";
            sqlPa[4].SqlDbType = SqlDbType.VarChar;
            sqlPa[4].Size = 10;
            sqlPa[4].Value = parItemType;


            sqlPa[5] = new SqlParameter();
            sqlPa[5].ParameterName = "@parOrdLine";
            sqlPa[5].SqlDbType = SqlDbType.VarChar;
            sqlPa[5].Size = 10;
            sqlPa[5].Value = parOrdLine;

            sqlPa[6] = new SqlParameter();
            sqlPa[6].ParameterName = "@parItemId";
            sqlPa[6].SqlDbType = SqlDbType.VarChar;
            sqlPa[6].Size = 30;
            sqlPa[6].Value = parItemId;

            sqlPa[7] = new SqlParameter();
            sqlPa[7].ParameterName = "@parPrinted";
            sqlPa[7].SqlDbType = SqlDbType.VarChar;
            sqlPa[7].Size = 10;
            // The three flag values fall back to an empty string when null, so the flag columns
            // receive '' rather than a database NULL.
            sqlPa[7].Value = parPrinted ?? "";

            sqlPa[8] = new SqlParameter();
            sqlPa[8].ParameterName = "@parVerified";
            sqlPa[8].SqlDbType = SqlDbType.VarChar;
            sqlPa[8].Size = 10;
            sqlPa[8].Value = parVerified ?? "";

            sqlPa[9] = new SqlParameter();
            sqlPa[9].ParameterName = "@parValid";
            sqlPa[9].SqlDbType = SqlDbType.VarChar;
            sqlPa[9].Size = 10;
            sqlPa[9].Value = parValid ?? "";

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// Returns an INSERT...SELECT that duplicates every WDCBOMDTPAR row of the source material
        /// under the target material within one plant.
        /// </summary>
        public static SqlParam CopyWDCBOMDTPAR(string parPNTID, string parMatID_Source, string parMatID_Target)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[3];

            string tmpSql = "INSERT INTO WDCBOMDTPAR ([PNTID],[MATID],[QTYUOM],[FIELDNAME],[FIELDVALUE]) ";
            // Only MATID is swapped to the target; PNTID, QTYUOM, FIELDNAME and FIELDVALUE are
            // copied unchanged, and nothing in the statement checks for rows the target already
            // has.
            tmpSql += "SELECT [PNTID],@parMatID_Target,[QTYUOM],[FIELDNAME],[FIELDVALUE] FROM WDCBOMDTPAR ";
            tmpSql += " where [PNTID] = @parPNTID";
            tmpSql += " and MATID = @parMatID_Source";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parPNTID";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parPNTID;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@parMatID_Source";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 20;
            sqlPa[1].Value = parMatID_Source;

            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@parMatID_Target";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 20;
            sqlPa[2].Value = parMatID_Target;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        public static SqlParameter[] GetADCSNLIST_OrderProduce2DHelper(string parPlantId, string parOrdType,
                                                string parOrdSplit, string parOrdLine,
                                                string parMattyp, string parItemID,
                                                string parLinstu, string parStaid)
        {
            SqlParameter[] sqlPa = new SqlParameter[9];

            bool flagSNWithItemid = false;

            // Collapses encoding variants to one material family; for example "SGTIN-96" becomes
            // "GTIN" and keeps the item id, "SSCC-96" becomes "SSCC" and "EDMC-CN" becomes "EDMC",
            // while an unknown value passes through unchanged with no item id.
            switch (parMattyp)
            {
                case "EDMC-CN":
                case "EDMC":
                    flagSNWithItemid = false;
                    parMattyp = "EDMC";
                    break;
                case "GTIN":
                case "GTIN-96":
                case "GTIN-64":
                case "SGTIN-96":
                    flagSNWithItemid = true;
                    parMattyp = "GTIN";
                    break;
                case "SSCC":
                case "SSCC-96":
                    flagSNWithItemid = false;
                    parMattyp = "SSCC";
                    break;
                default:
                    flagSNWithItemid = false;
                    break;
            }


            string tmpOrdSplit = parOrdSplit;
            // A split with an underscore becomes a LIKE-style pattern covering all splits of the
            // same base; for example "ORD123_2" becomes "ORD123[_]%", where the brackets make the
            // underscore literal. A null parOrdSplit throws at Contains.
            if (parOrdSplit.Contains("_"))
            {
                tmpOrdSplit = parOrdSplit.Substring(0, parOrdSplit.LastIndexOf("_")) + "[_]%";
            }

            // Only the GTIN family keeps its serial numbers per item, so for every other family
            // the item id is sent as an empty string.
            if (flagSNWithItemid == false) parItemID = "";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@ORDTYP";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@ORDID";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 24;
            sqlPa[1].Value = tmpOrdSplit;


            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@LINID";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 10;
            sqlPa[2].Value = parOrdLine;

            sqlPa[3] = new SqlParameter();
            sqlPa[3].ParameterName = "@ITEMID";
            sqlPa[3].SqlDbType = SqlDbType.VarChar;
            sqlPa[3].Size = 20;
            sqlPa[3].Value = parItemID;

            sqlPa[4] = new SqlParameter();
            sqlPa[4].ParameterName = "@MATTYP";
            sqlPa[4].SqlDbType = SqlDbType.VarChar;
            sqlPa[4].Size = 6;
            sqlPa[4].Value = parMattyp;

            sqlPa[5] = new SqlParameter();
            sqlPa[5].ParameterName = "@PNTID";
            sqlPa[5].SqlDbType = SqlDbType.VarChar;
            sqlPa[5].Size = 6;
            sqlPa[5].Value = parPlantId;

            sqlPa[6] = new SqlParameter();
            sqlPa[6].ParameterName = "@LINSTU";
            sqlPa[6].SqlDbType = SqlDbType.VarChar;
            sqlPa[6].Size = 6;
            sqlPa[6].Value = parLinstu;

            sqlPa[7] = new SqlParameter();
            sqlPa[7].ParameterName = "@STAID";
            sqlPa[7].SqlDbType = SqlDbType.VarChar;
            sqlPa[7].Size = 10;
            sqlPa[7].Value = parStaid;

            // This output parameter has no Value set here; its Size of 200 caps what the command
            // can return in it.
            sqlPa[8] = new SqlParameter();
            sqlPa[8].ParameterName = "@DATA";
            sqlPa[8].SqlDbType = SqlDbType.VarChar;
            sqlPa[8].Size = 200;
            sqlPa[8].Direction = ParameterDirection.Output;

            return sqlPa;
        }

        /// <summary>
        /// Returns a query for the serial numbers in AWMSTUTR that are available for one exact
        /// order split and line and that are not yet linked to a master or to a 2D helper.
        /// </summary>
        public static SqlParam GetADCSNLIST_OrderSlitProduce(string parPlantId, string parOrdType,
                                                string parOrdSplit, string parOrdLine,
                                                string parMattyp, string parItemID,
                                                string parStatusOfProduceSNToPL)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[7];

            bool flagSNWithItemid = false;
            // A null or empty status is replaced by "111" before it is bound to
            // @parStatusOfProduceSNToPL.
            if (string.IsNullOrEmpty(parStatusOfProduceSNToPL)) parStatusOfProduceSNToPL = "111";

            switch (parMattyp)
            {
                case "EDMC-CN":
                case "EDMC":
                    flagSNWithItemid = false;
                    parMattyp = "EDMC";
                    break;
                case "GTIN":
                case "GTIN-96":
                case "GTIN-64":
                case "SGTIN-96":
                    flagSNWithItemid = true;
                    parMattyp = "GTIN";
                    break;
                case "SSCC":
                case "SSCC-96":
                    flagSNWithItemid = false;
                    parMattyp = "SSCC";
                    break;
                default:
                    flagSNWithItemid = false;
                    break;
            }


            // Unlike GetADCSNLIST_OrderProduce, the split is used as given and compared with
            // equality, so "ORD123_2" matches only that one split.
            string tmpOrdSplit = parOrdSplit;

            string tmpSql = " SELECT SERNO AS CNTID FROM AWMSTUTR ";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @OrdId";
            tmpSql += " and MATTYP = @parMattyp";
            tmpSql += " and LINID = @parOrdLine";
            tmpSql += " and LINSTU = @parStatusOfProduceSNToPL";
            tmpSql += " and STAID = 'AVA'";
            // Rows must be in STAID 'AVA', have no IDMST and no HELPER2D value; serial numbers
            // already assigned to a master or a helper are left out.
            tmpSql += " and IDMST is NULL";
            tmpSql += " and PNTID =  @parPlantId";
            tmpSql += " and HELPER2D is null";
            // GTIN-family types match the given item id, while all other types match only rows
            // whose ITEMID is an empty string; @parItemID is still added to the parameters in that
            // case but is not referenced.
            if (flagSNWithItemid)
            {
                tmpSql += " and ITEMID = @parItemID";
            }
            else
                tmpSql += " and ITEMID = ''";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@OrdId";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 24;
            sqlPa[1].Value = tmpOrdSplit;

            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@parOrdLine";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 10;
            sqlPa[2].Value = parOrdLine;

            sqlPa[3] = new SqlParameter();
            sqlPa[3].ParameterName = "@parItemID";
            sqlPa[3].SqlDbType = SqlDbType.VarChar;
            sqlPa[3].Size = 20;
            sqlPa[3].Value = parItemID;

            sqlPa[4] = new SqlParameter();
            sqlPa[4].ParameterName = "@parMattyp";
            sqlPa[4].SqlDbType = SqlDbType.VarChar;
            sqlPa[4].Size = 6;
            sqlPa[4].Value = parMattyp;

            sqlPa[5] = new SqlParameter();
            sqlPa[5].ParameterName = "@parPlantId";
            sqlPa[5].SqlDbType = SqlDbType.VarChar;
            sqlPa[5].Size = 6;
            sqlPa[5].Value = parPlantId;

            sqlPa[6] = new SqlParameter();
            sqlPa[6].ParameterName = "@parStatusOfProduceSNToPL";
            sqlPa[6].SqlDbType = SqlDbType.VarChar;
            sqlPa[6].Size = 6;
            sqlPa[6].Value = parStatusOfProduceSNToPL;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// Same AWMSTUTR query as GetADCSNLIST_OrderSlitProduce, except that for order types other
        /// than "G" it covers every split sharing the base before the last underscore.
        /// </summary>
        public static SqlParam GetADCSNLIST_OrderProduce(string parPlantId, string parOrdType,
                                                string parOrdSplit, string parOrdLine,
                                                string parMattyp, string parItemID,
                                                string parStatusOfProduceSNToPL)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[7];

            bool flagSNWithItemid = false;
            if (string.IsNullOrEmpty(parStatusOfProduceSNToPL)) parStatusOfProduceSNToPL = "111";

            switch (parMattyp)
            {
                case "EDMC-CN":
                case "EDMC":
                    flagSNWithItemid = false;
                    parMattyp = "EDMC";
                    break;
                case "GTIN":
                case "GTIN-96":
                case "GTIN-64":
                case "SGTIN-96":
                    flagSNWithItemid = true;
                    parMattyp = "GTIN";
                    break;
                case "SSCC":
                case "SSCC-96":
                    flagSNWithItemid = false;
                    parMattyp = "SSCC";
                    break;
                default:
                    flagSNWithItemid = false;
                    break;
            }


            string tmpOrdSplit = parOrdSplit;
            // Order type "G" keeps its full split id, so the underscore rewrite is skipped for it.
            if (parOrdSplit.Contains("_") && parOrdType != "G")
            {
                tmpOrdSplit = parOrdSplit.Substring(0, parOrdSplit.LastIndexOf("_")) + "[_]%";
            }

            string tmpSql = " SELECT SERNO AS CNTID FROM AWMSTUTR ";
            tmpSql += " where ORDTYP = @parOrdtype";
            // Type "G" compares with equality, and every other type uses LIKE; for a split with no
            // underscore and no wildcard characters, the LIKE compares the value as written.
            if (parOrdType == "G")
                tmpSql += " and ORDID = @OrdId";
            else
                tmpSql += " and ORDID like @OrdId";

            tmpSql += " and MATTYP = @parMattyp";
            tmpSql += " and LINID = @parOrdLine";
            tmpSql += " and LINSTU = @parStatusOfProduceSNToPL";
            tmpSql += " and STAID = 'AVA'";
            tmpSql += " and IDMST is NULL";
            tmpSql += " and PNTID =  @parPlantId";
            tmpSql += " and HELPER2D is null";
            if (flagSNWithItemid)
            {
                tmpSql += " and ITEMID = @parItemID";
            }
            else
                tmpSql += " and ITEMID = ''";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@OrdId";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 24;
            sqlPa[1].Value = tmpOrdSplit;

            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@parOrdLine";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 10;
            sqlPa[2].Value = parOrdLine;

            sqlPa[3] = new SqlParameter();
            sqlPa[3].ParameterName = "@parItemID";
            sqlPa[3].SqlDbType = SqlDbType.VarChar;
            sqlPa[3].Size = 20;
            sqlPa[3].Value = parItemID;

            sqlPa[4] = new SqlParameter();
            sqlPa[4].ParameterName = "@parMattyp";
            sqlPa[4].SqlDbType = SqlDbType.VarChar;
            sqlPa[4].Size = 6;
            sqlPa[4].Value = parMattyp;

            sqlPa[5] = new SqlParameter();
            sqlPa[5].ParameterName = "@parPlantId";
            sqlPa[5].SqlDbType = SqlDbType.VarChar;
            sqlPa[5].Size = 6;
            sqlPa[5].Value = parPlantId;

            sqlPa[6] = new SqlParameter();
            sqlPa[6].ParameterName = "@parStatusOfProduceSNToPL";
            sqlPa[6].SqlDbType = SqlDbType.VarChar;
            sqlPa[6].Size = 6;
            sqlPa[6].Value = parStatusOfProduceSNToPL;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }


        /// <summary>
        /// Defaults the status to "02", so this overload lists the serial numbers held in that
        /// status for the order line.
        /// </summary>
        public static SqlParam GetADCSNLIST_Order(string parOrdType, string parOrdSplit, string parOrdLine)
        {
            return GetADCSNLIST_Order(parOrdType, parOrdSplit, parOrdLine, "02");
        }

        /// <summary>
        /// Returns a query for the CNTID serial numbers in ADCSNLIST for one order type, split and
        /// line in the given STAID.
        /// </summary>
        public static SqlParam GetADCSNLIST_Order(string parOrdType, string parOrdSplit, string parOrdLine,
                                                 string parStaId)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[4];

            string tmpSql = " SELECT CNTID FROM ADCSNLIST ";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @parOrdSplit";
            tmpSql += " and ORDLINID = @parOrdLine";
            tmpSql += " and STAID = @parStaId";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@parOrdSplit";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 24;
            sqlPa[1].Value = parOrdSplit;

            sqlPa[2] = new SqlParameter();
            sqlPa[2].ParameterName = "@parOrdLine";
            sqlPa[2].SqlDbType = SqlDbType.VarChar;
            sqlPa[2].Size = 10;
            sqlPa[2].Value = parOrdLine;

            sqlPa[3] = new SqlParameter();
            sqlPa[3].ParameterName = "@parStaId";
            sqlPa[3].SqlDbType = SqlDbType.VarChar;
            sqlPa[3].Size = 10;
            sqlPa[3].Value = parStaId;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// Uses plant "0000" and passes a null transaction, so the main overload opens and finishes
        /// its own transaction.
        /// </summary>
        public string UpdateADCSNLIST_Staid(string parOrdType, string parOrdSplit, string parOrdLinid)
        {
            return UpdateADCSNLIST_Staid(parOrdType, parOrdSplit, parOrdLinid, null, "0000");
        }

        /// <summary>
        /// Passes a null transaction with the caller's plant, so the main overload commits or rolls
        /// back on its own.
        /// </summary>
        public string UpdateADCSNLIST_Staid(string parOrdType, string parOrdSplit, string parOrdLinid, string parPntid)
        {
            return UpdateADCSNLIST_Staid(parOrdType, parOrdSplit, parOrdLinid, null, parPntid);
        }

        /// <summary>
        /// Runs inside the caller's transaction with plant "0000"; the caller decides whether to
        /// commit.
        /// </summary>
        public string UpdateADCSNLIST_Staid(string parOrdType, string parOrdSplit, string parOrdLinid,
                                           SqlTransaction sqlTransaction)
        {
            return UpdateADCSNLIST_Staid(parOrdType, parOrdSplit, parOrdLinid, sqlTransaction, "0000");
        }

        public string UpdateADCSNLIST_Staid(string parOrdType, string parOrdSplit, string parOrdLinid,
                                           SqlTransaction sqlTransaction, string parPlntid)
        {
            string resultValue = "";
            SqlCommand sqlComm = null;

            sqlComm = new SqlCommand();
            sqlComm.CommandText = "dbo.ProcResetRtsSN";
            sqlComm.CommandType = CommandType.StoredProcedure;

            // The parameters are declared up front and given their values later, inside the lock,
            // just before the command runs.
            sqlComm.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6,
                ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlComm.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6,
                ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlComm.Parameters.Add(new SqlParameter("@ORDSPLIT", SqlDbType.VarChar, 24,
                ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            sqlComm.Parameters.Add(new SqlParameter("@ORDLINID", SqlDbType.VarChar, 10,
                ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, null));
            // @DATA is an 8000-character output that carries the procedure's result, which the
            // code below compares with "OK".
            sqlComm.Parameters.Add(new SqlParameter("@DATA", SqlDbType.VarChar, 8000,
                ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null));

            // Locking this instance keeps other code that locks the same instance away from
            // _sqlConnection while the command and its transaction run; CheckConnection is called
            // before the connection is used.
            lock (this)
            {
                CheckConnection();

                lock (this)
                {
                    SqlTransaction tmpTrans = sqlTransaction;
                    // When the caller passes no transaction, a local one is begun, and this method
                    // alone decides whether to commit it or roll it back.
                    if (sqlTransaction == null)
                        tmpTrans = _sqlConnection.BeginTransaction();

                    try
                    {
                        sqlComm.Transaction = tmpTrans;
                        sqlComm.Parameters["@PNTID"].Value = parPlntid;
                        sqlComm.Parameters["@ORDTYP"].Value = parOrdType;
                        sqlComm.Parameters["@ORDSPLIT"].Value = parOrdSplit;
                        sqlComm.Parameters["@ORDLINID"].Value = parOrdLinid;
                        sqlComm.Connection = _sqlConnection;

                        // The timeout is 360 seconds.
                        sqlComm.CommandTimeout = 360; //set timeout as 6 min.

                        sqlComm.ExecuteNonQuery();
                        // If the procedure leaves @DATA as a database null, ToString on DBNull
                        // yields an empty string, so the result does not equal "OK".
                        resultValue = sqlComm.Parameters["@DATA"].Value.ToString();

                        if (sqlTransaction == null)
                        {
                            // The local transaction is committed only when the result is exactly
                            // "OK"; any other text, including "", rolls it back. A caller-supplied
                            // transaction is never committed or rolled back here.
                            if (resultValue == "OK")
                                tmpTrans.Commit();
                            else
                                tmpTrans.Rollback();
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure, only a locally begun transaction is rolled back, and the
                        // exception is rethrown to the caller; a caller-supplied transaction stays
                        // open for the caller to handle.
                        resultValue = ex.Message;

                        if (sqlTransaction == null)
                            tmpTrans.Rollback();

                        throw;
                    }

                    // Clears the transaction reference from the command; this line runs only when
                    // no exception was thrown.
                    sqlComm.Transaction = null;

                }

            } //lock

            return resultValue;
        }

        /// <summary>
        /// Returns an UPDATE that releases every '02' serial number of an order split, across all
        /// its lines, back to status '01'.
        /// </summary>
        public static SqlParam UpdateADCSNLIST_Staid01(string parOrdType, string parOrdSplit)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[2];

            // ORDTYP, ORDID and ORDLINID are cleared together with the status change, so released
            // rows no longer match any order filter used in this file.
            string tmpSql = " UPDATE ADCSNLIST SET STAID='01',ORDTYP=null,ORDID=null,ORDLINID=null";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @parOrdSplit";
            tmpSql += " and STAID = '02'";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@parOrdSplit";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 24;
            sqlPa[1].Value = parOrdSplit;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// Returns an UPDATE that moves every '02' serial number of an order split, across all its
        /// lines, to '03' while keeping the order columns.
        /// </summary>
        public static SqlParam UpdateADCSNLIST_Staid03(string parOrdType, string parOrdSplit)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[2];

            string tmpSql = " UPDATE ADCSNLIST SET STAID='03'";
            tmpSql += " where ORDTYP = @parOrdtype";
            tmpSql += " and ORDID = @parOrdSplit";
            tmpSql += " and STAID = '02'";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parOrdtype";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 6;
            sqlPa[0].Value = parOrdType;

            sqlPa[1] = new SqlParameter();
            sqlPa[1].ParameterName = "@parOrdSplit";
            sqlPa[1].SqlDbType = SqlDbType.VarChar;
            sqlPa[1].Size = 24;
            sqlPa[1].Value = parOrdSplit;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// Returns an UPDATE that releases one serial number by CNTID to '01' and clears its order
        /// columns whatever its current status, matching any row with that CNTID.
        /// </summary>
        public static SqlParam UpdateADCSNLIST_Cntid_Staid(string parSerialNumber)
        {
            SqlParam sqlCust = new SqlParam();
            SqlParameter[] sqlPa = new SqlParameter[1];
            string tmpSql = " UPDATE ADCSNLIST SET STAID='01', ORDID=Null, ORDTYP=Null, ORDLINID=Null ";
            tmpSql += " where CNTID = @parSerialNumber";

            sqlPa[0] = new SqlParameter();
            sqlPa[0].ParameterName = "@parSerialNumber";
            sqlPa[0].SqlDbType = SqlDbType.VarChar;
            sqlPa[0].Size = 50;
            sqlPa[0].Value = parSerialNumber;

            sqlCust.SqlString = tmpSql;
            sqlCust.SetSqlCustParameter(sqlPa);

            return sqlCust;
        }

        /// <summary>
        /// Builds a plain query string over FDCMACTR for one order on other machine groups and
        /// units, with quantity columns cast to int, sorted by QTYUOM in descending order.
        /// </summary>
        public static string GetFDCMACTR_Order_State_Big_level(string parPntid, string parLine, string parUnit, string parOrdid,
                                                               string parOrdtyp, string parStaid, string parTRNSTA)
        {
            string strsql = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,STAID, MACGRP, MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM FROM FDCMACTR ";
            // Values are inserted as literals after doubling their quotes, so "A'B" is sent as
            // 'A''B'; a null value becomes an empty literal because C# concatenation treats null
            // as an empty string.
            strsql = strsql + " where (PNTID='" + SafeSqlLiteral(parPntid) + "') and (MACGRP<>'" + SafeSqlLiteral(parLine) + "') and (MACID<>'" + SafeSqlLiteral(parUnit) + "')";
            strsql = strsql + " and (ORDTYP='" + SafeSqlLiteral(parOrdtyp) + "') and (ORDID='" + SafeSqlLiteral(parOrdid) + "') ";
            // The STAID and TRNSTA filters are added only for non-empty values, so passing null or
            // "" leaves them out of the query.
            if (!String.IsNullOrEmpty(parStaid))
            {
                strsql = strsql + " and (STAID='" + SafeSqlLiteral(parStaid) + "')";
            }
            if (!String.IsNullOrEmpty(parTRNSTA))
            {
                strsql = strsql + " and (TRNSTA='" + SafeSqlLiteral(parTRNSTA) + "')";
            }
            strsql += " order by QTYUOM desc";

            return strsql;
        }

        /// <summary>
        /// Builds a plain query string listing MACGRP, MACID and STAID of FDCMACTR rows for the
        /// same order line on other machine groups and units.
        /// </summary>
        public static string GetFDCMACTR_Order_State(string parPntid, string parLine, string parUnit, string parOrdid, string parOrdline,
                                                     string parOrdtyp, string parStaid, string parTRNSTA)
        {
            string strsql = "select MACGRP, MACID, STAID from FDCMACTR";

            strsql = strsql + " where (PNTID='" + SafeSqlLiteral(parPntid) + "') and (MACGRP<>'" + SafeSqlLiteral(parLine) + "') and (MACID<>'" + SafeSqlLiteral(parUnit) + "')";
            strsql = strsql + " and (ORDTYP='" + SafeSqlLiteral(parOrdtyp) + "') and (ORDID='" + SafeSqlLiteral(parOrdid) + "') and (LINID='" + SafeSqlLiteral(parOrdline) + "')";
            if (!String.IsNullOrEmpty(parStaid))
            {
                strsql = strsql + " and (STAID='" + SafeSqlLiteral(parStaid) + "')";
            }
            if (!String.IsNullOrEmpty(parTRNSTA))
            {
                strsql = strsql + " and (TRNSTA='" + SafeSqlLiteral(parTRNSTA) + "')";
            }
            // Sorting by UPDDAT in descending order puts the most recently updated machine row
            // first.
            strsql += " order by UPDDAT desc";

            return strsql;
        }

        #endregion

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal; for example
        /// O'K becomes O''K. Null is returned as null.
        /// </summary>
        private static string SafeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only letters, digits and underscores, dropping every other character, so "A-1 B"
        /// becomes "A1B"; null gives "". char.IsLetterOrDigit also accepts non-Latin letters and
        /// digits.
        /// </summary>
        private static string SafeSqlIdentifier(string value)
        {
            if (value == null) return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == '_')
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
