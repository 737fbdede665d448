/*
 * Builds SQL Server SELECT statements over the FDCMACTR and FDCWORDT tables and returns each as a
 * SqlParam that holds the statement text and its SqlParameter array. These methods never open a
 * connection or run a query themselves. Each builder starts from a fixed column list and a
 * required PNTID filter. Most then append one AND clause for each optional argument that is
 * non-empty, and most end with an ORDER BY. The parameter array is filled in full whichever
 * clauses were chosen, so a parameter can be bound that the text never names. One builder instead
 * returns plain SQL text with the values spliced in as quoted literals.
 */
using System;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Principal;
using System.Drawing;
using System.Windows.Forms;
using EVTAVAN.ARC.Engine;
using System.Data;
using System.Data.SqlClient;


namespace EVTAVAN.ARC.Engine
{
#region class for manager database connection

    public partial class SqlManager:IDisposable
    {
        /// <summary>
        /// Selects every FDCMACTR column for one ORDSPLIT value within a PNTID and ORDTYP, with
        /// LINID, MACGRP and MACID as optional narrowing filters. It adds int copies of three
        /// quantity columns under new names, so the original columns still come back as stored. All
        /// six parameters are bound even when an optional filter was skipped. The query has no TOP,
        /// so every matching row is returned, ordered by ORDID.
        /// </summary>
        public static SqlParam GetFDCMACTR_ORDSPLIT(string parPntid, string parOrdtyp, string parOrderIdSplit, string parOrderLine, string parLine, string parUnit)
        {
            SqlParam sqlParam = new SqlParam();
            // SELECT * already returns QTYSTR, QTYCMP and QTYSCR, so the casts are exposed as
            // separate I-prefixed columns rather than replacing them.
            string stmt = " SELECT *, CAST(QTYSTR AS int) AS IQTYSTR, CAST(QTYCMP AS int) AS IQTYCMP, CAST(QTYSCR AS int) AS IQTYSCR FROM FDCMACTR ";

            stmt = stmt + " where PNTID=@parPntid ";
            stmt = stmt + " and ORDTYP=@parOrdtyp ";
            stmt = stmt + " and ORDSPLIT=@parOrderIdSplit ";
            // IsNullOrEmpty skips each optional filter for both null and "", so an empty argument
            // widens the match rather than matching blank column values.
            if (!string.IsNullOrEmpty(parOrderLine))
                stmt = stmt + " and LINID=@parOrderLine ";
            if (!string.IsNullOrEmpty(parLine))
                stmt = stmt + " and MACGRP=@parLine ";
            if (!string.IsNullOrEmpty(parUnit))
                stmt = stmt + " and MACID=@parUnit ";


            // The array always holds six entries in this order; SqlClient binds them to the text
            // by ParameterName, not by position.
            System.Data.SqlClient.SqlParameter[] paramaters = new System.Data.SqlClient.SqlParameter[6];

            paramaters[0] = new System.Data.SqlClient.SqlParameter();
            paramaters[0].ParameterName = "@parPntid";
            paramaters[0].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[0].Size = 6;
            paramaters[0].Value = parPntid;

            paramaters[1] = new System.Data.SqlClient.SqlParameter();
            paramaters[1].ParameterName = "@parOrdtyp";
            paramaters[1].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[1].Size = 6;
            paramaters[1].Value = parOrdtyp;

            paramaters[2] = new System.Data.SqlClient.SqlParameter();
            paramaters[2].ParameterName = "@parOrderIdSplit";
            paramaters[2].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[2].Size = 20;
            paramaters[2].Value = parOrderIdSplit;

            paramaters[3] = new System.Data.SqlClient.SqlParameter();
            paramaters[3].ParameterName = "@parOrderLine";
            paramaters[3].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[3].Size = 6;
            paramaters[3].Value = parOrderLine;

            paramaters[4] = new System.Data.SqlClient.SqlParameter();
            paramaters[4].ParameterName = "@parLine";
            paramaters[4].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[4].Size = 20;
            paramaters[4].Value = parLine;

            paramaters[5] = new System.Data.SqlClient.SqlParameter();
            paramaters[5].ParameterName = "@parUnit";
            paramaters[5].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[5].Size = 20;
            paramaters[5].Value = parUnit;


            // ORDER BY must come last in the text, so it is appended only after every optional
            // WHERE clause.
            stmt = stmt + " ORDER BY ORDID ";

            sqlParam.SqlString = stmt;

            // The statement text and the parameters are handed to the same SqlParam, and both must
            // travel together for the named placeholders to resolve.
            sqlParam.SetSqlCustParameter(paramaters);
            return sqlParam;
        }


