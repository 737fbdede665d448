/*
 * Builds SQL for work-order handling units (FDCWORDT_HU), per-split machine rows (FDCMACTR), order
 * lines (FDCWORDT) and ADCCOUNTTR rows, and resolves a GTIN to a material code and name. Most
 * builders return a SqlParam that pairs statement text with typed SqlParameter objects whose names
 * match the @ placeholders. The others return plain text in which each value is passed through
 * EscapeSqlLiteral and quoted inline. Optional filters are added only when their argument is
 * non-empty, so an empty argument widens the match rather than matching blank columns. Only
 * GetSunCodeDescription runs queries, through ExecuteQuery; the PrintLabelITS overloads only fill
 * defaults and forward.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.ServiceModel;
using System.Resources;
using EVTAVAN.ARC.Engine;
using System.Drawing;
using System.Drawing.Printing;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        #region ASConfCurrent - Globals

        /// <summary>
        /// Builds a one-value query that adds two counts for the order keyed by plant, order type
        /// and order id. Example: an order has three HU rows, one linked to a record with STAID
        /// 'OK', one linked to a 'SOLD' record and one with a null IDAWMSTUTR. The first subquery
        /// counts 1 and the second counts 1, giving 2.
        /// </summary>
        public static SqlParam GetFDCWORDT_HU_NOT_ASSIGNED(string parPntid, string parOrdtyp, string parOrdid)
        {
            SqlParam sqlParam = new SqlParam();

            // Both subqueries use each placeholder, but one SqlParameter per name is enough
            // because SqlClient binds parameters by name.
            SqlParameter[] plCor = new SqlParameter[3];
            plCor[0] = new SqlParameter();
            plCor[0].ParameterName = "@parPntid";
            plCor[0].SqlDbType = SqlDbType.VarChar;
            plCor[0].Size = 6;
            plCor[0].Value = parPntid;

            plCor[1] = new SqlParameter();
            plCor[1].ParameterName = "@parOrdtyp";
            plCor[1].SqlDbType = SqlDbType.VarChar;
            plCor[1].Size = 6;
            plCor[1].Value = parOrdtyp;

            plCor[2] = new SqlParameter();
            plCor[2].ParameterName = "@parOrdid";
            plCor[2].SqlDbType = SqlDbType.VarChar;
            plCor[2].Size = 20;
            plCor[2].Value = parOrdid;

            string sqlString = "SELECT " ;
            sqlString += "(SELECT COUNT(*)FROM FDCWORDT_HU RIGHT JOIN ";
            // The 'SOLD' test is part of the join condition. The WHERE on FDCWORDT_HU columns then
            // drops the AWMSTUTR rows that the right join keeps without a match. As a result, this
            // subquery counts only HU rows tied to a record that is not SOLD.
            sqlString += " AWMSTUTR ON FDCWORDT_HU.IDAWMSTUTR = AWMSTUTR.ID AND AWMSTUTR.STAID != 'SOLD' ";
            sqlString += " where   FDCWORDT_HU.PNTID = @parPntid AND FDCWORDT_HU.ORDTYP = @parOrdtyp  AND FDCWORDT_HU.ORDID = @parOrdid) ";
            sqlString += " + ";
            sqlString += "(SELECT COUNT(*) ";
            sqlString += "FROM         FDCWORDT_HU ";
            sqlString += "where  FDCWORDT_HU.PNTID = @parPntid AND FDCWORDT_HU.ORDTYP = @parOrdtyp  AND FDCWORDT_HU.ORDID = @parOrdid ";
            // The second subquery counts HU rows that are not tied to any record, treating a null
            // and a blank IDAWMSTUTR alike; an HU linked to a SOLD record falls into neither
            // count.
            sqlString += "AND  (IDAWMSTUTR IS NULL OR IDAWMSTUTR = '')) ";

            sqlParam.SqlString = sqlString;
            sqlParam.SetSqlCustParameter(plCor);
            return sqlParam;
        }

        
        /// <summary>
        /// Lists the order's HUs with their quantity as int, their line, and the material and lot
        /// from the order line. It also returns a PACK label, the pack unit and the linked record's
        /// status, sorted by line and then HU.
        /// </summary>
        public static SqlParam GetFDCWORDT_HU(string parPntid, string parOrdtyp, string parOrdid)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] plCor = new SqlParameter[3];
            plCor[0] = new SqlParameter();
            plCor[0].ParameterName = "@parPntid";
            plCor[0].SqlDbType = SqlDbType.VarChar;
            plCor[0].Size = 6;
            plCor[0].Value = parPntid;

            plCor[1] = new SqlParameter();
            plCor[1].ParameterName = "@parOrdtyp";
            plCor[1].SqlDbType = SqlDbType.VarChar;
            plCor[1].Size = 6;
            plCor[1].Value = parOrdtyp;

            plCor[2] = new SqlParameter();
            plCor[2].ParameterName = "@parOrdid";
            plCor[2].SqlDbType = SqlDbType.VarChar;
            plCor[2].Size = 20;
            plCor[2].Value = parOrdid;

            string sqlString = "SELECT    HU1.HU, CAST(HU1.QTYHU AS int) AS QTYHU, HU1.LINID, ";
            // PACK is '/' when the HU has no link or no child serial, '/' + SERNO when the child
            // has no ITEMID, and ITEMID + '/' + SERNO otherwise; for example, ITEMID 'A1' and
            // SERNO '77' give 'A1/77'.
            sqlString += " FDCWORDT.MATID, FDCWORDT.LOTNO, (case when HU1.IDAWMSTUTR is NULL OR AWMSTUTR_1.SERNO IS null then '/' WHEN AWMSTUTR_1.ITEMID is null THEN  ('/' + AWMSTUTR_1.SERNO) ELSE (AWMSTUTR_1.ITEMID + '/' + AWMSTUTR_1.SERNO) END) AS PACK, ";
            sqlString += " (case when AWMSTUTR_1.QTYUOM is null then '' ELSE AWMSTUTR_1.QTYUOM END) AS PACKTYP, ";
            // STAID comes from the HU's own linked record and is '' when there is no link, while
            // PACKTYP comes from the child record joined as AWMSTUTR_1.
            sqlString += " (case when AWMSTUTR.STAID is null then '' ELSE AWMSTUTR.STAID END) AS STAID ";
            sqlString += " FROM FDCWORDT_HU as HU1 ";
            // The left join keeps HUs whose order line is missing, returning null MATID and LOTNO
            // for them.
            sqlString += "\tLEFT JOIN FDCWORDT ";
            sqlString += " ON HU1.PNTID = FDCWORDT.PNTID AND HU1.ORDTYP = FDCWORDT.ORDTYP AND HU1.ORDID = FDCWORDT.ORDID AND HU1.LINID = FDCWORDT.LINID ";
            // AWMSTUTR is joined twice: by ID to read the HU's own record status, and as
            // AWMSTUTR_1 by IDMST to read records whose IDMST points at it. An HU with two such
            // records comes back on two rows; with none, it still appears once with '/' and
            // blanks.
            sqlString += " LEFT JOIN AWMSTUTR ON HU1.IDAWMSTUTR = AWMSTUTR.ID ";
            sqlString += " LEFT JOIN AWMSTUTR AS AWMSTUTR_1 ON HU1.IDAWMSTUTR = AWMSTUTR_1.IDMST  ";
            sqlString += " WHERE HU1.PNTID=@parPntid AND HU1.ORDTYP=@parOrdtyp AND HU1.ORDID=@parOrdid ";
            sqlString += " ORDER BY HU1.LINID ASC , HU1.HU ASC ";

            sqlParam.SqlString = sqlString;
            sqlParam.SetSqlCustParameter(plCor);
            return sqlParam;
        }

        /// <summary>
        /// Fetches every FDCWORDT_HU column for one HU of the order, plus QTYHU as int under
        /// QTYHUINT and the MATID of its order line. The left join keeps the HU even when its line
        /// is missing, in which case MATID is null.
        /// </summary>
        public static SqlParam GetFDCWORDT_HU_FOR_ITEM(string parPntid, string parOrdtyp, string parOrdid, string parHU)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] plCor = new SqlParameter[4];
            plCor[0] = new SqlParameter();
            plCor[0].ParameterName = "@parPntid";
            plCor[0].SqlDbType = SqlDbType.VarChar;
            plCor[0].Size = 6;
            plCor[0].Value = parPntid;

            plCor[1] = new SqlParameter();
            plCor[1].ParameterName = "@parOrdtyp";
            plCor[1].SqlDbType = SqlDbType.VarChar;
            plCor[1].Size = 6;
            plCor[1].Value = parOrdtyp;

            plCor[2] = new SqlParameter();
            plCor[2].ParameterName = "@parOrdid";
            plCor[2].SqlDbType = SqlDbType.VarChar;
            plCor[2].Size = 20;
            plCor[2].Value = parOrdid;

            plCor[3] = new SqlParameter();
            plCor[3].ParameterName = "@parHU";
            plCor[3].SqlDbType = SqlDbType.VarChar;
            plCor[3].Size = 20;
            plCor[3].Value = parHU;

            // FDCWORDT_HU.* keeps the raw QTYHU next to QTYHUINT, so callers can read either form.
            string sqlString = "SELECT FDCWORDT_HU.*,CAST(FDCWORDT_HU.QTYHU AS INT) AS QTYHUINT , FDCWORDT.MATID ";
            sqlString += " FROM FDCWORDT_HU";
            sqlString += " LEFT JOIN  FDCWORDT ON FDCWORDT_HU.PNTID = FDCWORDT.PNTID AND FDCWORDT_HU.ORDTYP = FDCWORDT.ORDTYP AND FDCWORDT_HU.ORDID = FDCWORDT.ORDID AND FDCWORDT_HU.LINID = FDCWORDT.LINID ";
            sqlString += " WHERE FDCWORDT_HU.PNTID=@parPntid AND FDCWORDT_HU.ORDTYP=@parOrdtyp AND FDCWORDT_HU.ORDID=@parOrdid AND FDCWORDT_HU.HU=@parHU";

            sqlParam.SqlString = sqlString;
            sqlParam.SetSqlCustParameter(plCor);
            return sqlParam;
        }

        

        #region FDCWORDT_HU
        /// <summary>
        /// Builds an UPDATE that stores parID in IDAWMSTUTR for the HU rows matching the order keys
        /// and the HU code.
        /// </summary>
        public static SqlParam UpdateFDCWORDT_HU_IDAWMSTUTR(string parPntid, string parOrdtyp, string parOrdid, string parLinid, string parHU, long parID)
        {

            SqlParam sqlParam = new SqlParam();

            SqlParameter[] plCor = new SqlParameter[6];
            plCor[0] = new SqlParameter();
            plCor[0].ParameterName = "@parPntid";
            plCor[0].SqlDbType = SqlDbType.VarChar;
            plCor[0].Size = 6;
            plCor[0].Value = parPntid;

            plCor[1] = new SqlParameter();
            plCor[1].ParameterName = "@parOrdtyp";
            plCor[1].SqlDbType = SqlDbType.VarChar;
            plCor[1].Size = 6;
            plCor[1].Value = parOrdtyp;

            plCor[2] = new SqlParameter();
            plCor[2].ParameterName = "@parOrdid";
            plCor[2].SqlDbType = SqlDbType.VarChar;
            plCor[2].Size = 20;
            plCor[2].Value = parOrdid;

            plCor[3] = new SqlParameter();
            plCor[3].ParameterName = "@parLinid";
            plCor[3].SqlDbType = SqlDbType.VarChar;
            plCor[3].Size = 6;
            plCor[3].Value = parLinid;

            plCor[4] = new SqlParameter();
            plCor[4].ParameterName = "@parHU";
            plCor[4].SqlDbType = SqlDbType.VarChar;
            plCor[4].Size = 20;
            plCor[4].Value = parHU;

            // BigInt is fixed-width, so no Size is set here, unlike the VarChar parameters.
            plCor[5] = new SqlParameter();
            plCor[5].ParameterName = "@parID";
            plCor[5].SqlDbType = SqlDbType.BigInt;
            plCor[5].Value = parID;

            string sqlString = "UPDATE FDCWORDT_HU SET IDAWMSTUTR=@parID";
            sqlString += " WHERE PNTID = @parPntid AND ORDTYP = @parOrdtyp AND ORDID = @parOrdid";
            // With an empty line id the LINID filter is left out, so every row of the order
            // carrying that HU code is updated, whatever its line. @parLinid is still in the
            // parameter list, but the text does not reference it.
            if (!string.IsNullOrEmpty(parLinid))
                sqlString += " AND LINID = @parLinid";
            sqlString += " AND HU = @parHU";

            sqlParam.SqlString = sqlString;
            sqlParam.SetSqlCustParameter(plCor);

            return sqlParam;
        }

        #endregion FDCWORDT_HU

        #region FDCMACTR

        /// <summary>
        /// Reads all FDCMACTR columns for one split of an order type at a plant. QTYSTR, QTYCMP,
        /// QTYSCR and QTYSAM are also returned as int under I-prefixed names.
        /// </summary>
        public static SqlParam GetFDCMACTR_OrderSplit(string parPntid, string parOrdSplit, string parOrdTyp)
        {
            SqlParam sqlParam = new SqlParam();

            string sqlString = " SELECT *, CAST(QTYSTR AS int) AS IQTYSTR, CAST(QTYCMP AS int) AS IQTYCMP, CAST(QTYSCR AS int) AS IQTYSCR, CAST(QTYSAM AS int) AS IQTYSAM FROM FDCMACTR ";
            sqlString += " where PNTID = @parPntid ";
            sqlString += " and ORDTYP = @parOrdTyp ";
            sqlString += " and ORDSPLIT = @parOrdSplit ";
           

            // The array order differs from the placeholder order in the text, which works because
            // binding is by name; only ParameterName has to match. The split key is the only one
            // sized 24.
            SqlParameter[] plCor = new SqlParameter[3];
            plCor[0] = new SqlParameter();
            plCor[0].ParameterName = "@parPntid";
            plCor[0].SqlDbType = SqlDbType.VarChar;
            plCor[0].Size = 6;
            plCor[0].Value = parPntid;

            plCor[1] = new SqlParameter();
            plCor[1].ParameterName = "@parOrdSplit";
            plCor[1].SqlDbType = SqlDbType.VarChar;
            plCor[1].Size = 24;
            plCor[1].Value = parOrdSplit;


            plCor[2] = new SqlParameter();
            plCor[2].ParameterName = "@parOrdTyp";
            plCor[2].SqlDbType = SqlDbType.VarChar;
            plCor[2].Size = 6;
            plCor[2].Value = parOrdTyp;

            sqlParam.SqlString = sqlString;
            sqlParam.SetSqlCustParameter(plCor);
            return sqlParam;
        }

        /// <summary>
        /// Runs the same query as GetFDCMACTR_OrderSplit, narrowed to one QTYUOM when parQtyuom is
        /// non-empty.
        /// </summary>
        public static SqlParam GetFDCMACTR_OrderSplitUom(string parPntid, string parOrdSplit, string parOrdTyp, string parQtyuom)
        {
            SqlParam sqlParam = new SqlParam();

            string sqlString = " SELECT *, CAST(QTYSTR AS int) AS IQTYSTR, CAST(QTYCMP AS int) AS IQTYCMP, CAST(QTYSCR AS int) AS IQTYSCR, CAST(QTYSAM AS int) AS IQTYSAM FROM FDCMACTR ";
            sqlString += " where PNTID = @parPntid ";
            sqlString += " and ORDTYP = @parOrdTyp ";
            sqlString += " and ORDSPLIT = @parOrdSplit ";

            // When parQtyuom is null or empty the clause is skipped and rows of every unit come
            // back, while @parQtyuom is still supplied but unreferenced.
            if (!string.IsNullOrEmpty(parQtyuom))
                sqlString = sqlString + " and QTYUOM = @parQtyuom";

            SqlParameter[] plCor = new SqlParameter[4];
            plCor[0] = new SqlParameter();
            plCor[0].ParameterName = "@parPntid";
            plCor[0].SqlDbType = SqlDbType.VarChar;
            plCor[0].Size = 6;
            plCor[0].Value = parPntid;

            plCor[1] = new SqlParameter();
            plCor[1].ParameterName = "@parOrdSplit";
            plCor[1].SqlDbType = SqlDbType.VarChar;
            plCor[1].Size = 24;
            plCor[1].Value = parOrdSplit;


            plCor[2] = new SqlParameter();
            plCor[2].ParameterName = "@parOrdTyp";
            plCor[2].SqlDbType = SqlDbType.VarChar;
            plCor[2].Size = 6;
            plCor[2].Value = parOrdTyp;

            plCor[3] = new SqlParameter();
            plCor[3].ParameterName = "@parQtyuom";
            plCor[3].SqlDbType = SqlDbType.VarChar;
            plCor[3].Size = 6;
            plCor[3].Value = parQtyuom;

            sqlParam.SqlString = sqlString;
            sqlParam.SetSqlCustParameter(plCor);
            return sqlParam;
        }


        /// <summary>
        /// Counts FDCMACTR rows for the same keys as GetFDCMACTR_OrderSplit and returns one scalar,
        /// which is 0 when the split has no rows.
        /// </summary>
        public static SqlParam GetFDCMACTR_OrderSplit_Count(string parPntid, string parOrdSplit, string parOrdTyp)
        {
            SqlParam sqlParam = new SqlParam();

            string sqlString = " SELECT COUNT(*) FROM FDCMACTR ";
            sqlString += " where PNTID = @parPntid ";
            sqlString += " and ORDTYP = @parOrdTyp ";
            sqlString += " and ORDSPLIT = @parOrdSplit ";


            SqlParameter[] plCor = new SqlParameter[3];
            plCor[0] = new SqlParameter();
            plCor[0].ParameterName = "@parPntid";
            plCor[0].SqlDbType = SqlDbType.VarChar;
            plCor[0].Size = 6;
            plCor[0].Value = parPntid;

            plCor[1] = new SqlParameter();
            plCor[1].ParameterName = "@parOrdSplit";
            plCor[1].SqlDbType = SqlDbType.VarChar;
            plCor[1].Size = 24;
            plCor[1].Value = parOrdSplit;


            plCor[2] = new SqlParameter();
            plCor[2].ParameterName = "@parOrdTyp";
            plCor[2].SqlDbType = SqlDbType.VarChar;
            plCor[2].Size = 6;
            plCor[2].Value = parOrdTyp;

            sqlParam.SqlString = sqlString;
            sqlParam.SetSqlCustParameter(plCor);
            return sqlParam;
        }

        public static string GetASYSROLES(string parPntid)
        {
            // Returns text rather than a SqlParam, so the plant id is embedded as a quoted literal
            // after EscapeSqlLiteral and the caller runs the string with no parameters.
            string sqlString = "SELECT * FROM ASYSROLES_ENABLE WHERE PNTID='" + EscapeSqlLiteral(parPntid) + "'";
            return sqlString;
        }

        /// <summary>
        /// Sums QTYCMP, QTYSCR and QTYSAM for one order line, optionally limited to MACGRP
        /// (parLine) and MACID (parUnit). When no rows match, SUM yields NULL, so each total comes
        /// back null rather than 0.
        /// </summary>
        public static string GetFDCMACTR_Qty_Sum(string parPntid, string parOrderType, string parOrderId, string parOrderLine, string parLine, string parUnit)
        {
            string sqlString = " SELECT CAST(SUM(QTYCMP) AS INT) AS QTYTOTCMP, CAST(SUM(QTYSCR) AS INT) AS QTYTOTSCR, CAST(SUM(QTYSAM) AS INT) AS QTYTOTSAM FROM FDCMACTR ";
            sqlString = sqlString + " where PNTID='" + EscapeSqlLiteral(parPntid) + "'";
            sqlString = sqlString + " and ORDTYP='" + EscapeSqlLiteral(parOrderType) + "'";
            sqlString = sqlString + " and ORDID='" + EscapeSqlLiteral(parOrderId) + "'";
            sqlString = sqlString + " and LINID='" + EscapeSqlLiteral(parOrderLine) + "'";
            if (!string.IsNullOrEmpty(parLine))
                sqlString = sqlString + " and MACGRP='" + EscapeSqlLiteral(parLine) + "'";
            if (!string.IsNullOrEmpty(parUnit))
                sqlString = sqlString + " and MACID='" + EscapeSqlLiteral(parUnit) + "'";

            return sqlString;
        }

        /// <summary>
        /// Sums QTYSTR on an order line. A non-empty parOrderSplit is excluded with &lt;&gt;, so
        /// the sum covers the line's other splits; for example, splits holding 10, 20 and 5, with
        /// the third excluded, give 30.
        /// </summary>
        public static string GetFDCMACTR_QtyStr_Sum(string parPntid, string parOrderType, string parOrderId, string parOrderLine, string parOrderSplit, string parTrnsta, string parFlag)
        {
            string sqlString = " SELECT CAST(SUM(QTYSTR) AS INT) AS QTYTOTSTR FROM FDCMACTR ";
            sqlString = sqlString + " where PNTID='" + EscapeSqlLiteral(parPntid) + "'";
            sqlString = sqlString + " and ORDTYP='" + EscapeSqlLiteral(parOrderType) + "'";
            sqlString = sqlString + " and ORDID='" + EscapeSqlLiteral(parOrderId) + "'";
            sqlString = sqlString + " and LINID='" + EscapeSqlLiteral(parOrderLine) + "'";
            if (!string.IsNullOrEmpty(parOrderSplit))
                sqlString = sqlString + " and ORDSPLIT<>'" + EscapeSqlLiteral(parOrderSplit) + "'";
            if (!string.IsNullOrEmpty(parTrnsta))
                sqlString = sqlString + " and TRNSTA='" + EscapeSqlLiteral(parTrnsta) + "'";
            // The TRNSTA and USERFLG1 filters apply only when given; empty arguments leave those
            // columns unconstrained.
            if (!string.IsNullOrEmpty(parFlag))
                sqlString = sqlString + " and USERFLG1='" + EscapeSqlLiteral(parFlag) + "'";

            return sqlString;
        }
        #endregion FDCMACTR

        #region FDCWORDT

        /// <summary>
        /// Sums QTYSTR and QTYCMP over all lines of an order, optionally filtered on STAID; both
        /// totals are null when no line matches.
        /// </summary>
        public static string GetFDCWORDT_QtyCmpStr_Sum(string parPntid, string parOrderType, string parOrderId, string parStaid)
        {
            string sqlString = " SELECT CAST(SUM(QTYSTR) AS INT) AS QTYTOTSTR, CAST(SUM(QTYCMP) AS INT) AS QTYTOTCMP FROM FDCWORDT ";
            sqlString = sqlString + " where PNTID='" + EscapeSqlLiteral(parPntid) + "'";
            sqlString = sqlString + " and ORDTYP='" + EscapeSqlLiteral(parOrderType) + "'";
            sqlString = sqlString + " and ORDID='" + EscapeSqlLiteral(parOrderId) + "'";
            if (!string.IsNullOrEmpty(parStaid))
            {
                // A leading "!" negates the status test: "!XX" adds STAID<>'XX' using the text
                // after the mark, while "XX" adds STAID='XX'. The non-empty check above keeps
                // Substring(0,1) from failing on an empty string.
                if (parStaid.Substring(0,1) == "!")
                    sqlString = sqlString + " and STAID<>'" + EscapeSqlLiteral(parStaid.Substring(1)) + "'";
                else
                    sqlString = sqlString + " and STAID='" + EscapeSqlLiteral(parStaid) + "'";
            }
            return sqlString;
        }
        #endregion FDCWORDT

        public static string GetADCCOUNTTR_Order_Line(string parPntid, string parOrdTyp, string parOrdId, string parOrderLine, string parLineId, string parModuleId, string parStaid)
        {
            // Forwards with an empty material id, which drops the MATID filter from the query.
            return GetADCCOUNTTR_Order_Line(parPntid, parOrdTyp, parOrdId, parOrderLine, parLineId, parModuleId, parStaid, "");
        }

        
        /// <summary>
        /// Selects MATID, MATTYP, CNTID, STRPOS, STPPOS, PREFIX, FORMAT and KEYVAL from ADCCOUNTTR
        /// for an order. The line, MACGRP, MACID, STAID and MATID filters are each added only when
        /// their argument is non-empty, so passing them all empty returns every row of the order.
        /// </summary>
        public static string GetADCCOUNTTR_Order_Line(string parPntid, string parOrdTyp, string parOrdId, string parOrderLine, string parLineId, string parModuleId, string parStaid, string parMatid)
        {
            string sqlString = " SELECT MATID,MATTYP,CNTID,STRPOS,STPPOS,PREFIX,FORMAT,KEYVAL FROM ADCCOUNTTR ";
            sqlString = sqlString + " where PNTID='" + EscapeSqlLiteral(parPntid) + "'";
            sqlString = sqlString + " and ORDTYP='" + EscapeSqlLiteral(parOrdTyp) + "'";
            sqlString = sqlString + " and ORDID='" + EscapeSqlLiteral(parOrdId) + "'";
            if (!string.IsNullOrEmpty(parOrderLine))
                sqlString = sqlString + " and LINID='" + EscapeSqlLiteral(parOrderLine) + "'";
            if (!string.IsNullOrEmpty(parLineId))
                sqlString = sqlString + " and MACGRP='" + EscapeSqlLiteral(parLineId) + "'";
            if (!string.IsNullOrEmpty(parModuleId))
                sqlString = sqlString + " and MACID='" + EscapeSqlLiteral(parModuleId) + "'";
            if (!string.IsNullOrEmpty(parStaid))
                sqlString = sqlString + " and STAID='" + EscapeSqlLiteral(parStaid) + "'";
            if (!string.IsNullOrEmpty(parMatid))
                sqlString = sqlString + " and MATID='" + EscapeSqlLiteral(parMatid) + "'";

            return sqlString;
        }


        /// <summary>
        /// Looks up a GTIN through GetWDCBOMHD. It fills sunMaterialId with EXTERID, falling back
        /// to MATID, and sunMaterialName with MATNAM. It returns "OK" on success, "Bad Gtin
        /// length", "KO" when neither lookup finds a row, or an error text. On every non-OK path
        /// both outputs are cleared.
        /// </summary>
        public string GetSunCodeDescription(string plantId, string gtin, ref string sunMaterialId, ref string sunMaterialName)
        {
            string result = "OK";
            string matid = string.Empty;
            SqlQueryResult sqlResult = null;
            SqlParam sqlParam = null;
            SqlQueryResult sqlResultKUNMH = null;
            SqlParam sqlParamKUNMH = null;

            try
            {
                // Only 14-character input is looked up. A null gtin throws here and is reported by
                // the catch block as "ERROR IN GetSunCodeDescription: ..." with both outputs
                // cleared.
                if (gtin.Length != 14)
                {
                    result = "Bad Gtin length";
                    sunMaterialId = "";
                    sunMaterialName = "";
                    return result;
                }
                sqlParam = GetWDCBOMHD(plantId, gtin, "");
                // IsSuccess is checked before Table is used; a failed first query returns its
                // error text without trying the fallback variant below.
                sqlResult = ExecuteQuery(sqlParam.SqlString, sqlParam.GetSqlCustParameter());
                if (sqlResult.IsSuccess)
                {
                    // When the exact GTIN finds nothing, a second lookup tries a variant whose
                    // first character is replaced by '0' and whose last character is replaced by
                    // what BaseRoutine.AddGS1CheckDigit returns for the first 13.
                    if (sqlResult.Table.Rows.Count == 0)
                    {
                        // Example: "12345678901234" becomes "02345678901234", and "0234567890123"
                        // is then passed to AddGS1CheckDigit, whose result is the GTIN used in the
                        // retry.
                        gtin = "0" + gtin.Substring(1);
                        gtin = BaseRoutine.AddGS1CheckDigit(gtin.Substring(0, gtin.Length - 1));

                        sqlParamKUNMH = GetWDCBOMHD(plantId, gtin, "");
                        sqlResultKUNMH = ExecuteQuery(sqlParamKUNMH.SqlString, sqlParamKUNMH.GetSqlCustParameter());
                        if (sqlResultKUNMH.IsSuccess)
                        {
                            if (sqlResultKUNMH.Table.Rows.Count == 0)
                            {
                                result = "KO";
                                sunMaterialId = "";
                                sunMaterialName = "";
                                return result;
                            }
                            // Only the first row is read when several match. IndexOf returns -1
                            // for a missing column, which makes the ItemArray access throw and
                            // sends control to the catch block.
                            sunMaterialId = sqlResultKUNMH.Table.Rows[0].ItemArray[sqlResultKUNMH.Table.Columns.IndexOf("EXTERID")].ToString().Trim();
                            matid = sqlResultKUNMH.Table.Rows[0].ItemArray[sqlResultKUNMH.Table.Columns.IndexOf("MATID")].ToString().Trim();
                            sunMaterialName = sqlResultKUNMH.Table.Rows[0].ItemArray[sqlResultKUNMH.Table.Columns.IndexOf("MATNAM")].ToString().Trim();
                        }
                        else
                        {
                            // If the retry query itself fails, the error text is returned and
                            // both outputs are cleared.
                            result = " GetWDCBOMHD SQL error: " + sqlResultKUNMH.ErrorMessage;
                            sunMaterialId = "";
                            sunMaterialName = "";
                        }
                        sqlResultKUNMH = null;
                    }
                    else
                    {
                        // When the first lookup matched, the same three columns are read from its
                        // first row, and the retry is never run.
                        sunMaterialId = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("EXTERID")].ToString().Trim();
                        matid = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("MATID")].ToString().Trim();
                        sunMaterialName = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("MATNAM")].ToString().Trim();
                    }


                    // A blank EXTERID on the matched row means MATID is reported instead. On the
                    // retry-error path both values are empty, so the output stays empty.
                    if (string.IsNullOrEmpty(sunMaterialId))
                        sunMaterialId = matid;
                }
                else
                {
                    result = " GetWDCBOMHD SQL error: " + sqlResult.ErrorMessage;
                    sunMaterialId = "";
                    sunMaterialName = "";
                }

                sqlResult = null;
            }
            catch (Exception ex)
            {
                result = "ERROR IN GetSunCodeDescription: " + ex.Message;
                sunMaterialId = "";
                sunMaterialName = "";

            }
            return result;
        }

        /// <summary>
        /// Passes null as the reprint message and an empty formSource, and uses local buffers for
        /// the XML and label-type outputs, so those two results are discarded. printer is passed by
        /// ref, so a value set further down reaches the caller.
        /// </summary>
        public string PrintLabelITS(System.Resources.ResourceManager resourceManager, string plantId, string gtin,
            string serialNumber, string labelType, int labelCount, 
            ref string printer, string msgBoX, string msgShrink, string msgCase, string msgPallet,
             string macgrp, string macid)
        {
            string XMLToPrint = string.Empty;
            string labelTypePack = string.Empty;
            return this.PrintLabelITS(resourceManager, plantId, gtin, serialNumber, labelType,
                                  labelCount, ref printer, msgBoX, msgShrink, msgCase, msgPallet,
                                  null,
                                  ref XMLToPrint, ref labelTypePack, "", macgrp, macid);
        }

        /// <summary>
        /// Works like the overload above, but forwards msqReprint instead of null.
        /// </summary>
        public string PrintLabelITS(System.Resources.ResourceManager resourceManager, string plantId, string gtin, 
            string serialNumber, string labelType, int labelCount, 
            ref string printer, string msgBoX, string msgShrink, string msgCase, string msgPallet, 
                        string msqReprint, string macgrp, string macid)
        {
            string XMLToPrint = string.Empty;
            string labelTypePack = string.Empty;
            return this.PrintLabelITS(resourceManager, plantId, gtin, serialNumber, labelType, 
                                  labelCount, ref printer, msgBoX, msgShrink, msgCase, msgPallet, 
                                  msqReprint,
                                  ref XMLToPrint, ref labelTypePack, "", macgrp, macid);
        }
        /// <summary>
        /// Exposes the XML and pack label type through ref arguments and forwards everything to the
        /// overload that takes a trailing bool, passing false.
        /// </summary>
        public string PrintLabelITS(System.Resources.ResourceManager resourceManager, string plantId, string gtin, 
            string serialNumber, string labelType, int labelCount, 
            ref string printer, string msgBoX, string msgShrink, string msgCase, string msgPallet, 
            string msqReprint, 
            ref string XMLToPrintref, ref string labelTypePackRef, string formSource, string macgrp, string macid)
        {
            return this.PrintLabelITS(resourceManager, plantId, gtin, serialNumber, labelType,
                                  labelCount, ref printer, msgBoX, msgShrink, msgCase, msgPallet,
                                  msqReprint,
                                  ref XMLToPrintref, ref labelTypePackRef, formSource, macgrp, macid, false);
        }
        #endregion
    }
}
