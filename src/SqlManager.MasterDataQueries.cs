/*
 * Builds SQL for the manufacturing tables (bill-of-material detail and header, company parameters,
 * machine printers, TWDCTRAN rows, counters and serial-number lists) and formats a fixed-width
 * status line for a line unit. The static Get… builders that return SqlParam put the SQL text and
 * typed SqlParameter objects in one object; the caller runs them, as GetUnitStatus does with
 * ExecuteQuery(p.SqlString, p.GetSqlCustParameter()). GetADCCOUNT, GetADCSNLIST and
 * GetADCSNLIST_Count return plain SQL strings with values inlined through EscapeSqlValue or
 * numeric checks, so they need no parameter objects. GetUnitStatus is the only instance method: it
 * runs its queries, chains to other SqlManager builders, and pads every field so the result keeps
 * fixed columns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using EVTAVAN.ARC.Engine;
using EVTAVAN.ARC.Engine.Configuration;
using EVTAVAN.ARC.Engine.Configuration.DeviceControls;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        # region getSqlQuery
        /// <summary>
        /// WDCBOMDT
        /// </summary>
        public static SqlParam GetWDCBOMDT( string parPntid , string parProdid , string parMatid, string parPackTyp)
        {
            // Each optional filter below is added only for a non-empty argument, but all four
            // parameters are always attached later, so the parameter array does not depend on the
            // branch taken.
            SqlParam sqlReturn = new SqlParam();
            SqlParameter[] sqlParams = new SqlParameter[4];
            string sqlQuery = string.Empty;
            // With neither a product nor a material id, a one-row query for rows whose PRODID and
            // MATID are both NULL replaces the full join; its only column is PRODID, so it does
            // not carry the DT/HD aliases that the other branch returns.
            if (string.IsNullOrEmpty(parProdid) && string.IsNullOrEmpty(parMatid))            
                sqlQuery = " SELECT TOP 1 WDCBOMDT.PRODID FROM WDCBOMDT WHERE WDCBOMDT.PRODID IS NULL AND WDCBOMDT.MATID IS NULL";            
            else
            {
                // DT-prefixed aliases come from detail columns and HD-prefixed ones from header
                // columns, so callers read columns by alias even where both tables share a column
                // name such as MATID or COMPANY. The header product id is aliased HDPRODIT and
                // must be read under that name.
                sqlQuery = " SELECT WDCBOMDT.MATID AS DTMATID, WDCBOMDT.PRODID AS DTPRODID, WDCBOMDT.QTYUOM AS DTQTYUOM, WDCBOMDT.SERIALIZED AS DTSERIALIZED,";
                sqlQuery += " WDCBOMDT.PACKQTY AS DTPACKQTY, WDCBOMDT.CNRESCODE AS DTCNRESCODE, WDCBOMDT.CNCODELEVEL AS DTCNCODELEVEL, WDCBOMDT.CNCASCADE AS DTCNCASCADE,";
                sqlQuery += " WDCBOMDT.CNCODEVERSION AS DTCNCODEVERSION, WDCBOMDT.KEYVAL AS DTKEYVAL, WDCBOMDT.LABELTYPE AS LABELTYPE, WDCBOMHD.PRODID AS HDPRODIT,";
                sqlQuery += " WDCBOMHD.EXTERID AS HDEXTERID, WDCBOMHD.MATID AS HDMATID, WDCBOMHD.MATNAM AS HDMATNAM, WDCBOMHD.COMPANY AS HDCOMPANY,";
                sqlQuery += " WDCBOMHD.QTYINSHRINK AS HDQTYINSHRINK, WDCBOMHD.QTYINCASE AS HDQTYINCASE, WDCBOMHD.QTYINPALLET AS HDQTYINPALLET,";
                sqlQuery += " WDCBOMHD.CNPACKAGESPEC AS HDCNPACKAGESPEC, WDCBOMHD.EXTERIDTYPE AS HDEXTERIDTYPE, WDCBOMDT.COMPANY AS DTCOMPANY,";
                sqlQuery += " WDCBOMHD.OWNERGLN AS HDOWNERGLN, WDCBOMHD.PRODUCERGLN AS HDPRODUCERGLN, WDCBOMHD.VENDORGLN AS HDVENDORGLN, ";
                sqlQuery += " WDCBOMDT.FILTERVAL AS DTFILTERVAL, ";
                sqlQuery += " WDCBOMHD.TLITEMCODE AS HDTLITEMCODE, WDCBOMHD.NTIN AS HDNTIN , WDCBOMHD.NHRN AS HDNHRN,";
                sqlQuery += " WDCBOMDT.PARTKEYVAL AS DTPARTKEYVAL, WDCBOMDT.PARTITEM AS DTPARTITEM,";
                sqlQuery += " WDCBOMHD.AGGRNOCHILD AS HDAGGRNOCHILD, WDCBOMDT.REUSEDSN AS DTREUSEDSN,";
                sqlQuery += " WDCBOMDT.ALLFREESN AS DTALLFREESN, WDCBOMDT.PPCM AS DTPPCM";
                // Header and detail rows are matched on both material id and plant, so the same
                // material in another plant never joins in.
                sqlQuery += " FROM  WDCBOMDT INNER JOIN WDCBOMHD ON WDCBOMDT.MATID = WDCBOMHD.MATID AND WDCBOMDT.PNTID = WDCBOMHD.PNTID ";
                sqlQuery += " WHERE WDCBOMDT.PNTID = @parPntid";
                // Filter precedence: with a pack type, the material id wins over the product id.
                // For example MATID "M1", PRODID "P1", pack type "EA" gives MATID = @parMatid AND
                // QTYUOM = @parPackTyp, and the product id is ignored.
                if (!string.IsNullOrEmpty(parPackTyp))
                {
                    if (!string.IsNullOrEmpty(parMatid))
                        sqlQuery += " AND  WDCBOMDT.MATID = @parMatid AND WDCBOMDT.QTYUOM = @parPackTyp";
                    else
                    {
                        if (!string.IsNullOrEmpty(parProdid))
                            sqlQuery += " AND WDCBOMDT.PRODID = @parProdid AND WDCBOMDT.QTYUOM = @parPackTyp";
                    }
                }
                else
                {
                    // Without a pack type, both ids give both filters, a product id alone gives
                    // PRODID, and otherwise the material id is used; the outer check guarantees at
                    // least one id is non-empty here.
                    if (!string.IsNullOrEmpty(parMatid) && !string.IsNullOrEmpty(parProdid))
                        sqlQuery += " AND  WDCBOMDT.MATID = @parMatid AND WDCBOMDT.PRODID = @parProdid";
                    else
                    {
                        if (!string.IsNullOrEmpty(parProdid))
                            sqlQuery += " AND WDCBOMDT.PRODID = @parProdid";
                        else
                        {
                            sqlQuery += " AND  WDCBOMDT.MATID = @parMatid";
                        }
                    }
                }

            }
                        
            // The declared sizes (6 for plant and pack type, 20 for the ids) set the varchar
            // length sent to the server for each value.
            sqlParams[0] = new SqlParameter();
            sqlParams[0].ParameterName = "@parPntid";
            sqlParams[0].SqlDbType = SqlDbType.VarChar;
            sqlParams[0].Size = 6;
            sqlParams[0].Value = parPntid;

            sqlParams[1] = new SqlParameter();
            sqlParams[1].ParameterName = "@parProdid";
            sqlParams[1].SqlDbType = SqlDbType.VarChar;
            sqlParams[1].Size = 20;
            sqlParams[1].Value = parProdid;

            sqlParams[2] = new SqlParameter();
            sqlParams[2].ParameterName = "@parMatid";
            sqlParams[2].SqlDbType = SqlDbType.VarChar;
            sqlParams[2].Size = 20;
            sqlParams[2].Value = parMatid;

            sqlParams[3] = new SqlParameter();
            sqlParams[3].ParameterName = "@parPackTyp";
            sqlParams[3].SqlDbType = SqlDbType.VarChar;
            sqlParams[3].Size = 6;
            sqlParams[3].Value = parPackTyp;

            // The caller must pass SqlString and GetSqlCustParameter() together, because the text
            // refers to the @ names set above.
            sqlReturn.SqlString = sqlQuery;
            sqlReturn.SetSqlCustParameter(sqlParams);

            return sqlReturn;
        }

        /// <summary>
        /// WDCBOMDT
        /// </summary>
        public static SqlParam GetWDCBOMDTPAR(string parPntid, string parMatid, string parQtyuom, string parFieldname)
        {
            // Looks up one extra field value for a material and unit of measure, keyed by field
            // name.
            SqlParam sqlReturn = new SqlParam();
            SqlParameter[] sqlParams = new SqlParameter[4];
            string sqlQuery = string.Empty;
            // TOP 1 without ORDER BY: if several rows match, which one is returned is not fixed.
            sqlQuery = "SELECT TOP 1 FIELDVALUE FROM  WDCBOMDTPAR ";
            sqlQuery += " WHERE PNTID = @parPntid AND MATID = @parMatid AND QTYUOM = @parQTYUOM AND FIELDNAME = @parFieldname";

            sqlParams[0] = new SqlParameter();
            sqlParams[0].ParameterName = "@parPntid";
            sqlParams[0].SqlDbType = SqlDbType.VarChar;
            sqlParams[0].Size = 6;
            sqlParams[0].Value = parPntid;

            sqlParams[1] = new SqlParameter();
            sqlParams[1].ParameterName = "@parMatid";
            sqlParams[1].SqlDbType = SqlDbType.VarChar;
            sqlParams[1].Size = 20;
            sqlParams[1].Value = parMatid;

            sqlParams[2] = new SqlParameter();
            sqlParams[2].ParameterName = "@parQtyuom";
            sqlParams[2].SqlDbType = SqlDbType.VarChar;
            sqlParams[2].Size = 6;
            sqlParams[2].Value = parQtyuom;

            sqlParams[3] = new SqlParameter();
            sqlParams[3].ParameterName = "@parFieldname";
            sqlParams[3].SqlDbType = SqlDbType.VarChar;
            sqlParams[3].Size = 100;
            sqlParams[3].Value = parFieldname;

            sqlReturn.SqlString = sqlQuery;
            sqlReturn.SetSqlCustParameter(sqlParams);

            return sqlReturn;
        }
        /// <summary>
        /// Get Company
        /// </summary>
        public static SqlParam GetSUBCOMPANY(string parPntid, string parKeyval)
        {
            // Passing an empty TOP clause leaves the SELECT without a row limit, so every matching
            // company row is returned.
            return GetSUBCOMPANY(parPntid, parKeyval, "");
        }
        /// <summary>
        /// Get Company
        /// </summary>
        public static SqlParam GetSUBCOMPANY(string parPntid, string parKeyval, string strTop)
        {
            SqlParam sqlReturn = new SqlParam();
            SqlParameter[] sqlParams = new SqlParameter[2];

            // strTop is spliced into the SQL text, so it must be empty or whitespace, or match
            // forms such as "TOP 1", "top (5)" or "TOP 10 PERCENT" (any case, extra spaces
            // allowed). "TOP 1; SELECT" fails the match and throws ArgumentException before any
            // SQL is built.
            if (!string.IsNullOrWhiteSpace(strTop) && !Regex.IsMatch(strTop, @"^\s*TOP(\s*\(\s*\d+\s*\)|\s+\d+)(\s+PERCENT)?\s*$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant))
                throw new ArgumentException("Invalid TOP clause.", "strTop");

            // With an empty strTop the text becomes " SELECT  COMPANY, …", which is still valid
            // SQL.
            string sqlQuery = string.Format(" SELECT {0} COMPANY, PARAM1, PARAM2 , PARAM3 , PARAM4 , PARAM5, PARAM6, PARAM7, PARAM8 FROM  ADCCOMPANY ", strTop);
            sqlQuery += " WHERE PNTID = @parPntid";
            sqlQuery += " AND KEYVAL = @parKeyval";

            sqlParams[0] = new SqlParameter();
            sqlParams[0].ParameterName = "@parPntid";
            sqlParams[0].SqlDbType = SqlDbType.VarChar;
            sqlParams[0].Size = 6;
            sqlParams[0].Value = parPntid;

            sqlParams[1] = new SqlParameter();
            sqlParams[1].ParameterName = "@parKeyval";
            sqlParams[1].SqlDbType = SqlDbType.VarChar;
            sqlParams[1].Size = 20;
            sqlParams[1].Value = parKeyval;

            sqlReturn.SqlString = sqlQuery;
            sqlReturn.SetSqlCustParameter(sqlParams);
            return sqlReturn;
        }

        /// <summary>
        /// Printer
        /// </summary>
        public static SqlParam GetFDCMACPRN_Printer(string parPntid, string parMacgrp, string parMacid, string parLabeltype)
        {
            // Returns only PRNNAM, the printer name for a plant, machine group, label type and
            // optionally a machine.
            SqlParam sqlReturn = new SqlParam();
            SqlParameter[] sqlParams = new SqlParameter[4];

            string sqlQuery = "SELECT PRNNAM FROM  FDCMACPRN ";
            sqlQuery += " WHERE (PNTID = @parPntid)";
            sqlQuery += " AND (MACGRP = @parMacgrp)";
            // An empty machine id leaves MACID out of the filter, so every printer of the group
            // with that label type matches.
            if(!string.IsNullOrEmpty(parMacid))
                sqlQuery += " AND (MACID = @parMacid)";
            sqlQuery += " AND (LABELTYPE = @parLabeltype)";

            sqlParams[0] = new SqlParameter();
            sqlParams[0].ParameterName = "@parPntid";
            sqlParams[0].SqlDbType = SqlDbType.VarChar;
            sqlParams[0].Size = 6;
            sqlParams[0].Value = parPntid;

            sqlParams[1] = new SqlParameter();
            sqlParams[1].ParameterName = "@parMacgrp";
            sqlParams[1].SqlDbType = SqlDbType.VarChar;
            sqlParams[1].Size = 20;
            sqlParams[1].Value = parMacgrp;

            // The machine-id parameter is attached even when the MACID filter was skipped above.
            sqlParams[2] = new SqlParameter();
            sqlParams[2].ParameterName = "@parMacid";
            sqlParams[2].SqlDbType = SqlDbType.VarChar;
            sqlParams[2].Size = 6;
            sqlParams[2].Value = parMacid;

            sqlParams[3] = new SqlParameter();
            sqlParams[3].ParameterName = "@parLabeltype";
            sqlParams[3].SqlDbType = SqlDbType.VarChar;
            sqlParams[3].Size = 50;

            sqlParams[3].Value = parLabeltype;

            sqlReturn.SqlString = sqlQuery;
            sqlReturn.SetSqlCustParameter(sqlParams);
            return sqlReturn;
        }

        /// <summary>
        /// Returns TWDCTRAN rows in status 'I' for a plant, IP text and type, newest CREDAT first,
        /// optionally narrowed by GTIN and serial number.
        /// </summary>
        public static SqlParam GetTWDCTRAN(string parPntid, string parIp, string parType, string parGtin, string parSerial)
        {
            SqlParam sqlReturn = new SqlParam();
            SqlParameter[] sqlParams = new SqlParameter[5];

            string sqlQuery = " SELECT * FROM  TWDCTRAN ";
            sqlQuery += " WHERE PNTID = @parPntid";
            sqlQuery += " AND TXTIP = @parIp";
            sqlQuery += " AND TYPE = @parType";
            // Only rows whose STATUS is 'I' are returned.
            sqlQuery += " AND STATUS = 'I'";
            // Empty GTIN or serial arguments drop that filter instead of matching empty values.
            if (!string.IsNullOrEmpty(parGtin))
                sqlQuery += " AND GTIN = @parGtin";
            if (!string.IsNullOrEmpty(parSerial))
                sqlQuery += " AND SERNO = @parSerial";
            // Newest first, so a caller that needs only the latest entry reads row 0.
            sqlQuery += " ORDER BY CREDAT DESC";

            // All five parameters are attached whatever filters were appended; the text refers
            // only to those it uses.
            sqlParams[0] = new SqlParameter();
            sqlParams[0].ParameterName = "@parPntid";
            sqlParams[0].SqlDbType = SqlDbType.VarChar;
            sqlParams[0].Size = 6;
            sqlParams[0].Value = parPntid;

            sqlParams[1] = new SqlParameter();
            sqlParams[1].ParameterName = "@parIp";
            sqlParams[1].SqlDbType = SqlDbType.VarChar;
            sqlParams[1].Size = 50;
            sqlParams[1].Value = parIp;

            sqlParams[2] = new SqlParameter();
            sqlParams[2].ParameterName = "@parType";
            sqlParams[2].SqlDbType = SqlDbType.VarChar;
            sqlParams[2].Size = 6;
            sqlParams[2].Value = parType;

            sqlParams[3] = new SqlParameter();
            sqlParams[3].ParameterName = "@parGtin";
            sqlParams[3].SqlDbType = SqlDbType.VarChar;
            sqlParams[3].Size = 20;
            sqlParams[3].Value = parGtin;

            sqlParams[4] = new SqlParameter();
            sqlParams[4].ParameterName = "@parSerial";
            sqlParams[4].SqlDbType = SqlDbType.VarChar;
            sqlParams[4].Size = 20;
            sqlParams[4].Value = parSerial;

            sqlReturn.SqlString = sqlQuery;
            sqlReturn.SetSqlCustParameter(sqlParams);
            return sqlReturn;
        }
        /// <summary>
        /// Selects status 'I' TWDCTRAN rows of a plant by GTIN and/or serial number, in no set
        /// order; with both empty it matches every 'I' row of the plant.
        /// </summary>
        public static SqlParam checkGtinSernoTWDCTRAN(string parPntid, string parType, string parGtin, string parSerial)
        {
            SqlParam sqlReturn = new SqlParam();
            SqlParameter[] sqlParams = new SqlParameter[4];

            string sqlQuery = " SELECT * FROM  TWDCTRAN ";
            sqlQuery += " WHERE PNTID = @parPntid";
            if (!string.IsNullOrEmpty(parGtin))
                sqlQuery += " AND GTIN = @parGtin";
            if (!string.IsNullOrEmpty(parSerial))
                sqlQuery += " AND SERNO = @parSerial";
            sqlQuery += " AND STATUS = 'I'";

            sqlParams[0] = new SqlParameter();
            sqlParams[0].ParameterName = "@parPntid";
            sqlParams[0].SqlDbType = SqlDbType.VarChar;
            sqlParams[0].Size = 6;
            sqlParams[0].Value = parPntid;

            sqlParams[1] = new SqlParameter();
            sqlParams[1].ParameterName = "@parGtin";
            sqlParams[1].SqlDbType = SqlDbType.VarChar;
            sqlParams[1].Size = 20;
            sqlParams[1].Value = parGtin;

            sqlParams[2] = new SqlParameter();
            sqlParams[2].ParameterName = "@parSerial";
            sqlParams[2].SqlDbType = SqlDbType.VarChar;
            sqlParams[2].Size = 20;
            sqlParams[2].Value = parSerial;

            sqlParams[3] = new SqlParameter();
            sqlParams[3].ParameterName = "@parType";
            sqlParams[3].SqlDbType = SqlDbType.VarChar;
            sqlParams[3].Size = 6;
            sqlParams[3].Value = parType;

            sqlReturn.SqlString = sqlQuery;
            sqlReturn.SetSqlCustParameter(sqlParams);
            return sqlReturn;
        }

        #endregion
        
        /// <summary>
        /// GetUnitStatus
        /// </summary>
        public string GetUnitStatus(string parPntId,string parLineUnit,string parLevel)
        {
            // The Result string is built in fixed-width pieces: a 10-character reason code, then
            // either the order fields or a run of spaces, so the caller can read columns by
            // position.
            string Result = string.Empty;
            string sqlQuery = string.Empty;
            string ENDTR = " ";
            string strQtyord = string.Empty;
            string strQtycmp = string.Empty;
            string strQtycmpTot = string.Empty;
            string strQtyScrap = string.Empty;
            string strQtycmpOrd = string.Empty;
            string strQtyline = string.Empty;
            string strQyLn = string.Empty;
            bool tBla4FCTstatus = false;
            try
            {
                // The machine group and machine id both come from the line-unit string; an empty
                // machine id switches to group-level status.
                string strMacgrp = ConfigurablePlugin.GetReaderName(parLineUnit);
                string strMacid = ConfigurablePlugin.GetUnitName(parLineUnit);
                // Any level other than "2" skips everything and returns the empty string.
                if (parLevel == "2")
                {
                    if (!string.IsNullOrEmpty(strMacid))
                    {
                        // With a machine id: the latest FDCMACTR row for that machine (highest
                        // TRNSEQ), excluding ORDTYP 'W', joined to the machine's FDCMCMST row for
                        // its status and reason code. Quantities are cast to int so they print
                        // without decimals.
                        sqlQuery = "select top 1 m1.MATID,cast(m1.QTYORD as int) as QTYORD, cast(m1.QTYCMP as int) as QTYCMP,m1.ORDID,m1.LINID,m2.STAID,m2.RSNCOD,m1.PRODID,cast(m1.QTYSTR as int) as QTYSTR,m1.TRNSTA,m1.MACID,m1.ORDTYP from FDCMACTR as m1, FDCMCMST as m2";
                        sqlQuery += " where m1.PNTID=@parPntId and m1.MACGRP=@parMacgrp and m1.MACID=@parMacid and m1.ORDTYP <> 'W'";
                        sqlQuery += " and (m2.PNTID=m1.PNTID) and (m2.MACGRP=m1.MACGRP) and (m2.MACID= m1.MACID)";
                        sqlQuery += " ORDER BY TRNSEQ DESC";
                    }
                    else
                    {
                        // Without a machine id, the highest RSNCOD over the whole machine group is
                        // used as the group status.
                        sqlQuery = "select max(RSNCOD) from FDCMCMST";
                        sqlQuery += " where PNTID=@parPntId and MACGRP=@parMacgrp";
                    }

                    // Null arguments are sent as empty strings; the group query does not use
                    // @parMacid, but it is attached anyway.
                    SqlParameter[] tStatusParams = new SqlParameter[3];
                    tStatusParams[0] = new SqlParameter();
                    tStatusParams[0].ParameterName = "@parPntId";
                    tStatusParams[0].SqlDbType = SqlDbType.VarChar;
                    tStatusParams[0].Value = parPntId ?? string.Empty;

                    tStatusParams[1] = new SqlParameter();
                    tStatusParams[1].ParameterName = "@parMacgrp";
                    tStatusParams[1].SqlDbType = SqlDbType.VarChar;
                    tStatusParams[1].Value = strMacgrp ?? string.Empty;

                    tStatusParams[2] = new SqlParameter();
                    tStatusParams[2].ParameterName = "@parMacid";
                    tStatusParams[2].SqlDbType = SqlDbType.VarChar;
                    tStatusParams[2].Value = strMacid ?? string.Empty;

                    SqlParam tStatusSql = new SqlParam();
                    tStatusSql.SqlString = sqlQuery;
                    tStatusSql.SetSqlCustParameter(tStatusParams);

                    SqlQueryResult tQr = ExecuteQuery(tStatusSql.SqlString, tStatusSql.GetSqlCustParameter());
                    if (tQr.IsSuccess)
                    {
                        if (tQr.Table.Rows.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(strMacid))
                            {
                                // The reason code is padded to 10 characters to start the
                                // fixed-width line, e.g. "3" becomes "3" followed by nine spaces.
                                Result = tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("RSNCOD")].ToString().PadRight(10, ' ');
                            }
                            else
                            {
                                Result = tQr.Table.Rows[0].ItemArray[0].ToString().PadRight(10, ' ');
                            }
                            strQtyord = "";
                            strQtycmp = "";
                            strQtycmpTot = "";
                            if (!string.IsNullOrEmpty(strMacid))
                            {
                                // Order type "S" reads ordered and completed quantities from the
                                // order header; other types read the order line, using its QTYSTR
                                // as the ordered amount.
                                if (tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDTYP")].ToString() == "S")
                                {
                                    // Only the plant, order id, a row count of 1 and the order
                                    // type are passed; the other arguments are empty or
                                    // default(DateTime).
                                    SqlParam tSql = SqlManager.GetFDCWORHD(parPntId, "", tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDID")].ToString(), "", default(DateTime), default(DateTime), 1, tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDTYP")].ToString());
                                    SqlQueryResult tQrInTbl = ExecuteQuery(tSql.SqlString, tSql.GetSqlCustParameter());
                                    if (tQrInTbl.IsSuccess)
                                    {
                                        if (tQrInTbl.Table.Rows.Count > 0)
                                        {
                                            strQtyord = tQrInTbl.Table.Rows[0].ItemArray[tQrInTbl.Table.Columns.IndexOf("QTYORD")].ToString();
                                            strQtycmp = tQrInTbl.Table.Rows[0].ItemArray[tQrInTbl.Table.Columns.IndexOf("QTYCMP")].ToString();
                                        }
                                    }
                                    // For type "S" the line totals are fixed at "0" and the
                                    // machine counter at "0/0".
                                    tQrInTbl = null;
                                    strQtycmpTot = "0";
                                    strQtyScrap = "0";
                                    strQyLn = "0/0";
                                }
                                else
                                {
                                    // The order-line lookup adds the line id from the machine row
                                    // to the plant, order id and order type.
                                    SqlParam tSql = SqlManager.GetFDCWORDT(parPntId, "", tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDID")].ToString(), "", default(DateTime), default(DateTime), "", "", 1, tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("LINID")].ToString(), tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDTYP")].ToString(), "", "");
                                    SqlQueryResult tQrInTbl = ExecuteQuery(tSql.SqlString, tSql.GetSqlCustParameter());
                                    if (tQrInTbl.IsSuccess)
                                    {
                                        if (tQrInTbl.Table.Rows.Count > 0)
                                        {
                                            strQtyord = tQrInTbl.Table.Rows[0].ItemArray[tQrInTbl.Table.Columns.IndexOf("QTYSTR")].ToString();
                                            strQtycmp = tQrInTbl.Table.Rows[0].ItemArray[tQrInTbl.Table.Columns.IndexOf("QTYCMP")].ToString();
                                        }
                                    }
                                    tQrInTbl = null;
                                    // GetFDCMACTR_Qty_Sum returns SQL text, run here without
                                    // parameters; its QTYTOTCMP and QTYTOTSCR columns give the
                                    // order's total completed and scrap quantities over the
                                    // machine transactions.
                                    strQtycmpOrd = GetFDCMACTR_Qty_Sum(parPntId, tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDTYP")].ToString(), tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDID")].ToString(), tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("LINID")].ToString(), strMacgrp, tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("MACID")].ToString());
                                    SqlQueryResult tQrInTbls = ExecuteQuery(strQtycmpOrd);
                                    if (tQrInTbls.IsSuccess)
                                    {
                                        strQtycmpTot = tQrInTbls.Table.Rows[0].ItemArray[tQrInTbls.Table.Columns.IndexOf("QTYTOTCMP")].ToString();
                                        strQtyScrap = tQrInTbls.Table.Rows[0].ItemArray[tQrInTbls.Table.Columns.IndexOf("QTYTOTSCR")].ToString();
                                    }
                                    tQrInTbls = null;
                                    // The machine's own counter: its QTYCMP over its QTYSTR from
                                    // the latest transaction, e.g. "25/100".
                                    strQyLn = tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("QTYCMP")].ToString() + "/" + tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("QTYSTR")].ToString();
                                }
                                // Order quantity shows as completed/ordered, e.g. QTYCMP 40 and
                                // QTYSTR 100 give "40/100" padded to 18 characters.
                                strQtyord = strQtycmp + "/" + strQtyord;
                                strQtyord = strQtyord.PadRight(18, ' ');
                                // Line quantity shows as completed+scrap, e.g. "350+12", padded to
                                // 18 like the other quantity fields.
                                strQtyline = strQtycmpTot + "+" + strQtyScrap;
                                strQyLn = strQyLn.PadRight(18, ' ');
                                strQtyline = strQtyline.PadRight(18, ' ');
                                // Transaction states NOASS and CONF replace the whole result,
                                // reason code included, with "0" and blank fields; any other state
                                // appends the order details after the reason code.
                                if (tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("TRNSTA")].ToString() != "NOASS" && tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("TRNSTA")].ToString() != "CONF")
                                {
                                    if (tBla4FCTstatus)
                                        Result += string.Format(CultureInfo.InvariantCulture, " Order:{0}/{1}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDID")].ToString().PadRight(16, ' '), tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("LINID")].ToString().PadLeft(2, ' '), strQtyord, strQyLn, strQtyline, tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("PRODID")].ToString().PadLeft(14, ' '));
                                    else
                                        Result += string.Format(CultureInfo.InvariantCulture, " Order:{0}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("ORDID")].ToString().PadRight(16, ' '), ENDTR.PadLeft(1, ' '), strQtyord, strQyLn, strQtyline, tQr.Table.Rows[0].ItemArray[tQr.Table.Columns.IndexOf("PRODID")].ToString().PadLeft(14, ' '));
                                }
                                else
                                {
                                    // The blank template keeps the same field widths as the filled
                                    // one, so the line length does not depend on whether an order
                                    // is shown.
                                    if (tBla4FCTstatus)
                                        Result = "0".PadRight(10, ' ') + string.Format(CultureInfo.InvariantCulture, " Order:{0}/{1}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", ENDTR.PadLeft(16, ' '), ENDTR.PadLeft(2, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(14, ' '));
                                    else
                                        Result = "0".PadRight(10, ' ') + string.Format(CultureInfo.InvariantCulture, " Order:{0}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", ENDTR.PadLeft(16, ' '), ENDTR.PadLeft(1, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(14, ' '));
                                }

                            }
                            else
                            {
                                // For a group without a machine id, only the reason code is shown,
                                // followed by spaces that fill the place of the order fields.
                                if (tBla4FCTstatus)
                                    Result += ENDTR.PadLeft(136, ' ');
                                else
                                    Result += ENDTR.PadLeft(133, ' ');
                            }

                        }
                        else
                        {
                            // No rows found: the reason code becomes "0" and the fields are left
                            // blank, using the same layout as with data.
                            if (!string.IsNullOrEmpty(strMacid))
                            {
                                if (tBla4FCTstatus)
                                    Result = "0".PadRight(10, ' ') + string.Format(CultureInfo.InvariantCulture, " Order:{0}/{1}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", ENDTR.PadLeft(16, ' '), ENDTR.PadLeft(2, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(14, ' '));
                                else
                                    Result = "0".PadRight(10, ' ') + string.Format(CultureInfo.InvariantCulture, " Order:{0}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", ENDTR.PadLeft(16, ' '), ENDTR.PadLeft(1, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(14, ' '));
                            }
                            else
                            {
                                // Group level with no rows: "0" padded to 10 followed by the same
                                // run of spaces as the filled group line.
                                if (tBla4FCTstatus)
                                    Result = "0".PadRight(10, ' ') + ENDTR.PadLeft(136, ' ');
                                else
                                    Result = "0".PadRight(10, ' ') + ENDTR.PadLeft(133, ' ');
                            }
                        }
                    }
                    else
                    {
                        // A failed status query gives the same output as an empty result, so the
                        // caller cannot tell the two apart.
                        if (!string.IsNullOrEmpty(strMacid))
                        {
                            if (tBla4FCTstatus)
                                Result = "0".PadRight(10, ' ') + string.Format(CultureInfo.InvariantCulture, " Order:{0}/{1}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", ENDTR.PadLeft(16, ' '), ENDTR.PadLeft(2, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(14, ' '));
                            else
                                Result = "0".PadRight(10, ' ') + string.Format(CultureInfo.InvariantCulture, " Order:{0}  Order Qty:{2}  Last RTS:{3}  Line Qty:{4}  Gtin:{5} ", ENDTR.PadLeft(16, ' '), ENDTR.PadLeft(1, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(18, ' '), ENDTR.PadLeft(14, ' '));
                        }
                        else
                        {
                            if (tBla4FCTstatus)
                                Result = "0".PadRight(10, ' ') + ENDTR.PadLeft(136, ' ');
                            else
                                Result = "0".PadRight(10, ' ') + ENDTR.PadLeft(133, ' ');
                        }
                    }
                }
            }
            catch
            {
                // Any exception gives plain "0", without the padding used elsewhere, so the result
                // is shorter than a normal line.
                Result = "0";
            }
            return Result;
        }

        /// <summary>
        /// Returns SQL text, not a SqlParam: every string value is inlined through EscapeSqlValue
        /// and partop is formatted as an integer. Filters are applied only for non-empty arguments,
        /// except parPPM, which always adds an STAID bound.
        /// </summary>
        public static string GetADCCOUNT(string parPntid, string parTRNTYP, string parKeyval, string parCNTVAL1, string parCNTVAL2, string parCNTTYP, string parSTAID, int partop, string origin, string stareq, string parPPM)
        {
            // partop is formatted with the invariant culture so the TOP count is plain digits,
            // e.g. 50 becomes "TOP 50".
            string sqlQuery = " SELECT TOP " + partop.ToString(CultureInfo.InvariantCulture) + "  CNTVAL, CNTTYP, LINID, STRPOS, STPPOS, CNTID, ";
            sqlQuery += "STAID , RANDOM, CREDAT , UPDDAT ,CNTLEN, ORIGIN, STAREQ, ";
            sqlQuery += "INTERVAL, THRESHOLD, CLINAM, CLIVAL1, CLIVAL2, CLIVAL3, CLIVAL4, ID, PREFIX, FILTERVAL  FROM   ";

            // Only when both the key value and the transaction type are given does the query join
            // ADCTRNCD, matching its TRNKEY to the counter type and filtering by plant, type and
            // key.
            if ((!string.IsNullOrEmpty(parKeyval)) && (!String.IsNullOrEmpty(parTRNTYP)))
            {
                sqlQuery += " ADCTRNCD INNER JOIN  ADCCOUNT ON ADCTRNCD.PNTID = ADCCOUNT.PNTID AND ADCTRNCD.TRNKEY = ADCCOUNT.CNTTYP ";
                sqlQuery += " WHERE (ADCTRNCD.PNTID = '" + EscapeSqlValue(parPntid) + "') AND (ADCTRNCD.TRNTYP = '" + EscapeSqlValue(parTRNTYP) + "') AND (ADCTRNCD.KEYVAL = '" + EscapeSqlValue(parKeyval) + "') ";
            }
            else
            {
                // Without that pair, counters are read straight from ADCCOUNT for the plant,
                // leaving out counter type 'ORDERID'.
                sqlQuery += " ADCCOUNT  ";
                sqlQuery += " WHERE (ADCCOUNT.PNTID = '" + EscapeSqlValue(parPntid) + "')";
                sqlQuery += " AND (ADCCOUNT.CNTTYP <> 'ORDERID')";
            }

            if ((!string.IsNullOrEmpty(parCNTVAL1)))
            {
                // '*' is accepted as a wildcard and turned into the SQL '%' before escaping, e.g.
                // "AB*" gives CNTVAL LIKE 'AB%'.
                parCNTVAL1 = parCNTVAL1.Replace("*", "%");
                if ((parCNTVAL1.Contains("%")))
                {
                    sqlQuery += " AND (ADCCOUNT.CNTVAL LIKE '" + EscapeSqlValue(parCNTVAL1) + "')";
                }
                else
                {
                    if ((!string.IsNullOrEmpty(parCNTVAL2)))
                    {
                        // Two values without a wildcard give an inclusive range compared as text,
                        // e.g. "100" and "199" match CNTVAL from '100' up to '199'.
                        sqlQuery += " AND (ADCCOUNT.CNTVAL >= '" + EscapeSqlValue(parCNTVAL1) + "' AND ADCCOUNT.CNTVAL <= '" + EscapeSqlValue(parCNTVAL2) + "')";
                    }
                    else
                        sqlQuery += " AND (ADCCOUNT.CNTVAL = '" + EscapeSqlValue(parCNTVAL1) + "')";
                }
            }
            else
            {
                // A second value alone sets only an upper bound, inclusive.
                if ((!string.IsNullOrEmpty(parCNTVAL2)))
                {
                    sqlQuery += " AND (ADCCOUNT.CNTVAL <= '" + EscapeSqlValue(parCNTVAL2) + "')";
                }
            }

            if ((!string.IsNullOrEmpty(parCNTTYP)))
            {
                sqlQuery += " AND (ADCCOUNT.CNTTYP = '" + EscapeSqlValue(parCNTTYP) + "')";
            }

            if ((!string.IsNullOrEmpty(parSTAID)))
            {
                sqlQuery += " AND (ADCCOUNT.STAID = '" + EscapeSqlValue(parSTAID) + "')";
            }

            if ((!string.IsNullOrEmpty(origin)))
            {
                sqlQuery += " AND (ADCCOUNT.ORIGIN = '" + EscapeSqlValue(origin) + "')";
            }

            if ((!string.IsNullOrEmpty(stareq)))
            {
                sqlQuery += " AND (ADCCOUNT.STAREQ = '" + EscapeSqlValue(stareq) + "')";
            }
            // Only the exact string "0" selects STAID below 10; any other value, null included,
            // selects STAID of 10 or more. STAID is cast to int for this comparison.
            if (parPPM == "0")
            {
                sqlQuery += " AND (CAST (ADCCOUNT.STAID as int) < 10)";
            }
            else
            {
                sqlQuery += " AND (CAST (ADCCOUNT.STAID as int) >= 10)";
            }

            // Sorted by counter value, then filter value and line id, so rows come back in a
            // stable order for the same data.
            sqlQuery += " ORDER BY ADCCOUNT.CNTVAL, ADCCOUNT.FILTERVAL, ADCCOUNT.LINID ";

            return sqlQuery;
        }

        public static string GetADCSNLIST(string parId, string parSTAID, string parORDID, string parORDLINID, string parCNTID1, string parCNTID2, string parTop)
        {
            int topRows;
            // A parTop that is not an integer becomes "0", so TOP 0 returns no rows; e.g. "abc"
            // gives TOP 0 and "20" gives TOP 20.
            string safeTop = int.TryParse(parTop, NumberStyles.Integer, CultureInfo.InvariantCulture, out topRows) ? topRows.ToString(CultureInfo.InvariantCulture) : "0";
            string sqlQuery = " SELECT TOP " + safeTop + " ID, ";
            // STANAM is looked up per row from ADCSTATU, using the SNLIST status table and the
            // row's STAID.
            sqlQuery += "( SELECT top 1 ADCSTATU.STANAM FROM ADCSTATU WHERE (ADCSTATU.TABNAM = 'SNLIST') AND (ADCSTATU.STAID = ADCSNLIST.STAID)) as STANAM,";
            // parId must not be null, because ToString() is called on it before escaping.
            sqlQuery += "CNTID, ORDTYP, ORDID, ORDLINID  FROM ADCSNLIST WHERE ID = '" + EscapeSqlValue(parId.ToString()) + "'";

            // STAID is inlined without EscapeSqlValue, so it is added only when
            // StringValidator.IsPositiveDecimal accepts it; other values drop the filter instead
            // of failing.
            if (!string.IsNullOrEmpty(parSTAID) && StringValidator.IsPositiveDecimal(parSTAID)) sqlQuery += string.Format(" AND ADCSNLIST.STAID = '{0}'", parSTAID);
            if (!string.IsNullOrEmpty(parORDID)) sqlQuery += string.Format(" AND ORDID = '{0}'", EscapeSqlValue(parORDID));
            if (!string.IsNullOrEmpty(parORDLINID)) sqlQuery += string.Format(" AND ORDLINID = '{0}'", EscapeSqlValue(parORDLINID));
            // CNTID bounds are inlined as bare numbers and follow the same rules as the counter
            // values in GetADCCOUNT: both give an inclusive range, the first alone gives equality,
            // the second alone gives an upper bound. A value that fails the check counts as
            // absent, e.g. "5" and "x" give CNTID = 5.
            if (!string.IsNullOrEmpty(parCNTID1) && StringValidator.IsPositiveDecimal(parCNTID1))
            {
                if (!string.IsNullOrEmpty(parCNTID2) && StringValidator.IsPositiveDecimal(parCNTID2))
                {
                    sqlQuery += string.Format(" AND (CNTID >= {0} AND CNTID <= {1})", parCNTID1, parCNTID2);
                }
                else
                    sqlQuery += string.Format(" AND CNTID = {0}", parCNTID1);
            }
            else
            {
                // Only the upper bound is valid here, so just CNTID <= that value is added.
                if (!string.IsNullOrEmpty(parCNTID2) && StringValidator.IsPositiveDecimal(parCNTID2))
                {
                    sqlQuery += string.Format(" AND CNTID <= {0}", parCNTID2);
                }
            }

            return sqlQuery;
        }

        /// <summary>
        /// Counts the rows that GetADCSNLIST would match, without its TOP limit; the two filter
        /// blocks must stay the same for the count to agree with the list.
        /// </summary>
        public static string GetADCSNLIST_Count(string parId, string parSTAID, string parORDID, string parORDLINID, string parCNTID1, string parCNTID2)
        {
            // As in the list query, parId must be non-null and the id is the only filter that is
            // always present.
            string sqlQuery = " SELECT COUNT(*) FROM ADCSNLIST WHERE ID = '" + EscapeSqlValue(parId.ToString()) + "'";

            if (!string.IsNullOrEmpty(parSTAID) && StringValidator.IsPositiveDecimal(parSTAID)) sqlQuery += string.Format(" AND ADCSNLIST.STAID = '{0}'", parSTAID);
            if (!string.IsNullOrEmpty(parORDID)) sqlQuery += string.Format(" AND ORDID = '{0}'", EscapeSqlValue(parORDID));
            if (!string.IsNullOrEmpty(parORDLINID)) sqlQuery += string.Format(" AND ORDLINID = '{0}'", EscapeSqlValue(parORDLINID));
            // Same CNTID rules as the list: an inclusive range, equality, or an upper bound, with
            // values that fail IsPositiveDecimal ignored.
            if (!string.IsNullOrEmpty(parCNTID1) && StringValidator.IsPositiveDecimal(parCNTID1))
            {
                if (!string.IsNullOrEmpty(parCNTID2) && StringValidator.IsPositiveDecimal(parCNTID2))
                {
                    sqlQuery += string.Format(" AND (CNTID >= {0} AND CNTID <= {1})", parCNTID1, parCNTID2);
                }
                else
                    sqlQuery += string.Format(" AND CNTID = {0}", parCNTID1);
            }
            else
            {
                if (!string.IsNullOrEmpty(parCNTID2) && StringValidator.IsPositiveDecimal(parCNTID2))
                {
                    sqlQuery += string.Format(" AND CNTID <= {0}", parCNTID2);
                }
            }

            return sqlQuery;
        }
    }
}