        /// <summary>
        /// Totals FDCMACTR rows per ORDID, PRODID, MATID, LOTNO and QTYUOM, summing the completed,
        /// scrapped and sample quantities as ints. The result is capped at partop rows. PNTID is
        /// required, six text filters are optional, and start and finish dates each give a range, a
        /// single day or an upper bound. A DateTime equal to default(DateTime) means the date was
        /// not given.
        /// </summary>
        public static SqlParam GetFDCMACTR(
                                            string parPntid,
                                            string parOrderId, string parLine, string parUnit,
                                            string parProdID,
                                            string parLotNo, string parMatID,
                                            DateTime parDateStartFrom, DateTime parDateStartTo, DateTime parDateFinishFrom, DateTime parDateFinishTo, int partop)
        {



            SqlParam sqlParam = new SqlParam();

            // partop is formatted with the invariant culture so the digits written into the text
            // do not depend on the thread culture. A partop of 0 yields TOP 0, which returns no
            // rows.
            string stmt = " SELECT TOP " + partop.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                            " ORDID, PRODID, MATID, LOTNO, CAST(SUM(QTYCMP) AS int) AS IQTYCMP, CAST(SUM(QTYSCR) AS int) AS IQTYSCR, CAST(SUM(QTYSAM) AS int) AS IQTYSAM,QTYUOM FROM FDCMACTR ";

            stmt = stmt + " WHERE PNTID=@parPntid ";

            if (!string.IsNullOrEmpty(parOrderId))
                stmt = stmt + " and ORDID=@parOrderId ";
            if (!string.IsNullOrEmpty(parLine))
                stmt = stmt + " and MACGRP=@parLine ";
            if (!string.IsNullOrEmpty(parUnit))
                stmt = stmt + " and MACID=@parUnit ";
            if (!string.IsNullOrEmpty(parProdID))
                stmt = stmt + " and PRODID=@parProdID ";
            if (!string.IsNullOrEmpty(parLotNo))
                stmt = stmt + " and LOTNO=@parLotNo ";
            if (!string.IsNullOrEmpty(parMatID))
                stmt = stmt + " and MATID=@parMatID ";
            System.Data.SqlClient.SqlParameter[] paramaters;

            // Start dates choose one of three forms. If both are given, the result is an inclusive
            // range. If only From is given, rows must fall on the same calendar day. If only To is
            // given, rows must be at or before it. If neither is given, no clause is added. The
            // values are only widened to whole days further down, after this choice.
            if (parDateStartFrom != default(DateTime) && parDateStartTo != default(DateTime))
                stmt = stmt + " AND (STRDAT >= @parDateStartFrom  AND STRDAT <= @parDateStartTo )";
            else if (parDateStartFrom != default(DateTime))
                stmt = stmt + " AND (cast(cast(cast(STRDAT as float) as int) as datetime) = cast(cast(cast(@parDateStartFrom as float) as int) as datetime) )";
            else if (parDateStartTo != default(DateTime))
                stmt = stmt + " AND (STRDAT <= @parDateStartTo)";

            // The finish-date block follows the same three-way choice as the start dates, this
            // time on ENDDAT.
            if (parDateFinishFrom != default(DateTime) && parDateFinishTo != default(DateTime))
                stmt = stmt + " AND (ENDDAT >= @parDateFinishFrom  AND ENDDAT <= @parDateFinishTo )";
            else if (parDateFinishFrom != default(DateTime))
                stmt = stmt + " AND (cast(cast(cast(ENDDAT as float) as int) as datetime) = cast(cast(cast(@parDateFinishFrom as float) as int) as datetime) )";
            else if (parDateFinishTo != default(DateTime))
                stmt = stmt + " AND (ENDDAT <= @parDateFinishTo)";
            // Every non-aggregated column in the SELECT list appears here. QTYUOM is part of the
            // key, so one order with two units yields two rows.
            stmt = stmt + " GROUP BY ORDID, PRODID, MATID, LOTNO, QTYUOM";
            // The array holds eleven slots, one for each named placeholder the statement can use.
            paramaters = new System.Data.SqlClient.SqlParameter[11];

            paramaters[0] = new System.Data.SqlClient.SqlParameter();
            paramaters[0].ParameterName = "@parPntid";
            paramaters[0].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[0].Size = 6;
            paramaters[0].Value = parPntid;

            paramaters[1] = new System.Data.SqlClient.SqlParameter();
            paramaters[1].ParameterName = "@parOrderId";
            paramaters[1].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[1].Size = 20;
            paramaters[1].Value = parOrderId;

            paramaters[2] = new System.Data.SqlClient.SqlParameter();
            paramaters[2].ParameterName = "@parLine";
            paramaters[2].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[2].Size = 20;
            paramaters[2].Value = parLine;

            paramaters[3] = new System.Data.SqlClient.SqlParameter();
            paramaters[3].ParameterName = "@parUnit";
            paramaters[3].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[3].Size = 20;
            paramaters[3].Value = parUnit;

            paramaters[4] = new System.Data.SqlClient.SqlParameter();
            paramaters[4].ParameterName = "@parProdID";
            paramaters[4].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[4].Size = 20;
            paramaters[4].Value = parProdID;

            paramaters[5] = new System.Data.SqlClient.SqlParameter();
            paramaters[5].ParameterName = "@parLotNo";
            paramaters[5].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[5].Size = 20;
            paramaters[5].Value = parLotNo;

            paramaters[6] = new System.Data.SqlClient.SqlParameter();
            paramaters[6].ParameterName = "@parMatID";
            paramaters[6].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[6].Size = 20;
            paramaters[6].Value = parMatID;

            paramaters[6] = new System.Data.SqlClient.SqlParameter();
            paramaters[6].ParameterName = "@parMatID";
            paramaters[6].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[6].Size = 20;
            paramaters[6].Value = parMatID;

            // A missing date is replaced with the current time here. This never alters the filter,
            // because the clause chosen above names a date only when it was given. For example,
            // with only From set, To becomes now but the text uses only @parDateStartFrom.
            if (parDateStartFrom == default(DateTime))
                parDateStartFrom = DateTime.Now;
            if (parDateStartTo == default(DateTime))
                parDateStartTo = DateTime.Now;

            // From becomes midnight. To becomes the last datetime value of its day, so a To of any
            // time on a day covers that whole day. Midnight plus one day minus 3 ms gives
            // 23:59:59.997; SQL Server datetime would round .999 up to the next midnight.
            parDateStartFrom = parDateStartFrom.Date;
            parDateStartTo = parDateStartTo.Date.AddDays(1);
            parDateStartTo = parDateStartTo.AddMilliseconds(-3);

            paramaters[7] = new System.Data.SqlClient.SqlParameter();
            paramaters[7].ParameterName = "@parDateStartFrom";
            paramaters[7].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[7].Value = parDateStartFrom;

            paramaters[8] = new System.Data.SqlClient.SqlParameter();
            paramaters[8].ParameterName = "@parDateStartTo";
            paramaters[8].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[8].Value = parDateStartTo;

            // Finish dates get the same substitution and day widening as the start dates. For
            // example, a To of 08:15 on some day becomes 23:59:59.997 of that day.
            if (parDateFinishFrom == default(DateTime))
                parDateFinishFrom = DateTime.Now;
            if (parDateFinishTo == default(DateTime))
                parDateFinishTo = DateTime.Now;

            parDateFinishFrom = parDateFinishFrom.Date;
            parDateFinishTo = parDateFinishTo.Date.AddDays(1);
            parDateFinishTo = parDateFinishTo.AddMilliseconds(-3);

            paramaters[9] = new System.Data.SqlClient.SqlParameter();
            paramaters[9].ParameterName = "@parDateFinishFrom";
            paramaters[9].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[9].Value = parDateFinishFrom;

            paramaters[10] = new System.Data.SqlClient.SqlParameter();
            paramaters[10].ParameterName = "@parDateFinishTo";
            paramaters[10].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[10].Value = parDateFinishTo;

            // The ORDER BY follows the GROUP BY because SQL requires it after grouping. ORDID is a
            // grouping column, so it is valid here.
            stmt = stmt + " ORDER BY ORDID ";

            sqlParam.SqlString = stmt;

            sqlParam.SetSqlCustParameter(paramaters);
            return sqlParam;
        }

