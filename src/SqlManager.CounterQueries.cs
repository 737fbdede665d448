/*
 * Builds SQL statements for the AWMSTUTR, FDCMCMST, ADCCOUNT, ADCSNLIST, FDCWORDT and MESPARAMDT
 * tables. Most members are static builders that either return a SqlParam, holding SQL text plus a
 * parameter array attached through SetSqlCustParameter, or return a plain SQL string with values
 * inlined after EscapeSqlLiteral doubles their quotes. Callers execute these builders themselves.
 * Only the InsertFDCMCMST pair touches the database, running on the instance's _sqlConnection
 * after CheckConnection. Shared input conventions are that string inputs are trimmed, the text
 * "null" in any case marks a nullable numeric column as DBNull, and numbers are parsed with the
 * invariant culture.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Data Layer
    /// </summary>
    public partial class SqlManager : IDisposable
    {
        #region "Queries"

        /// <summary>
        /// Builds a single-row AWMSTUTR insert from a fixed array of 16 parameters. Every string
        /// argument except parIdmst and parQtyBox is trimmed unconditionally, so passing null for
        /// any of them throws NullReferenceException before a SqlParam is returned.
        /// </summary>
        public static SqlParam InsertAWMSTUTR2(string parPlantId, string parMacGrp, string parMacid,
                                              string parOrdTyp, string parOrdid, string parOrdLine,
                                              string parMattyp, string parItemId, string parSerno,
                                              string parIdmst, string parQty, string parQtyUom,
                                              string parItemStaid, string parQtyBox, string parStaid)
        {
            SqlParam sqlParam = new SqlParam();

            sqlParam.SqlString = "INSERT INTO AWMSTUTR (PNTID,MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,ITEMID,SERNO,IDMST,QTYTRA,QTYUOM,STAID,CREDAT,LINSTU,QTYBOX) " +
                               "VALUES (@PNTID,@MACGRP,@MACID,@ORDTYP,@ORDID,@LINID,@MATTYP,@ITEMID,@SERNO,@IDMST,@QTYTRA,@QTYUOM,@STAID,@CREDAT,@LINSTU,@QTYBOX)";
            // The appended SELECT makes the batch return the identity value generated for the new
            // row as a one-column, one-row result, so callers read it with a scalar execution
            // rather than a row count.
            sqlParam.SqlString += " ; select @@IDENTITY";

            // The array length must match the 16 placeholders in the VALUES list; each slot below
            // is filled exactly once.
            SqlParameter[] oParam = new SqlParameter[16];
            oParam[0] = new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() };
            oParam[1] = new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacGrp.Trim() };
            oParam[2] = new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() };
            oParam[3] = new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdTyp.Trim() };
            oParam[4] = new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdid.Trim() };
            oParam[5] = new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() };
            oParam[6] = new SqlParameter { ParameterName = "@MATTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parMattyp.Trim() };
            oParam[7] = new SqlParameter { ParameterName = "@ITEMID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parItemId.Trim() };
            oParam[8] = new SqlParameter { ParameterName = "@SERNO", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parSerno.Trim() };
            // IDMST becomes DBNull for null, empty or any casing of "null" with surrounding
            // spaces, such as " NULL ". Otherwise it is parsed as Int64, so " 42 " gives 42L and
            // "abc" throws FormatException.
            oParam[9] = new SqlParameter
            {
                ParameterName = "@IDMST",
                SqlDbType = SqlDbType.BigInt,
                IsNullable = true,
                Value = (string.IsNullOrEmpty(parIdmst) || parIdmst.Trim().ToLowerInvariant() == "null") ? (object)DBNull.Value : Convert.ToInt64(parIdmst.Trim(), CultureInfo.InvariantCulture)
            };
            // Invariant parsing means "1.5" gives 1.5m even when the thread culture uses a comma
            // as its decimal separator. A null parQty throws on Trim.
            oParam[10] = new SqlParameter { ParameterName = "@QTYTRA", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal(parQty.Trim(), CultureInfo.InvariantCulture) };
            oParam[11] = new SqlParameter { ParameterName = "@QTYUOM", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parQtyUom.Trim() };
            oParam[12] = new SqlParameter { ParameterName = "@STAID", SqlDbType = SqlDbType.VarChar, Size = 10, Value = parStaid.Trim() };
            // The creation time comes from the application machine's local clock, not the database
            // server.
            oParam[13] = new SqlParameter { ParameterName = "@CREDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now };
            oParam[14] = new SqlParameter { ParameterName = "@LINSTU", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parItemStaid.Trim() };
            // QTYBOX differs from IDMST in its edge cases. The null guard only feeds the
            // comparison, so a null argument reaches the Trim in the else branch and throws. An
            // empty string is not mapped to DBNull and fails Int32 parsing with FormatException.
            // "null" in any case gives DBNull, and " 12 " gives 12.
            oParam[15] = new SqlParameter
            {
                ParameterName = "@QTYBOX",
                SqlDbType = SqlDbType.Int,
                IsNullable = true,
                Value = (parQtyBox ?? string.Empty).Trim().ToLowerInvariant() == "null" ? (object)DBNull.Value : Convert.ToInt32(parQtyBox.Trim(), CultureInfo.InvariantCulture)
            };

            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        /// <summary>
        /// Builds the same AWMSTUTR insert as InsertAWMSTUTR2 with the same trimming and null
        /// rules. It uses a growable list and PrepareSqlParameter, and when parPLLastChange is true
        /// it adds a PLLASTCHANGE column. That column gets its value from SYSDATETIMEOFFSET() on
        /// the server rather than from a parameter.
        /// </summary>
        public static SqlParam InsertAWMSTUTR3(string parPlantId, string parMacGrp, string parMacid,
                                              string parOrdTyp, string parOrdid, string parOrdLine,
                                              string parMattyp, string parItemId, string parSerno,
                                              string parIdmst, string parQty, string parQtyUom,
                                              string parItemStaid, string parQtyBox, string parStaid,
                                              Boolean parPLLastChange)
        {
            SqlParam sqlParam = new SqlParam();

            IList<SqlParameter> sqlParams = new List<SqlParameter>();

            string queryString = "INSERT INTO AWMSTUTR (PNTID,MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,ITEMID,SERNO,IDMST,QTYTRA,QTYUOM,STAID,CREDAT,LINSTU,QTYBOX";
            // This check and the one after the VALUES opener must stay in step; otherwise the
            // column list and the value list differ in count and the insert fails.
            if (parPLLastChange)
                queryString += ",PLLASTCHANGE";
            queryString += ") VALUES (@PNTID,@MACGRP,@MACID,@ORDTYP,@ORDID,@LINID,@MATTYP,@ITEMID,@SERNO,@IDMST,@QTYTRA,@QTYUOM,@STAID,@CREDAT,@LINSTU,@QTYBOX";
            if (parPLLastChange)
                queryString += ",SYSDATETIMEOFFSET()";
            queryString += ")";
            // Returns the new row's identity value as a scalar, as in InsertAWMSTUTR2.
            queryString += " ; select @@IDENTITY";

            sqlParams.Add(PrepareSqlParameter("@PNTID", SqlDbType.VarChar, 6, parPlantId.Trim()));
            sqlParams.Add(PrepareSqlParameter("@MACGRP", SqlDbType.VarChar, 20, parMacGrp.Trim()));
            sqlParams.Add(PrepareSqlParameter("@MACID", SqlDbType.VarChar, 20, parMacid.Trim()));
            sqlParams.Add(PrepareSqlParameter("@ORDTYP", SqlDbType.VarChar, 6, parOrdTyp.Trim()));
            sqlParams.Add(PrepareSqlParameter("@ORDID", SqlDbType.VarChar, 24, parOrdid.Trim()));
            sqlParams.Add(PrepareSqlParameter("@LINID", SqlDbType.VarChar, 6, parOrdLine.Trim()));
            sqlParams.Add(PrepareSqlParameter("@MATTYP", SqlDbType.VarChar, 6, parMattyp.Trim()));
            sqlParams.Add(PrepareSqlParameter("@ITEMID", SqlDbType.VarChar, 20, parItemId.Trim()));
            sqlParams.Add(PrepareSqlParameter("@SERNO", SqlDbType.VarChar, 20, parSerno.Trim()));
            // paramValue is shared between IDMST and QTYBOX, and each branch below reassigns it
            // before it is added.
            object paramValue = DBNull.Value;
            if (string.IsNullOrEmpty(parIdmst) || parIdmst.Trim().ToLowerInvariant() == "null")
                paramValue = DBNull.Value;
            else
                paramValue = Convert.ToInt64(parIdmst.Trim(), CultureInfo.InvariantCulture);
            // IDMST and QTYBOX are the only parameters built with the extra true argument; they
            // are the two values that can be DBNull.
            sqlParams.Add(PrepareSqlParameter("@IDMST", SqlDbType.BigInt, paramValue, true));            
            // The decimal parameter is prepared without a size argument, unlike the VarChar ones.
            sqlParams.Add(PrepareSqlParameter("@QTYTRA", SqlDbType.Decimal, Convert.ToDecimal(parQty.Trim(), CultureInfo.InvariantCulture)));
            sqlParams.Add(PrepareSqlParameter("@QTYUOM", SqlDbType.VarChar, 6, parQtyUom.Trim()));
            sqlParams.Add(PrepareSqlParameter("@STAID", SqlDbType.VarChar, 10, parStaid.Trim()));
            sqlParams.Add(PrepareSqlParameter("@CREDAT", SqlDbType.DateTime, DateTime.Now));
            sqlParams.Add(PrepareSqlParameter("@LINSTU", SqlDbType.VarChar, 6, parItemStaid.Trim()));

            // Same QTYBOX rules as in InsertAWMSTUTR2: "null" in any case gives DBNull, empty text
            // throws FormatException, and a null argument throws on Trim.
            if ((parQtyBox ?? string.Empty).Trim().ToLowerInvariant() == "null")
                paramValue = DBNull.Value;
            else
                paramValue = Convert.ToInt32(parQtyBox.Trim(), CultureInfo.InvariantCulture); 
            sqlParams.Add(PrepareSqlParameter("@QTYBOX", SqlDbType.Int, paramValue , true));                

            sqlParam.SqlString = queryString;
            sqlParam.SetSqlCustParameter(sqlParams.ToArray());

            return sqlParam;
        }

        /// <summary>
        /// Passes the text "null" for RDMCNT, so rows inserted through this overload store DBNull
        /// in that column.
        /// </summary>
        public bool InsertFDCMCMST(string parPlantId, string parMacGrp, string parMacId, string parMacNam, string parActif, string parStaid, string parRsncod, string parR3MacNam)
        {
            return InsertFDCMCMST(parPlantId, parMacGrp, parMacId, parMacNam, parActif, parStaid, parRsncod, parR3MacNam, "null");
        }

        /// <summary>
        /// Inserts one FDCMCMST row immediately on the instance's connection and reports the
        /// outcome as a bool. Any exception is swallowed and turned into false. This covers a null
        /// argument, a non-numeric parRDMCNT, a connection problem or a database error. The caller
        /// cannot tell these failures apart.
        /// </summary>
        public bool InsertFDCMCMST(string parPlantId, string parMacGrp, string parMacId, string parMacNam, string parActif, string parStaid, string parRsncod, string parR3MacNam, string parRDMCNT)
        {
            bool ins = true;
            SqlCommand oCmd = null;
            try
            {
                // WRKNAM is filled from parR3MacNam, not from parMacNam.
                string sSql = "";
                sSql = "INSERT INTO FDCMCMST (PNTID,MACGRP,MACID,MACNAM,WRKNAM,RSNCOD,ACTIF,STAID,CREDAT,UPDDAT,RDMCNT) " +
                       "VALUES (@PNTID,@MACGRP,@MACID,@MACNAM,@WRKNAM,@RSNCOD,@ACTIF,@STAID,@CREDAT,@UPDDAT,@RDMCNT)";

                oCmd = new SqlCommand(sSql);
                oCmd.CommandType = CommandType.Text;

                // Parameters are declared first with their types and sizes, then given values by
                // name below, so each name here must match both the SQL text and the indexer
                // lookups.
                oCmd.Parameters.Add("@PNTID", SqlDbType.VarChar, 6);
                oCmd.Parameters.Add("@MACGRP", SqlDbType.VarChar, 20);
                oCmd.Parameters.Add("@MACID", SqlDbType.VarChar, 20);
                oCmd.Parameters.Add("@MACNAM", SqlDbType.VarChar, 40);
                oCmd.Parameters.Add("@WRKNAM", SqlDbType.VarChar, 40);
                oCmd.Parameters.Add("@RSNCOD", SqlDbType.VarChar, 6);
                oCmd.Parameters.Add("@ACTIF", SqlDbType.VarChar, 1);
                oCmd.Parameters.Add("@STAID", SqlDbType.VarChar, 10);
                oCmd.Parameters.Add("@CREDAT", SqlDbType.DateTime);
                oCmd.Parameters.Add("@UPDDAT", SqlDbType.DateTime);
                oCmd.Parameters.Add("@RDMCNT", SqlDbType.Int);

                // Convert.ToString on a string hands back that string, so the effect is the Trim.
                // A null argument throws there and the method returns false.
                oCmd.Parameters["@PNTID"].Value = Convert.ToString(parPlantId.Trim(), CultureInfo.InvariantCulture);
                oCmd.Parameters["@MACGRP"].Value = Convert.ToString(parMacGrp.Trim(), CultureInfo.InvariantCulture);
                oCmd.Parameters["@MACID"].Value = Convert.ToString(parMacId.Trim(), CultureInfo.InvariantCulture);
                oCmd.Parameters["@MACNAM"].Value = Convert.ToString(parMacNam.Trim(), CultureInfo.InvariantCulture);
                oCmd.Parameters["@WRKNAM"].Value = Convert.ToString(parR3MacNam.Trim(), CultureInfo.InvariantCulture);
                oCmd.Parameters["@RSNCOD"].Value = Convert.ToString(parRsncod.Trim(), CultureInfo.InvariantCulture);
                oCmd.Parameters["@ACTIF"].Value = Convert.ToString(parActif.Trim(), CultureInfo.InvariantCulture);
                oCmd.Parameters["@STAID"].Value = Convert.ToString(parStaid.Trim(), CultureInfo.InvariantCulture);
                // CREDAT and UPDDAT read the clock separately, so on a new row they can differ by
                // a few ticks rather than being identical.
                oCmd.Parameters["@CREDAT"].Value = DateTime.Now;
                oCmd.Parameters["@UPDDAT"].Value = DateTime.Now;
                // RDMCNT takes DBNull for "null" in any case and otherwise an Int32 parse, so "7"
                // gives 7. An empty string fails parsing, and a null argument fails on Trim; both
                // return false through the catch.
                oCmd.Parameters["@RDMCNT"].Value = (parRDMCNT ?? string.Empty).Trim().ToLowerInvariant() == "null" ? (object)DBNull.Value : Convert.ToInt32(parRDMCNT.Trim(), CultureInfo.InvariantCulture);

                // CheckConnection is called before the shared _sqlConnection is attached, and an
                // exception from either step or from the execution lands in the catch below.
                CheckConnection();
                oCmd.Connection = _sqlConnection;
                oCmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Only the failure flag survives; the exception details are discarded.
                ins = false;
            }
            return ins;
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside the '...' literal it is spliced into,
        /// so O'Brien becomes O''Brien. Null passes through as null, and concatenating null in C#
        /// adds nothing, so a null argument turns a filter into a comparison with ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Get ADC Count
        /// </summary>
        public static string GetADCCOUNTSPEC(string parPntid, string parCntval, string parCnttyp, string parLineid, string parFilterval)
        {
            // Returns raw SQL for the ADCCOUNT rows matching all five values exactly, with
            // FILTERVAL included in both the filter and the column list. There are no optional
            // filters, so an empty or null argument still adds a comparison with ''.
            string o;
            o =
            " SELECT     ADCCOUNT.CNTVAL, ADCCOUNT.CNTTYP, ADCCOUNT.LINID, ADCCOUNT.STRPOS, ADCCOUNT.STPPOS, ADCCOUNT.CNTID , ADCCOUNT.STAID, ADCCOUNT.PREFIX, ADCCOUNT.FILTERVAL " +
            " FROM    ADCCOUNT  WHERE (ADCCOUNT.PNTID = '" + EscapeSqlLiteral(parPntid) + "')" +
            " AND (ADCCOUNT.CNTVAL = '" + EscapeSqlLiteral(parCntval) + "')" +
            " AND (ADCCOUNT.LINID = '" + EscapeSqlLiteral(parLineid) + "')" +
            " AND (ADCCOUNT.CNTTYP = '" + EscapeSqlLiteral(parCnttyp) + "')" +
            " AND (ADCCOUNT.FILTERVAL = '" + EscapeSqlLiteral(parFilterval) + "')";

            return o;
        }

        /// <summary>
        /// Get ADC SN List Status
        /// </summary>
        public static string GetAdcSnListStatus(long parID, string parStatus)
        {
            string o;
            // The numeric ID is formatted and quoted, so the comparison relies on the database
            // converting '123' to the column's type. The status is matched exactly after quote
            // doubling.
            o =
            " SELECT     *  " +
            " FROM    ADCSNLIST  WHERE ID = '" + parID.ToString() + "' AND STAID = '"+ EscapeSqlLiteral(parStatus) +"'";
            return o;
        }

          /// <summary>
          /// Returns a count query for one ID. The result is a single row holding 0 when no row
          /// matches.
          /// </summary>
          public static string GetAdcSnList(long parID)
        {
            string o;
            o =
            " SELECT     COUNT(*)  " +
            " FROM    ADCSNLIST  WHERE ID = '" + parID.ToString() + "'";
            return o;
        }

        /// <summary>
        /// Get ADC Count
        /// </summary>
        public static string GetADCCOUNTSPECID(string parPntid, string parCntval, string parCnttyp, string parLineid, string parFilterval)
        {
            // Uses the same five exact filters as GetADCCOUNTSPEC but returns every column of the
            // matching rows.
            string o;
            o =
            " SELECT     *  " +
            " FROM    ADCCOUNT  WHERE (ADCCOUNT.PNTID = '" + EscapeSqlLiteral(parPntid) + "')" +
            " AND (ADCCOUNT.CNTVAL = '" + EscapeSqlLiteral(parCntval) + "')" +
            " AND (ADCCOUNT.LINID = '" + EscapeSqlLiteral(parLineid) + "')" +
            " AND (ADCCOUNT.CNTTYP = '" + EscapeSqlLiteral(parCnttyp) + "')" +
            " AND (ADCCOUNT.FILTERVAL = '" + EscapeSqlLiteral(parFilterval) + "')";

            return o;
        }

        /// <summary>
        /// Get ADC Count
        /// </summary>
        public static SqlParam GetADCCOUNT_Cntval_Count(string parPntid, string parCnttyp, string parCntval, string parFilterval)
        {
            // Parameterized count of ADCCOUNT rows for one plant, type, value and filter.
            // @parFilterval is declared with size 1, so only one character of the filter value is
            // sent.
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] oParam = new SqlParameter[4];
            // count(*) always yields exactly one row, so callers can read it as a scalar.
            string strQuery = " SELECT count(*) FROM ADCCOUNT ";
            strQuery += " where PNTID = @parPntid";
            strQuery += " and CNTTYP = @parCnttyp";
            strQuery += " and CNTVAL = @parCntval";
            strQuery += " and FILTERVAL = @parFilterval";

            oParam[0] = new SqlParameter();
            oParam[0].ParameterName = "@parPntid";
            oParam[0].SqlDbType = SqlDbType.VarChar;
            oParam[0].Size = 6;
            oParam[0].Value = parPntid;

            oParam[1] = new SqlParameter();
            oParam[1].ParameterName = "@parCnttyp";
            oParam[1].SqlDbType = SqlDbType.VarChar;
            oParam[1].Size = 20;
            oParam[1].Value = parCnttyp;

            oParam[2] = new SqlParameter();
            oParam[2].ParameterName = "@parCntval";
            oParam[2].SqlDbType = SqlDbType.VarChar;
            oParam[2].Size = 20;
            oParam[2].Value = parCntval;

            oParam[3] = new SqlParameter();
            oParam[3].ParameterName = "@parFilterval";
            oParam[3].SqlDbType = SqlDbType.VarChar;
            oParam[3].Size = 1;
            oParam[3].Value = parFilterval;

            sqlParam.SqlString = strQuery;
            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        /// <summary>
        /// Get ADC Count_PPM
        /// </summary>
        public static SqlParam GetADCCOUNT_Cntval_PPM_Count(string parPntid, string parCnttyp, string parCntval, string parPPM)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] oParam = new SqlParameter[3];
            string strQuery = " SELECT count(*) FROM ADCCOUNT ";
            strQuery += " where PNTID = @parPntid";
            strQuery += " and CNTTYP = @parCnttyp";
            strQuery += " and CNTVAL = @parCntval";
            // Chooses the STAID band by an exact string test. Only "0" selects statuses below 10.
            // Any other value, including null, "00" or "1", selects 10 and above. For example, a
            // row with STAID '01' is counted for "0", and one with '12' is counted otherwise. The
            // CAST requires every STAID examined to hold numeric text.
            if (parPPM == "0")
            {
                strQuery += " AND (CAST (ADCCOUNT.STAID as int) < 10)";
            }
            else
            {
                strQuery += " AND (CAST (ADCCOUNT.STAID as int) >= 10)";
            }

            oParam[0] = new SqlParameter();
            oParam[0].ParameterName = "@parPntid";
            oParam[0].SqlDbType = SqlDbType.VarChar;
            oParam[0].Size = 6;
            oParam[0].Value = parPntid;

            oParam[1] = new SqlParameter();
            oParam[1].ParameterName = "@parCnttyp";
            oParam[1].SqlDbType = SqlDbType.VarChar;
            oParam[1].Size = 20;
            oParam[1].Value = parCnttyp;

            oParam[2] = new SqlParameter();
            oParam[2].ParameterName = "@parCntval";
            oParam[2].SqlDbType = SqlDbType.VarChar;
            oParam[2].Size = 20;
            oParam[2].Value = parCntval;

            sqlParam.SqlString = strQuery;
            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        /// <summary>
        /// Get ADC Count
        /// </summary>
        public static string VerADCCOUNTRANG(string parPntid, string parCntval, string parCnttyp, string parLineid, string parstrpos, string parstppos, string parFilterval)
        {
            // Returns raw SQL that finds ADCCOUNT rows on the same plant and counter value, on a
            // line other than parLineid, whose STRPOS–STPPOS range overlaps the requested range.
            // The line, type and filter clauses are added only when their argument is non-empty,
            // so leaving parLineid empty checks every line.
            string o;
            o =
            " SELECT     ADCCOUNT.CNTVAL, ADCCOUNT.CNTTYP, ADCCOUNT.LINID, ADCCOUNT.STRPOS, ADCCOUNT.STPPOS, ADCCOUNT.CNTID , ADCCOUNT.STAID  " +
            " FROM    ADCCOUNT  WHERE (ADCCOUNT.PNTID = '" + EscapeSqlLiteral(parPntid) + "')" +
            " AND (ADCCOUNT.CNTVAL = '" + EscapeSqlLiteral(parCntval) + "')";

            if (!string.IsNullOrEmpty(parLineid))
            {
                o = o + " AND (ADCCOUNT.LINID <> '" + EscapeSqlLiteral(parLineid) + "')";
            }

            if (!string.IsNullOrEmpty(parCnttyp))
            {
                o = o + " AND (ADCCOUNT.CNTTYP = '" + EscapeSqlLiteral(parCnttyp) + "')";
            }
            if (!string.IsNullOrEmpty(parFilterval))
            {
                o = o + " AND (ADCCOUNT.FILTERVAL = '" + EscapeSqlLiteral(parFilterval) + "')";
            }
            // Both bounds are escaped once here because each is spliced into several of the
            // overlap branches below.
            parstrpos = EscapeSqlLiteral(parstrpos);
            parstppos = EscapeSqlLiteral(parstppos);
            // The three OR branches cover an existing range lying inside the new one, an existing
            // range containing the new start, and an existing range containing the new end. For
            // example, with an existing 100–200 range, a new 150–300 range matches the second
            // branch and a new 50–120 range matches the third. A new 50–300 range matches the
            // first branch. A new 201–300 range matches none.
            o += " AND (";
            o = o + "(ADCCOUNT.strpos >= '" + parstrpos + "' AND ADCCOUNT.stppos <= '" + parstppos + "')";
            o = o + " OR (ADCCOUNT.strpos <= '" + parstrpos + "' AND ADCCOUNT.stppos >= '" + parstrpos + "')";
            o = o + " OR (ADCCOUNT.strpos <= '" + parstppos + "' AND ADCCOUNT.stppos >= '" + parstppos + "')";
            o += ")";

            return o;
        }

        /// <summary>
        /// Get ADC Count
        /// </summary>
        public static string VerADCCOUNTRANG2(string parPntid, string parCntval, string parCnttyp, string parLineid, string parFilterval)
        {
            // Uses the same plant, value, excluded-line, type and filter logic as VerADCCOUNTRANG,
            // without any range test. It keeps only rows whose STAID is exactly '01'.
            string o;
            o =
            " SELECT     ADCCOUNT.CNTVAL, ADCCOUNT.CNTTYP, ADCCOUNT.LINID, ADCCOUNT.STRPOS, ADCCOUNT.STPPOS, ADCCOUNT.CNTID , ADCCOUNT.STAID  " +
            " FROM    ADCCOUNT  WHERE (ADCCOUNT.PNTID = '" + EscapeSqlLiteral(parPntid) + "')" +
            " AND (ADCCOUNT.CNTVAL = '" + EscapeSqlLiteral(parCntval) + "')";

            if (!string.IsNullOrEmpty(parLineid))
            {
                o = o + " AND (ADCCOUNT.LINID <> '" + EscapeSqlLiteral(parLineid) + "')";
            }

            if (!string.IsNullOrEmpty(parCnttyp))
            {
                o = o + " AND (ADCCOUNT.CNTTYP = '" + EscapeSqlLiteral(parCnttyp) + "')";
            }
            if (!string.IsNullOrEmpty(parFilterval))
            {
                o = o + " AND (ADCCOUNT.FILTERVAL = '" + EscapeSqlLiteral(parFilterval) + "')";
            }
            o += " AND (ADCCOUNT.STAID = '01')";

            return o;
        }

        /// <summary>
        /// Get ADC Count
        /// </summary>
        public static string VerADCCOUNTRANGLine(string parPntid, string parCntval, string parCnttyp, string parLineid, string parFilterval)
        {
            // Matches rows on the given line (LINID =) instead of excluding it, with no range or
            // status filter, and adds FILTERVAL to the columns. Empty arguments drop their clause,
            // so only plant and value are then required.
            string o;
            o =
            " SELECT     ADCCOUNT.CNTVAL, ADCCOUNT.CNTTYP, ADCCOUNT.LINID, ADCCOUNT.STRPOS, ADCCOUNT.STPPOS, ADCCOUNT.CNTID , ADCCOUNT.STAID, ADCCOUNT.FILTERVAL  " +
            " FROM    ADCCOUNT  WHERE (ADCCOUNT.PNTID = '" + EscapeSqlLiteral(parPntid) + "')" +
            " AND (ADCCOUNT.CNTVAL = '" + EscapeSqlLiteral(parCntval) + "')";

            if (!string.IsNullOrEmpty(parLineid))
            {
                o = o + " AND (ADCCOUNT.LINID = '" + EscapeSqlLiteral(parLineid) + "')";
            }

            if (!string.IsNullOrEmpty(parCnttyp))
            {
                o = o + " AND (ADCCOUNT.CNTTYP = '" + EscapeSqlLiteral(parCnttyp) + "')";
            }
            if (!string.IsNullOrEmpty(parFilterval))
            {
                o = o + " AND (ADCCOUNT.FILTERVAL = '" + EscapeSqlLiteral(parFilterval) + "')";
            }

            return o;
        }

        /// <summary>
        /// Get ADC Count
        /// </summary>
        public static SqlParam GetADCCOUNT_Default(string parPntid, string parCnttyp, string parOrigin)
        {
            // Fetches one ADCCOUNT row whose CNTVAL is the literal DEFAULT for the plant. The type
            // and origin clauses are appended only for non-empty arguments. The parameter array
            // holds all three entries either way.
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] oParam = new SqlParameter[3];
            string strQuery = " SELECT top 1 * FROM ADCCOUNT ";
            strQuery += " where PNTID = @parPntid";
            if (!string.IsNullOrEmpty(parCnttyp)) strQuery += " and CNTTYP = @parCnttyp";
            strQuery += " and CNTVAL = 'DEFAULT'";
            if (!string.IsNullOrEmpty(parOrigin)) strQuery += " and ORIGIN = @parOrigin";

            oParam[0] = new SqlParameter();
            oParam[0].ParameterName = "@parPntid";
            oParam[0].SqlDbType = SqlDbType.VarChar;
            oParam[0].Size = 6;
            oParam[0].Value = parPntid;

            oParam[1] = new SqlParameter();
            oParam[1].ParameterName = "@parCnttyp";
            oParam[1].SqlDbType = SqlDbType.VarChar;
            oParam[1].Size = 20;
            oParam[1].Value = parCnttyp;

            oParam[2] = new SqlParameter();
            oParam[2].ParameterName = "@parOrigin";
            oParam[2].SqlDbType = SqlDbType.VarChar;
            oParam[2].Size = 1;
            oParam[2].Value = parOrigin;

            sqlParam.SqlString = strQuery;
            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        /// <summary>
        /// Get ADC Origin
        /// </summary>
        public static SqlParam GetADCCOUNT_Origin(string parPntid, string parCnttyp, string parCntval)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] oParam = new SqlParameter[3];
            // Returns the ORIGIN, PREFIX, CNTLEN, CLINAM and FILTERVAL of one row whose STAID is
            // '01', '02' or '12'. Rows in any other status are ignored.
            string strQuery = " SELECT top 1 ORIGIN,PREFIX,CNTLEN,CLINAM,FILTERVAL FROM ADCCOUNT ";
            strQuery += " where PNTID = @parPntid";
            strQuery += " and CNTTYP = @parCnttyp";
            strQuery += " and CNTVAL = @parCntval";
            strQuery += " and (STAID = '01' OR STAID = '02' OR STAID = '12')";

            oParam[0] = new SqlParameter();
            oParam[0].ParameterName = "@parPntid";
            oParam[0].SqlDbType = SqlDbType.VarChar;
            oParam[0].Size = 6;
            oParam[0].Value = parPntid;

            oParam[1] = new SqlParameter();
            oParam[1].ParameterName = "@parCnttyp";
            oParam[1].SqlDbType = SqlDbType.VarChar;
            oParam[1].Size = 20;
            oParam[1].Value = parCnttyp;

            oParam[2] = new SqlParameter();
            oParam[2].ParameterName = "@parCntval";
            oParam[2].SqlDbType = SqlDbType.VarChar;
            oParam[2].Size = 20;
            oParam[2].Value = parCntval;

            sqlParam.SqlString = strQuery;
            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        /// <summary>
        /// Get ADC Line
        /// </summary>
        public static SqlParam GetADCCOUNT_Line(string parPntid, string parCnttyp, string parCntval, string parFilterval)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] oParam = new SqlParameter[4];
            // Returns the highest line number for a plant, type, value and filter.
            string strQuery = " SELECT top 1 LINID FROM ADCCOUNT ";
            strQuery += " where PNTID = @parPntid";
            strQuery += " and CNTTYP = @parCnttyp";
            strQuery += " and CNTVAL = @parCntval";
            // Casting LINID to INT makes the ordering numeric, so '10' sorts above '9', where a
            // text sort would put '9' first. The placeholder spelling @parFilerval must stay
            // identical to the parameter name set further down.
            strQuery += " and FILTERVAL = @parFilerval ORDER BY cast(LINID as INT) DESC";

            oParam[0] = new SqlParameter();
            oParam[0].ParameterName = "@parPntid";
            oParam[0].SqlDbType = SqlDbType.VarChar;
            oParam[0].Size = 6;
            oParam[0].Value = parPntid;

            oParam[1] = new SqlParameter();
            oParam[1].ParameterName = "@parCnttyp";
            oParam[1].SqlDbType = SqlDbType.VarChar;
            oParam[1].Size = 20;
            oParam[1].Value = parCnttyp;

            oParam[2] = new SqlParameter();
            oParam[2].ParameterName = "@parCntval";
            oParam[2].SqlDbType = SqlDbType.VarChar;
            oParam[2].Size = 20;
            oParam[2].Value = parCntval;

            oParam[3] = new SqlParameter();
            oParam[3].ParameterName = "@parFilerval";
            oParam[3].SqlDbType = SqlDbType.VarChar;
            oParam[3].Size = 1;
            oParam[3].Value = parFilterval;

            sqlParam.SqlString = strQuery;
            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        /// <summary>
        /// Get FDCWORDT MaxLine
        /// </summary>
        public static SqlParam GetFDCWORDT_MaxLine(string parPntid, string parOrdtyp, string parOrdid)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] oParam = new SqlParameter[3];
            // Returns the highest FDCWORDT line number of an order by numeric order. No row comes
            // back when the order has no lines.
            string strQuery = " SELECT top 1 LINID FROM FDCWORDT ";
            strQuery += " where PNTID = @parPntid";
            strQuery += " and ORDTYP = @parOrdtyp";
            // Same numeric ordering as GetADCCOUNT_Line, so every LINID of the order must hold
            // integer text for the cast to succeed.
            strQuery += " and ORDID = @parOrdid ORDER BY cast(LINID as INT) DESC";

            oParam[0] = new SqlParameter();
            oParam[0].ParameterName = "@parPntid";
            oParam[0].SqlDbType = SqlDbType.VarChar;
            oParam[0].Size = 6;
            oParam[0].Value = parPntid;

            oParam[1] = new SqlParameter();
            oParam[1].ParameterName = "@parOrdtyp";
            oParam[1].SqlDbType = SqlDbType.VarChar;
            oParam[1].Size = 6;
            oParam[1].Value = parOrdtyp;

            oParam[2] = new SqlParameter();
            oParam[2].ParameterName = "@parOrdid";
            oParam[2].SqlDbType = SqlDbType.VarChar;
            oParam[2].Size = 20;
            oParam[2].Value = parOrdid;

            sqlParam.SqlString = strQuery;
            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        /// <summary>
        /// Del MESPARAMDT
        /// </summary>
        public static SqlParam DelMESPARAMDT(string parOrderSplit, string parLineId)
        {
            // Deletes every MESPARAMDT row for one order and line. DELETE without FROM is valid
            // T-SQL. The line column here is LINEID, not the LINID used by the other tables in
            // this file.
            SqlParam sqlParam = new SqlParam();
            string strSql = "DELETE MESPARAMDT";
            strSql += " WHERE ORDID=@parOrderSplit";
            strSql += " AND LINEID=@parLineId";
            SqlParameter[] oParam = new SqlParameter[2];
            oParam[0] = new SqlParameter();
            oParam[0].ParameterName = "@parOrderSplit";
            oParam[0].SqlDbType = SqlDbType.VarChar;
            oParam[0].Size = 30;
            oParam[0].Value = parOrderSplit;

            oParam[1] = new SqlParameter();
            oParam[1].ParameterName = "@parLineId";
            oParam[1].SqlDbType = SqlDbType.VarChar;
            oParam[1].Size = 10;
            oParam[1].Value = parLineId;

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(oParam);

            return sqlParam;
        }

        #endregion
    }
}