        /// <summary>
        /// Returns raw SQL text rather than a SqlParam. It finds the greatest ORDID in FDCWORDT for
        /// a PNTID and ORDTYP among IDs starting with parOrderId.
        /// </summary>
        public static string GetFDCWORDT_ID_Max_Old(string parPntid, string parOrderType, string parOrderId)
        {
            string stmt = " SELECT MAX(ORDID) FROM FDCWORDT ";

            // Each single quote is doubled so it reads as a literal quote inside the SQL string. A
            // null argument concatenates as nothing, producing the empty literal ''.
            stmt = stmt + " where PNTID='" + (parPntid == null ? null : parPntid.Replace("'", "''")) + "'";
            stmt = stmt + " and ORDTYP='" + (parOrderType == null ? null : parOrderType.Replace("'", "''")) + "'";
            // The % is appended after the value, which makes this a prefix match. For example,
            // "A1" becomes LIKE 'A1%'. MAX compares the strings as text, not as numbers.
            stmt = stmt + " and ORDID LIKE '" + (parOrderId == null ? null : parOrderId.Replace("'", "''")) + "%'";

            return stmt;
        }

        /// <summary>
        /// Implementation of 'GetFDCWORDT_ID_Max'. 
        /// </summary>
        public static SqlParam GetFDCWORDT_ID_Max(string parPntid, string parOrderType, string parOrderId)
        {
            // Same lookup as the text-only variant, but with bound parameters. The LIKE pattern is
            // passed exactly as given, so any % wildcard must already be in parOrderId; without
            // one, only an exact ORDID matches.
            SqlParam result = new SqlParam();
            string stmt = "SELECT MAX(ORDID) FROM FDCWORDT where PNTID=@parPntid and ORDTYP=@parOrderType and ORDID LIKE @parOrderId";

            System.Data.SqlClient.SqlParameter[] paramaters;

            // The entries are not in the order the placeholders appear in the text. Only the names
            // link each value to its placeholder.
            paramaters = new System.Data.SqlClient.SqlParameter[3];
            paramaters[0] = new System.Data.SqlClient.SqlParameter();
            paramaters[0].ParameterName = "@parPntid";
            paramaters[0].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[0].Size = 6;
            paramaters[0].Value = parPntid;

            paramaters[1] = new System.Data.SqlClient.SqlParameter();
            paramaters[1].ParameterName = "@parOrderId";
            paramaters[1].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[1].Size = 20;
            paramaters[1].Value = parOrderId;

            paramaters[2] = new System.Data.SqlClient.SqlParameter();
            paramaters[2].ParameterName = "@parOrderType";
            paramaters[2].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[2].Size = 6;
            paramaters[2].Value = parOrderType;


            result.SqlString = stmt;

            result.SetSqlCustParameter(paramaters);
            return result;
        }



        /// <summary>
        /// Reads FDCWORDT rows for one ORDID within a PNTID and ORDTYP, with quantity columns cast
        /// to int under their own names. If parOrdLine is null or empty, the LINID filter is left
        /// out and every line of the order is returned. There is no ORDER BY, so row order is up to
        /// the server.
        /// </summary>
        public static SqlParam GetFDCWORDT_Unique(
                                                    string parPntid,
                                                    string parOrdId,
                                                    string parOrdTyp,
                                                    string parOrdLine)
        {

            SqlParam sqlParam = new SqlParam();

            string stmt = " SELECT ORDID, ORDTYP, LINID, MATID, MATTYP, MATNAM, OPNAM, MACGRP, PRODID, LOTNO, EXPDAT, COMPANY, CREDAT, PRODSCH, TERPID, QTYUOM , STAID , KEYVAL , NBREMP, PRODDAT, UPDLOG, PACKUOM, USERFLD1, USERFLD3 ,USERFLD4 , CAST(QTYORD AS int) AS QTYORD, CAST(QTYCMP AS int) AS QTYCMP, CAST(QTYSCR AS int) AS QTYSCR, CAST(QTYSTR AS int) AS QTYSTR , CAST(PACKQTY AS int) AS PACKQTY, CAST(QTYSAM AS int) AS QTYSAM, MACID, UPDUSER, USERFLD2, SITELOCATIONPO FROM FDCWORDT ";

            stmt = stmt + " where PNTID = @parPntid ";
            stmt = stmt + " and ORDTYP = @parOrdTyp ";
            stmt = stmt + " and ORDID = @parOrdId ";
            // With a line given, at most the rows for that LINID come back. Without one, callers
            // must expect several rows.
            if (!string.IsNullOrEmpty(parOrdLine))
                stmt = stmt + " and LINID = @parOrdLine ";


            System.Data.SqlClient.SqlParameter[] paramaters = new System.Data.SqlClient.SqlParameter[4];

            paramaters[0] = new System.Data.SqlClient.SqlParameter();
            paramaters[0].ParameterName = "@parPntid";
            paramaters[0].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[0].Size = 6;
            paramaters[0].Value = parPntid;

            paramaters[1] = new System.Data.SqlClient.SqlParameter();
            paramaters[1].ParameterName = "@parOrdId";
            paramaters[1].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[1].Size = 24;
            paramaters[1].Value = parOrdId;

            paramaters[2] = new System.Data.SqlClient.SqlParameter();
            paramaters[2].ParameterName = "@parOrdTyp";
            paramaters[2].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[2].Size = 6;
            paramaters[2].Value = parOrdTyp;

            paramaters[3] = new System.Data.SqlClient.SqlParameter();
            paramaters[3].ParameterName = "@parOrdLine";
            paramaters[3].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[3].Size = 6;
            paramaters[3].Value = parOrdLine;


            sqlParam.SqlString = stmt;

            sqlParam.SetSqlCustParameter(paramaters);
            return sqlParam;
        }

        /// <summary>
        /// Forwards to the full overload with no MACGRP whitelist, so only parMacgrp can restrict
        /// MACGRP.
        /// </summary>
        public static SqlParam GetFDCWORDT(
                                          string parPntid, string parStaid,
                                          string parOrdidFrom, string parOrdidTo,
                                          DateTime parDateCreateFrom, DateTime parDateCreateTo,
                                          string parMatid, string parGtin, int partop,
                                          string parLineid, string parOrdtyp, string parLotno, string parMacgrp)
        {
            return GetFDCWORDT(parPntid, parStaid, parOrdidFrom, parOrdidTo, parDateCreateFrom, parDateCreateTo, parMatid, parGtin, partop, parLineid, parOrdtyp, parLotno, parMacgrp, null);
        }
        /// <summary>
        /// Lists up to partop FDCWORDT rows for a PNTID, newest ORDID first. STAID, ORDTYP, an
        /// ORDID pattern or range, LINID, a creation-date window, MATID, PRODID, LOTNO and MACGRP
        /// are all optional. parArrOnlyThatMacgrpS applies only when parMacgrp is empty, and it
        /// adds an inline IN list that always includes '0'.
        /// </summary>
        public static SqlParam GetFDCWORDT(
                                          string parPntid, string parStaid,
                                          string parOrdidFrom, string parOrdidTo,
                                          DateTime parDateCreateFrom, DateTime parDateCreateTo,
                                          string parMatid, string parGtin, int partop,
                                          string parLineid, string parOrdtyp, string parLotno, string parMacgrp, string[] parArrOnlyThatMacgrpS)
        {

            SqlParam sqlParam = new SqlParam();

            // TOP takes a literal count built with the invariant culture. A partop of 0 returns no
            // rows.
            string stmt = "SELECT TOP " + partop.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ORDID, LINID, CAST(QTYORD AS int) AS QTYORD,";
            stmt = stmt + " CAST(QTYCMP AS int) AS QTYCMP, MATID, PRODID, MATNAM, LOTNO, EXPDAT, CREDAT, ORDTYP, MATTYP, QTYUOM,";
            stmt = stmt + " CAST(QTYSCR AS int) AS QTYSCR, CAST(QTYSTR AS int) AS QTYSTR , STAID , KEYVAL , NBREMP, TERPID, PRODSCH,";
            stmt = stmt + " COMPANY, PRODDAT, UPDLOG, OPNAM, USERFLD1, MACGRP, CAST(PACKQTY AS int) AS PACKQTY, PACKUOM,";
            stmt = stmt + " CAST(QTYSAM AS int) AS QTYSAM, USERFLD3, USERFLD4, USERFLD2, DURTIM, MACID,";
            stmt = stmt + " PARTKEYVAL, PARTITEM, CAST(PARTQTY AS int) AS PARTQTY, SITELOCATIONPO FROM  FDCWORDT";

           stmt = stmt + " where pntid = @parPntid ";

            if (!string.IsNullOrEmpty(parStaid))
            {
                // A leading "!" negates the STAID filter and is removed before the value is bound.
                // For example, "!X" gives STAID <> 'X', and "!" alone gives STAID <> ''.
                // Substring(0, 1) only runs on a non-empty string, so it cannot fail here.
                if (parStaid.Substring(0, 1) == "!")
                {
                    parStaid = parStaid.Substring(1);
                    stmt = stmt + " and STAID <> @parStaid ";
                }
                else
                    stmt = stmt + " and STAID = @parStaid ";
            }

            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                stmt = stmt + " and ORDTYP = @parOrdtyp ";
            }
            if (!string.IsNullOrEmpty(parOrdidFrom))
            {
                // A * in the From ID is accepted as a wildcard and rewritten to SQL's %, so "A*"
                // becomes "A%". The rewritten value is the one bound below.
                parOrdidFrom = parOrdidFrom.Replace("*", "%");

                // Once the From ID holds a wildcard, it becomes a LIKE pattern and parOrdidTo is
                // ignored.
                if (parOrdidFrom.Contains("%"))
                {
                    stmt = stmt + " AND (ORDID like @parOrdidFrom )";
                }
                else
                {
                    // Without a wildcard, a From plus To is an inclusive range compared as
                    // strings, and a From alone is an exact match.
                    if (!string.IsNullOrEmpty(parOrdidTo))
                    {
                        stmt = stmt + " AND (ORDID >= @parOrdidFrom AND ORDID <= @parOrdidTo  )";
                    }else
                        stmt = stmt + " AND (ORDID = @parOrdidFrom )";
                }
            }
            else
            {
                // A To with no From gives an upper bound only.
                if (!string.IsNullOrEmpty(parOrdidTo))
                {
                    stmt = stmt + " AND (ORDID <= @parOrdidTo)";
                }
            }

            if (!string.IsNullOrEmpty(parLineid))
            {
                stmt = stmt + " and LINID = @parLineid ";
            }

            System.Data.SqlClient.SqlParameter[] paramaters;

            // CREDAT follows the same rules as the dates in GetFDCMACTR: a range when both are
            // given, a same-day match for From alone, an upper bound for To alone, and no clause
            // when neither is given.
            if (parDateCreateFrom != default(DateTime) && parDateCreateTo != default(DateTime))
            {
                stmt = stmt + " AND (CREDAT >= @parDateCreateFrom  AND CREDAT <= @parDateCreateTo )";
            }
            else if (parDateCreateFrom != default(DateTime))
            {               
                // The float-to-int casts on both sides reduce each datetime to midnight of its
                // day, so only the calendar day is compared.
                stmt = stmt + " AND (cast(cast(cast(CREDAT as float) as int) as datetime) = cast(cast(cast(@parDateCreateFrom as float) as int) as datetime) )";
            }
            else if (parDateCreateTo != default(DateTime))
            {
                stmt = stmt + " AND (CREDAT <= @parDateCreateTo)";
            }

            if (!string.IsNullOrEmpty(parMatid))
            {
                stmt = stmt + " AND (MATID = @parMatid)";
            }

            if (!string.IsNullOrEmpty(parGtin))
            {
                stmt = stmt + " AND (PRODID = @parGtin)";
            }

            if (!string.IsNullOrEmpty(parLotno))
            {
                stmt = stmt + " AND (LOTNO = @parLotno)";
            }

            if(!string.IsNullOrEmpty(parMacgrp))
            {
                // Rows with an empty MACGRP match any requested group as well as rows whose MACGRP
                // equals it.
                stmt = stmt + " AND (MACGRP = @parMacGrp OR MACGRP = '') ";
            }

			// The whitelist is ignored whenever parMacgrp is set, so the two MACGRP filters never
			// apply together. A null array adds nothing.
			if (string.IsNullOrEmpty(parMacgrp) && parArrOnlyThatMacgrpS != null)
			{
				// The values are written into the text as quoted literals, not bound, with each
				// single quote doubled. For example, {"L1","L2"} gives IN ('0','L1','L2'). An
				// empty array gives IN ('0',''), and a null element becomes ''.
				stmt = stmt + " AND (MACGRP IN ('0','" + String.Join("','", parArrOnlyThatMacgrpS.Select(m => m == null ? m : m.Replace("'", "''"))) + "')) ";
			}

            // The substituted current time is never named by the CREDAT clause chosen above,
            // because that clause only uses a date that was given.
            if (parDateCreateFrom == default(DateTime))
                parDateCreateFrom = DateTime.Now;
            if (parDateCreateTo == default(DateTime))
                parDateCreateTo = DateTime.Now;

            // From becomes midnight and To becomes 23:59:59.997 of its own day, so the To day is
            // included in full.
            parDateCreateFrom = parDateCreateFrom.Date;
            parDateCreateTo = parDateCreateTo.Date.AddDays(1);
            parDateCreateTo = parDateCreateTo.AddMilliseconds(-3);

            // Twelve parameters are bound on every call, including the rewritten parOrdidFrom and
            // the STAID value with its "!" already removed.
            paramaters = new System.Data.SqlClient.SqlParameter[12];
            paramaters[0] = new System.Data.SqlClient.SqlParameter();
            paramaters[0].ParameterName = "@parDateCreateFrom";
            paramaters[0].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[0].Value = parDateCreateFrom;

            paramaters[1] = new System.Data.SqlClient.SqlParameter();
            paramaters[1].ParameterName = "@parDateCreateTo";
            paramaters[1].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[1].Value = parDateCreateTo;            

            paramaters[2] = new System.Data.SqlClient.SqlParameter();
            paramaters[2].ParameterName = "@parPntid";
            paramaters[2].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[2].Size = 6;
            paramaters[2].Value = parPntid;

            paramaters[3] = new System.Data.SqlClient.SqlParameter();
            paramaters[3].ParameterName = "@parStaid";
            paramaters[3].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[3].Size = 10;
            paramaters[3].Value = parStaid;

            paramaters[4] = new System.Data.SqlClient.SqlParameter();
            paramaters[4].ParameterName = "@parOrdidFrom";
            paramaters[4].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[4].Size = 20;
            paramaters[4].Value = parOrdidFrom;

            paramaters[5] = new System.Data.SqlClient.SqlParameter();
            paramaters[5].ParameterName = "@parOrdidTo";
            paramaters[5].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[5].Size = 20;
            paramaters[5].Value = parOrdidTo;

            paramaters[6] = new System.Data.SqlClient.SqlParameter();
            paramaters[6].ParameterName = "@parMatid";
            paramaters[6].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[6].Size = 20;
            paramaters[6].Value = parMatid;

            paramaters[7] = new System.Data.SqlClient.SqlParameter();
            paramaters[7].ParameterName = "@parGtin";
            paramaters[7].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[7].Size = 20;
            paramaters[7].Value = parGtin;

            paramaters[8] = new System.Data.SqlClient.SqlParameter();
            paramaters[8].ParameterName = "@parOrdtyp";
            paramaters[8].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[8].Size = 6;
            paramaters[8].Value = parOrdtyp;

            paramaters[9] = new System.Data.SqlClient.SqlParameter();
            paramaters[9].ParameterName = "@parLineid";
            paramaters[9].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[9].Size = 6;
            paramaters[9].Value = parLineid;

            paramaters[10] = new System.Data.SqlClient.SqlParameter();
            paramaters[10].ParameterName = "@parLotno";
            paramaters[10].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[10].Size = 20;
            paramaters[10].Value = parLotno;

            paramaters[11] = new System.Data.SqlClient.SqlParameter();
            paramaters[11].ParameterName = "@parMacGrp";
            paramaters[11].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[11].Size = 20;
            paramaters[11].Value = parMacgrp;

            // ORDID DESC puts the highest IDs first, and within one order the lines are listed in
            // LINID order. TOP then keeps the first partop rows of that ordering.
            stmt = stmt + " ORDER BY ORDID DESC, LINID";

            sqlParam.SqlString = stmt;

            sqlParam.SetSqlCustParameter(paramaters);
            return sqlParam;
        }



        /// <summary>
        /// Lists FDCWORDT rows with the same optional filters as GetFDCWORDT, minus the STAID
        /// negation and the MACGRP whitelist. It has no TOP limit. It adds a LOTNO prefix-wildcard
        /// mode and an optional minimum for QTYSTR minus QTYCMP. All thirteen parameters are bound
        /// on every call.
        /// </summary>
        public static SqlParam GetFDCWORDTSAL(
                                              string parPntid,
                                              string parStaid,
                                              string parOrdidFrom,
                                              string parOrdidTo,
                                              DateTime parDateCreateFrom,
                                              DateTime parDateCreateTo,
                                              string parMatid,
                                              string parGtin,
                                              string parLineid,
                                              string parOrdtyp, string parLotno, string parMacgrp, int parQtysal)
        {

            SqlParam sqlParam = new SqlParam();

            // There is no TOP here, so every matching row is returned. The column list is shorter
            // than in GetFDCWORDT.
            string stmt = "SELECT  ORDID, LINID, CAST(QTYORD AS int) AS QTYORD, CAST(QTYCMP AS int) AS QTYCMP, MATID, PRODID, MATNAM, LOTNO, EXPDAT, CREDAT, ORDTYP, MATTYP, QTYUOM ,  CAST(QTYSCR AS int) AS QTYSCR, CAST(QTYSTR AS int) AS QTYSTR , STAID , KEYVAL , NBREMP, TERPID, PRODSCH, COMPANY, PRODDAT, UPDLOG, OPNAM, USERFLD1, MACGRP, CAST(PACKQTY AS int) AS PACKQTY, PACKUOM, CAST(QTYSAM AS int) AS QTYSAM FROM  FDCWORDT";

            stmt = stmt + " where pntid = @parPntid ";

            // Unlike GetFDCWORDT, a leading "!" is not treated specially here; it is compared as
            // part of the STAID value.
            if (!string.IsNullOrEmpty(parStaid))
            {
                stmt = stmt + " and STAID = @parStaid ";
            }

            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                stmt = stmt + " and ORDTYP = @parOrdtyp ";
            }
            if (!string.IsNullOrEmpty(parOrdidFrom))
            {
                parOrdidFrom = parOrdidFrom.Replace("*", "%");

                if (parOrdidFrom.Contains("%"))
                {
                    stmt = stmt + " AND (ORDID like @parOrdidFrom )";
                }
                else
                {
                    if (!string.IsNullOrEmpty(parOrdidTo))
                    {
                        stmt = stmt + " AND (ORDID >= @parOrdidFrom AND ORDID <= @parOrdidTo  )";
                    }else
                        stmt = stmt + " AND (ORDID = @parOrdidFrom )";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(parOrdidTo))
                {
                    stmt = stmt + " AND (ORDID <= @parOrdidTo)";
                }
            }

            if (!string.IsNullOrEmpty(parLineid))
            {
                stmt = stmt + " and LINID = @parLineid ";
            }

            System.Data.SqlClient.SqlParameter[] paramaters;

            if (parDateCreateFrom != default(DateTime) && parDateCreateTo != default(DateTime))
            {
                stmt = stmt + " AND (CREDAT >= @parDateCreateFrom  AND CREDAT <= @parDateCreateTo )";
            }
            else if (parDateCreateFrom != default(DateTime))
            {
                stmt = stmt + " AND (cast(cast(cast(CREDAT as float) as int) as datetime) = cast(cast(cast(@parDateCreateFrom as float) as int) as datetime) )";
            }
            else if (parDateCreateTo != default(DateTime))
            {
                stmt = stmt + " AND (CREDAT <= @parDateCreateTo)";
            }

            if (!string.IsNullOrEmpty(parMatid))
            {
                stmt = stmt + " AND (MATID = @parMatid)";
            }


            if (!string.IsNullOrEmpty(parGtin))
            {
                stmt = stmt + " AND (PRODID = @parGtin)";
            }

            if (!string.IsNullOrEmpty(parLotno))
            {
                // Only the first character decides the mode. "%12" uses LIKE and matches any lot
                // ending in 12. "12%" uses equality, so its % is compared as a literal character.
                if (parLotno.Substring(0, 1) == "%")
                    stmt = stmt + " AND (LOTNO LIKE @parLotno)";
                else
                    stmt = stmt + " AND (LOTNO = @parLotno)";
            }

            if (!string.IsNullOrEmpty(parMacgrp))
            {
                stmt = stmt + " AND (MACGRP = @parMacGrp OR MACGRP = '') ";
            }

            // Zero means no quantity filter. Any other value, negative included, keeps rows where
            // QTYSTR minus QTYCMP is at least that value. For example, 5 keeps rows where QTYSTR
            // is 20 and QTYCMP is 15.
            if (parQtysal != 0)
            {
                stmt = stmt + " AND (QTYSTR - QTYCMP >= @parQtysal) ";
            }

            // As in the other builders, a missing date becomes the current time only so the
            // parameter has a value. Then From becomes midnight and To becomes 23:59:59.997 of its
            // own day.
            if (parDateCreateFrom == default(DateTime))
                parDateCreateFrom = DateTime.Now;
            if (parDateCreateTo == default(DateTime))
                parDateCreateTo = DateTime.Now;

            parDateCreateFrom = parDateCreateFrom.Date;
            parDateCreateTo = parDateCreateTo.Date.AddDays(1);
            parDateCreateTo = parDateCreateTo.AddMilliseconds(-3);

            // Slot 12 carries the quantity as an Int, matching the integer difference it is
            // compared with.
            paramaters = new System.Data.SqlClient.SqlParameter[13];
            paramaters[0] = new System.Data.SqlClient.SqlParameter();
            paramaters[0].ParameterName = "@parDateCreateFrom";
            paramaters[0].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[0].Value = parDateCreateFrom;

            paramaters[1] = new System.Data.SqlClient.SqlParameter();
            paramaters[1].ParameterName = "@parDateCreateTo";
            paramaters[1].SqlDbType = System.Data.SqlDbType.DateTime;
            paramaters[1].Value = parDateCreateTo;

            paramaters[2] = new System.Data.SqlClient.SqlParameter();
            paramaters[2].ParameterName = "@parPntid";
            paramaters[2].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[2].Size = 6;
            paramaters[2].Value = parPntid;

            paramaters[3] = new System.Data.SqlClient.SqlParameter();
            paramaters[3].ParameterName = "@parStaid";
            paramaters[3].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[3].Size = 10;
            paramaters[3].Value = parStaid;

            paramaters[4] = new System.Data.SqlClient.SqlParameter();
            paramaters[4].ParameterName = "@parOrdidFrom";
            paramaters[4].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[4].Size = 20;
            paramaters[4].Value = parOrdidFrom;

            paramaters[5] = new System.Data.SqlClient.SqlParameter();
            paramaters[5].ParameterName = "@parOrdidTo";
            paramaters[5].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[5].Size = 20;
            paramaters[5].Value = parOrdidTo;

            paramaters[6] = new System.Data.SqlClient.SqlParameter();
            paramaters[6].ParameterName = "@parMatid";
            paramaters[6].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[6].Size = 20;
            paramaters[6].Value = parMatid;

            paramaters[7] = new System.Data.SqlClient.SqlParameter();
            paramaters[7].ParameterName = "@parGtin";
            paramaters[7].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[7].Size = 20;
            paramaters[7].Value = parGtin;

            paramaters[8] = new System.Data.SqlClient.SqlParameter();
            paramaters[8].ParameterName = "@parOrdtyp";
            paramaters[8].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[8].Size = 6;
            paramaters[8].Value = parOrdtyp;

            paramaters[9] = new System.Data.SqlClient.SqlParameter();
            paramaters[9].ParameterName = "@parLineid";
            paramaters[9].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[9].Size = 6;
            paramaters[9].Value = parLineid;

            paramaters[10] = new System.Data.SqlClient.SqlParameter();
            paramaters[10].ParameterName = "@parLotno";
            paramaters[10].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[10].Size = 20;
            paramaters[10].Value = parLotno;

            paramaters[11] = new System.Data.SqlClient.SqlParameter();
            paramaters[11].ParameterName = "@parMacGrp";
            paramaters[11].SqlDbType = System.Data.SqlDbType.VarChar;
            paramaters[11].Size = 20;
            paramaters[11].Value = parMacgrp;

            paramaters[12] = new System.Data.SqlClient.SqlParameter();
            paramaters[12].ParameterName = "@parQtysal";
            paramaters[12].SqlDbType = System.Data.SqlDbType.Int;
            paramaters[12].Value = parQtysal;

            // The rows group by ORDTYP and ORDID. Within each line, the smallest value of QTYSTR
            // minus QTYCMP comes first.
            stmt = stmt + " ORDER BY ORDTYP , ORDID , LINID, (QTYSTR - QTYCMP)";

            sqlParam.SqlString = stmt;

            sqlParam.SetSqlCustParameter(paramaters);
            return sqlParam;
        }


    }
}

#endregion
