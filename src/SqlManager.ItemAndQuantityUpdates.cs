/*
 * Builds parameterized SQL statements for AWMSTUTR, MESITEMSERNO, FDCMACTR and FDCWORDT without
 * running them. Each static method writes the statement text into a new SqlParam and appends
 * optional SET or WHERE clauses only for non-empty string arguments. It then creates a fixed
 * SqlParameter array and passes it to SetSqlCustParameter; the caller executes the returned
 * SqlParam. A parameter is created for every placeholder a method can emit, even when its clause
 * is left out, so every argument that is trimmed must be non-null. Numeric text is parsed with the
 * invariant culture, and several updates add deltas instead of overwriting.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;

using EVTAVAN;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        #region update AWMSTUTR for GTIN, SERNO
        /// <summary>
        /// Builds an UPDATE on AWMSTUTR for active rows matching plant, item (GTIN) and serial
        /// number, overwriting STAID, QTYTRA, QTYBOX and IDMST only when their arguments are
        /// non-empty. parQtyTra, parQtyBox and parIdMst may be null because they are checked before
        /// use. parPlant, parGtin, parSerno and parStaid are trimmed unconditionally, so they must
        /// not be null; pass an empty parStaid to leave STAID unchanged.
        /// </summary>
        public static SqlParam UpdateAWMSTUTR_GtinSerno(string parPlant, string parStaid, string parQtyTra, string parQtyBox, string parIdMst, string parGtin, string parSerno)
        {
            SqlParam locSqlSel = new SqlParam();
            // PNTID is assigned its own value, since the WHERE clause requires PNTID = @PNTID.
            // This keeps the SET list from ever being empty and lets each optional column below
            // start with a leading comma.
            locSqlSel.SqlString = "UPDATE  AWMSTUTR SET PNTID = @PNTID";

            if (!string.IsNullOrEmpty(parStaid))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,STAID = @STAID";

            if (!string.IsNullOrEmpty(parQtyTra))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,QTYTRA = @QTYTRA";

            if (!string.IsNullOrEmpty(parQtyBox))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,QTYBOX = @QTYBOX";

            // The IDMST clause is appended for any non-empty text, including the word null, which
            // is turned into a database NULL further down.
            if (!string.IsNullOrEmpty(parIdMst))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,IDMST = @IDMST";


            // ACTIVE=1 restricts the update to active rows: an inactive row with the same plant,
            // ITEMID and SERNO is left alone, and if several active rows match, all of them are
            // updated.
            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  PNTID = @PNTID and ITEMID = @ITEMID and SERNO = @SERNO and ACTIVE=1 ";

            // All seven parameters are bound whichever SET clauses were appended; parameters for
            // omitted clauses are simply not referenced by the statement text.
            SqlParameter[] par = new SqlParameter[7];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlant.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@IDMST";
            par[1].SqlDbType = SqlDbType.BigInt;
            par[1].IsNullable = true;

            // The literal text null, in any letter case and with surrounding blanks (for example "
            // NULL "), becomes DBNull. Because that text is non-empty the IDMST clause exists, so
            // the column is explicitly set to NULL. Any other text must parse as a 64-bit integer,
            // otherwise Convert throws FormatException or OverflowException.
            if (string.IsNullOrEmpty(parIdMst) || parIdMst.Trim().ToLowerInvariant() == "null")
                par[1].Value = DBNull.Value;
            else
                par[1].Value = Convert.ToInt64(parIdMst.Trim(), CultureInfo.InvariantCulture);

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ITEMID";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 20;
            par[2].Value = parGtin.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@SERNO";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 20;
            par[3].Value = parSerno.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@STAID";
            par[4].SqlDbType = SqlDbType.VarChar;
            par[4].Size = 10;
            par[4].Value = parStaid.Trim();

            par[5] = new SqlParameter();
            par[5].ParameterName = "@QTYTRA";
            par[5].SqlDbType = SqlDbType.Decimal;
            // The 0 only fills the parameter: when parQtyTra is empty the QTYTRA clause was not
            // appended, so the stored quantity is not overwritten with zero. Non-empty text is
            // parsed with the invariant culture, so "12.5" means twelve and a half whatever the
            // machine's regional settings.
            if (string.IsNullOrEmpty(parQtyTra))
                par[5].Value = 0;
            else
                par[5].Value = Convert.ToDecimal(parQtyTra.Trim(), CultureInfo.InvariantCulture);

            par[6] = new SqlParameter();
            par[6].ParameterName = "@QTYBOX";
            par[6].SqlDbType = SqlDbType.Int;
            // Integer parsing rejects fractions: "3" becomes 3, while "3.0" throws
            // FormatException.
            if (string.IsNullOrEmpty(parQtyBox))
                par[6].Value = 0;
            else
                par[6].Value = Convert.ToInt32(parQtyBox.Trim(), CultureInfo.InvariantCulture);

            // The statement is only prepared here; executing it, and handling the number of rows
            // it affects, is left to the caller.
            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion

        #region update AWMSTUTR for IDMST

        /// <summary>
        /// Same optional-column update as UpdateAWMSTUTR_GtinSerno, but it selects active rows by
        /// their current IDMST value (parId) instead of by item and serial number. Because IDMST is
        /// both the filter and an updatable column, parId "100" with parIdMst "200" changes every
        /// matched row's IDMST from 100 to 200.
        /// </summary>
        public static SqlParam UpdateAWMSTUTR_IdMst(string parPlant, string parStaid, string parQtyTra, string parQtyBox, string parIdMst, string parId)
        {
            SqlParam locSqlSel = new SqlParam();
            locSqlSel.SqlString = "UPDATE  AWMSTUTR SET PNTID = @PNTID";

            if (!string.IsNullOrEmpty(parStaid))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,STAID = @STAID";

            if (!string.IsNullOrEmpty(parQtyTra))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,QTYTRA = @QTYTRA";

            if (!string.IsNullOrEmpty(parQtyBox))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,QTYBOX = @QTYBOX";

            if (!string.IsNullOrEmpty(parIdMst))
                locSqlSel.SqlString = locSqlSel.SqlString + " ,IDMST = @IDMST";


            // @ID carries the value to match while @IDMST carries the new one, so the statement
            // can compare against the old value and assign the new one in a single pass.
            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  PNTID = @PNTID and IDMST = @ID and ACTIVE=1 ";

            SqlParameter[] par = new SqlParameter[6];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlant.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@IDMST";
            par[1].SqlDbType = SqlDbType.BigInt;
            par[1].IsNullable = true;

            if (string.IsNullOrEmpty(parIdMst) || parIdMst.Trim().ToLowerInvariant() == "null")
                par[1].Value = DBNull.Value;
            else
                par[1].Value = Convert.ToInt64(parIdMst.Trim(), CultureInfo.InvariantCulture);

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ID";
            par[2].SqlDbType = SqlDbType.BigInt;
            // parId is mandatory: empty text throws FormatException and null throws on Trim,
            // unlike parIdMst, which may be empty or null.
            par[2].Value = Convert.ToInt64(parId.Trim(), CultureInfo.InvariantCulture);

            par[3] = new SqlParameter();
            par[3].ParameterName = "@STAID";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 10;
            // STAID is trimmed even when its clause was omitted, so callers must pass an empty
            // string rather than null to leave the column unchanged.
            par[3].Value = parStaid.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@QTYTRA";
            par[4].SqlDbType = SqlDbType.Decimal;
            if (string.IsNullOrEmpty(parQtyTra))
                par[4].Value = 0;
            else
                par[4].Value = Convert.ToDecimal(parQtyTra.Trim(), CultureInfo.InvariantCulture);

            par[5] = new SqlParameter();
            par[5].ParameterName = "@QTYBOX";
            par[5].SqlDbType = SqlDbType.Int;
            if (string.IsNullOrEmpty(parQtyBox))
                par[5].Value = 0;
            else
                par[5].Value = Convert.ToInt32(parQtyBox.Trim(), CultureInfo.InvariantCulture);

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion

        #region Simulation Mode (Partial Execution Order Closing (PEOC) UpdateMESITEMSERNO_SIMU

        /// <summary>
        /// Builds an UPDATE on MESITEMSERNO that writes ITEMMST and SERNOMST on the rows of an
        /// order matching item and serial number. Both target values are always written, so passing
        /// empty strings stores empty strings rather than keeping the previous values. Every
        /// argument is trimmed and therefore must be non-null.
        /// </summary>
        public static SqlParam UpdateMESITEMSERNO_SIMU(string parOrdid, string parLineid, String parItem, String parSerno, String parItemMst, String parSernoMst)
        {
            SqlParam locSqlSel = new SqlParam();
            locSqlSel.SqlString = "UPDATE  MESITEMSERNO SET ITEMMST = @ITEMMST ,SERNOMST = @SERNOMST";
            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  ORDID = @ORDID ";
            // The LINEID condition is added only for a non-empty line id; with an empty one, every
            // line of the order carrying that item and serial number is updated. The @LINEID
            // parameter is still created below, so parLineid must not be null.
            if (!string.IsNullOrEmpty(parLineid))
                locSqlSel.SqlString = locSqlSel.SqlString + " AND LINEID = @LINEID ";

            locSqlSel.SqlString = locSqlSel.SqlString + " AND ITEM = @ITEM AND SERNO = @SERNO ";

            SqlParameter[] par = new SqlParameter[6];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@ORDID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 30;
            par[0].Value = parOrdid.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@LINEID";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 50;
            par[1].Value = parLineid.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ITEM";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 30;
            par[2].Value = parItem.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@SERNO";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 30;
            par[3].Value = parSerno.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@ITEMMST";
            par[4].SqlDbType = SqlDbType.VarChar;
            par[4].Size = 30;
            par[4].Value = parItemMst.Trim();

            par[5] = new SqlParameter();
            par[5].ParameterName = "@SERNOMST";
            par[5].SqlDbType = SqlDbType.VarChar;
            par[5].Size = 30;
            par[5].Value = parSernoMst.Trim();

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion


        #region Simulation Mode (Partial Execution Order Closing (PEOC) UpdateMESITEMSERNO_SIMU for QUANTITY

        /// <summary>
        /// Builds an UPDATE that adds parQuantity to the stored QUANTITY of the matching
        /// MESITEMSERNO rows instead of replacing it. A negative value subtracts: QUANTITY 5 with
        /// parQuantity -2 becomes 3. Executing the statement twice applies the delta twice, so each
        /// delta must be executed exactly once.
        /// </summary>
        public static SqlParam UpdateMESITEMSERNO_SIMU_QTY(string parOrdid, string parLineid, string parItem, string parSerno, int parQuantity)
        {
            SqlParam locSqlSel = new SqlParam();
            // Under SQL NULL arithmetic, a row whose QUANTITY is NULL stays NULL after the
            // addition.
            locSqlSel.SqlString = "UPDATE  MESITEMSERNO SET QUANTITY = QUANTITY + @QUANTITY";
            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  ORDID = @ORDID ";
            if (!string.IsNullOrEmpty(parLineid))
                locSqlSel.SqlString = locSqlSel.SqlString + " AND LINEID = @LINEID ";

            locSqlSel.SqlString = locSqlSel.SqlString + " AND ITEM = @ITEM AND SERNO = @SERNO ";

            SqlParameter[] par = new SqlParameter[5];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@ORDID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 30;
            par[0].Value = parOrdid.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@LINEID";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 50;
            par[1].Value = parLineid.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ITEM";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 30;
            par[2].Value = parItem.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@SERNO";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 30;
            par[3].Value = parSerno.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@QUANTITY";
            par[4].SqlDbType = SqlDbType.Decimal;
            // The int is widened to decimal without loss; the culture argument has no effect on a
            // numeric input.
            par[4].Value = Convert.ToDecimal(parQuantity, CultureInfo.InvariantCulture);

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion


        #region Simulation Mode (Partial Execution Order Closing (PEOC) UpdateMESITEMSERNO_SIMU_aPSEFlag

        /// <summary>
        /// Builds a compare-and-set UPDATE on MESITEMSERNO: rows of the order (and line, when
        /// given) whose aPSEFLAG equals paraPSEFlag receive newaPSEFlag. Rows holding any other
        /// flag are untouched, so old "N" and new "Y" changes only the N rows, and repeating the
        /// same call finds nothing left to update.
        /// </summary>
        public static SqlParam UpdateMESITEMSERNO_SIMU_aPSEFlag(string parOrdid, string parLineid, string paraPSEFlag, String newaPSEFlag)
        {
            SqlParam locSqlSel = new SqlParam();
            locSqlSel.SqlString = "UPDATE  MESITEMSERNO SET aPSEFLAG = @NEWaPSEFLAG";
            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  ORDID = @ORDID ";
            if (!string.IsNullOrEmpty(parLineid))
                locSqlSel.SqlString = locSqlSel.SqlString + " AND LINEID = @LINEID ";
            // Matching on the current flag makes this a transition from one state to another
            // rather than a blanket overwrite of every flag in the order.
            locSqlSel.SqlString = locSqlSel.SqlString + " AND aPSEFLAG = @aPSEFLAG ";

            SqlParameter[] par = new SqlParameter[4];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@ORDID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 30;
            par[0].Value = parOrdid.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@LINEID";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 50;
            par[1].Value = parLineid.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@NEWaPSEFLAG";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 1;
            // Unlike the other string values in this file, the two flags are passed without
            // trimming and are declared as one-character VarChar values.
            par[2].Value = newaPSEFlag;


            par[3] = new SqlParameter();
            par[3].ParameterName = "@aPSEFLAG";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 1;
            par[3].Value = paraPSEFlag;

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion


        #region update FDCMACTR.EXPDAT

        /// <summary>
        /// Builds an UPDATE that sets EXPDAT on the FDCMACTR rows of one order line and split,
        /// stamping UPDDAT at the same time. All five key arguments are trimmed and mandatory. No
        /// machine group or machine id is matched, so every machine row of that line and split
        /// receives the same date.
        /// </summary>
        public static SqlParam UpdateExpdatFDCMACTR(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parOrdSplit, DateTime parExpDat)
        {
            SqlParam locSqlSel = new SqlParam();

            locSqlSel.SqlString = "UPDATE  FDCMACTR SET EXPDAT = @EXPDAT, UPDDAT = @UPDDAT";

            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  PNTID = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and LINID = @LINID  and ORDSPLIT = @ORDSPLIT";

            SqlParameter[] par = new SqlParameter[7];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlantId.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@ORDTYP";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 6;
            par[1].Value = parOrdTyp.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ORDID";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 20;
            par[2].Value = parOrdId.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@LINID";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 6;
            par[3].Value = parOrdLine.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@ORDSPLIT";
            par[4].SqlDbType = SqlDbType.VarChar;
            par[4].Size = 24;
            par[4].Value = parOrdSplit.Trim();

            par[5] = new SqlParameter();
            par[5].ParameterName = "@EXPDAT";
            par[5].SqlDbType = SqlDbType.DateTime;
            par[5].Value = parExpDat;

            par[6] = new SqlParameter();
            par[6].ParameterName = "@UPDDAT";
            par[6].SqlDbType = SqlDbType.DateTime;
            // DateTime.Now is read from the local clock when the statement is built, not when it
            // runs, so any delay before execution is not reflected in UPDDAT.
            par[6].Value = DateTime.Now;

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion


        #region update QTYSTR, QTYSCR

        /// <summary>
        /// Builds an UPDATE on FDCWORDT for one order line that adds deltas to QTYORD, QTYSTR and
        /// QTYCMP. Empty or null text leaves a column out, while non-empty text is added to the
        /// stored value: QTYSTR 10 with "3" becomes 13, and with "-3" becomes 7. UPDDAT is
        /// refreshed even when no delta is given.
        /// </summary>
        public static SqlParam UpdateQtyFDCWORDT(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parQtyOrd, string parQtyStr, string parQtyCmp)
        {
            SqlParam locSqlSel = new SqlParam();

            // UPDDAT opens the SET list, so each optional delta can start with a comma and the
            // statement stays valid when all three deltas are empty.
            locSqlSel.SqlString = "UPDATE  FDCWORDT SET UPDDAT = @UPDDAT";

            if (!string.IsNullOrEmpty(parQtyOrd))
                locSqlSel.SqlString = locSqlSel.SqlString + ", QTYORD=QTYORD + @QTYORD";

            if (!string.IsNullOrEmpty(parQtyStr))
                locSqlSel.SqlString = locSqlSel.SqlString + ", QTYSTR=QTYSTR + @QTYSTR";

            if (!string.IsNullOrEmpty(parQtyCmp))
                locSqlSel.SqlString = locSqlSel.SqlString + ", QTYCMP=QTYCMP + @QTYCMP";

            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  PNTID = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and LINID = @LINID";

            SqlParameter[] par = new SqlParameter[8];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlantId.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@ORDTYP";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 6;
            par[1].Value = parOrdTyp.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ORDID";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 20;
            par[2].Value = parOrdId.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@LINID";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 6;
            par[3].Value = parOrdLine.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@UPDDAT";
            par[4].SqlDbType = SqlDbType.DateTime;
            par[4].Value = DateTime.Now;

            par[5] = new SqlParameter();
            par[5].ParameterName = "@QTYORD";
            par[5].SqlDbType = SqlDbType.Decimal;
            // The 0 fallback is never added to anything, because the QTYORD clause exists only for
            // non-empty text; the same holds for QTYSTR and QTYCMP below.
            if (string.IsNullOrEmpty(parQtyOrd))
                par[5].Value = 0;
            else
                par[5].Value = Convert.ToDecimal(parQtyOrd.Trim(), CultureInfo.InvariantCulture);

            par[6] = new SqlParameter();
            par[6].ParameterName = "@QTYSTR";
            par[6].SqlDbType = SqlDbType.Decimal;
            if (string.IsNullOrEmpty(parQtyStr))
                par[6].Value = 0;
            else
                par[6].Value = Convert.ToDecimal(parQtyStr.Trim(), CultureInfo.InvariantCulture);

            par[7] = new SqlParameter();
            par[7].ParameterName = "@QTYCMP";
            par[7].SqlDbType = SqlDbType.Decimal;
            if (string.IsNullOrEmpty(parQtyCmp))
                par[7].Value = 0;
            else
                par[7].Value = Convert.ToDecimal(parQtyCmp.Trim(), CultureInfo.InvariantCulture);

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }

        /// <summary>
        /// Adds parQtyCmp to QTYCMP on the FDCMACTR rows matching plant, order type, order, line,
        /// machine group, machine id and split, refreshing UPDDAT. The change is relative, so
        /// executing the statement again adds the amount again. All seven string keys are trimmed
        /// and must be non-null.
        /// </summary>
        public static SqlParam UpdateQtyFDCMACTR(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parMacGrp, string parMacId, string parOrdSplit, int parQtyCmp)
        {
            SqlParam locSqlSel = new SqlParam();

            locSqlSel.SqlString = "UPDATE  FDCMACTR SET QTYCMP = QTYCMP + @QTYCMP, UPDDAT = @UPDDAT";

            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and linid = @LINID  and MACGRP = @MACGRP and MACID = @MACID and  ORDSPLIT = @ORDSPLIT";

            SqlParameter[] par = new SqlParameter[9];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlantId.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@ORDTYP";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 6;
            par[1].Value = parOrdTyp.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ORDID";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 20;
            par[2].Value = parOrdId.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@LINID";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 6;
            par[3].Value = parOrdLine.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@ORDSPLIT";
            par[4].SqlDbType = SqlDbType.VarChar;
            par[4].Size = 24;
            par[4].Value = parOrdSplit.Trim();

            par[5] = new SqlParameter();
            par[5].ParameterName = "@QTYCMP";
            par[5].SqlDbType = SqlDbType.Decimal;
            // The int is assigned as is; the parameter's declared Decimal type governs how the
            // value is sent to the server.
            par[5].Value = parQtyCmp;

            par[6] = new SqlParameter();
            par[6].ParameterName = "@UPDDAT";
            par[6].SqlDbType = SqlDbType.DateTime;
            par[6].Value = DateTime.Now;

            par[7] = new SqlParameter();
            par[7].ParameterName = "@MACGRP";
            par[7].SqlDbType = SqlDbType.VarChar;
            par[7].Size = 20;
            par[7].Value = parMacGrp.Trim();

            par[8] = new SqlParameter();
            par[8].ParameterName = "@MACID";
            par[8].SqlDbType = SqlDbType.VarChar;
            par[8].Size = 20;
            par[8].Value = parMacId.Trim();

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion

        #region select FDCMACTR

        /// <summary>
        /// Builds a SELECT of FDCMACTR rows for a plant, order type and order, optionally narrowed
        /// by machine group, machine id, line and split. Each empty filter argument drops its
        /// condition and widens the result. All four filter arguments must still be non-null,
        /// because their parameters are always created and trimmed.
        /// </summary>
        public static SqlParam GetFDCMACTR_Order_OrderSplit(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parMacGrp, string parMacId, string parOrdSplit)
        {
            SqlParam locSqlSel = new SqlParam();

            // Besides all columns, the CASTs add integer copies named IQTYSTR, IQTYCMP and
            // IQTYSCR. SQL Server truncates decimals toward zero in this conversion, so a QTYCMP
            // of 7.9 appears as 7 in IQTYCMP while QTYCMP keeps 7.9.
            locSqlSel.SqlString = " SELECT *, CAST(QTYSTR AS int) AS IQTYSTR, CAST(QTYCMP AS int) AS IQTYCMP, CAST(QTYSCR AS int) AS IQTYSCR FROM FDCMACTR ";

            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID ";

            if (!string.IsNullOrEmpty(parMacGrp))
                locSqlSel.SqlString = locSqlSel.SqlString + " AND MACGRP=@MACGRP";
            if (!string.IsNullOrEmpty(parMacId))
                locSqlSel.SqlString = locSqlSel.SqlString + " AND MACID=@MACID";
            if (!string.IsNullOrEmpty(parOrdLine))
                locSqlSel.SqlString = locSqlSel.SqlString + " AND LINID=@LINID";
            if (!string.IsNullOrEmpty(parOrdSplit))
                locSqlSel.SqlString = locSqlSel.SqlString + " AND ORDSPLIT=@ORDSPLIT";

            // Descending CREDAT puts the most recently created row first, so a caller that reads
            // only the first row gets the newest match.
            locSqlSel.SqlString = locSqlSel.SqlString + " ORDER BY CREDAT DESC";

            SqlParameter[] par = new SqlParameter[7];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlantId.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@ORDTYP";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 6;
            par[1].Value = parOrdTyp.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ORDID";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 20;
            par[2].Value = parOrdId.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@LINID";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 6;
            par[3].Value = parOrdLine.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@ORDSPLIT";
            par[4].SqlDbType = SqlDbType.VarChar;
            par[4].Size = 24;
            par[4].Value = parOrdSplit.Trim();

            par[5] = new SqlParameter();
            par[5].ParameterName = "@MACGRP";
            par[5].SqlDbType = SqlDbType.VarChar;
            par[5].Size = 20;
            par[5].Value = parMacGrp.Trim();

            par[6] = new SqlParameter();
            par[6].ParameterName = "@MACID";
            par[6].SqlDbType = SqlDbType.VarChar;
            par[6].Size = 20;
            par[6].Value = parMacId.Trim();

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }

        /// <summary>
        /// Builds a SELECT of FDCMACTR rows for one plant, order type, order, line and split, with
        /// the same integer copies of the quantities as GetFDCMACTR_Order_OrderSplit. All five
        /// filters are mandatory and no machine condition is applied. There is no ORDER BY, so the
        /// row order is whatever the server returns.
        /// </summary>
        public static SqlParam GetFDCMACTR_Order_OrderSplit_MacGrp(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parOrdSplit)
        {
            SqlParam locSqlSel = new SqlParam();

            locSqlSel.SqlString = " SELECT *, CAST(QTYSTR AS int) AS IQTYSTR, CAST(QTYCMP AS int) AS IQTYCMP, CAST(QTYSCR AS int) AS IQTYSCR FROM FDCMACTR ";

            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and linid = @LINID   and  ORDSPLIT = @ORDSPLIT";

            SqlParameter[] par = new SqlParameter[5];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlantId.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@ORDTYP";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 6;
            par[1].Value = parOrdTyp.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ORDID";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 20;
            par[2].Value = parOrdId.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@LINID";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 6;
            par[3].Value = parOrdLine.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@ORDSPLIT";
            par[4].SqlDbType = SqlDbType.VarChar;
            par[4].Size = 24;
            par[4].Value = parOrdSplit.Trim();

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion

        #region update FDCMACTR.DURTIM

        /// <summary>
        /// Builds an UPDATE that writes DURTIM as text of up to 10 characters and refreshes UPDDAT
        /// on the FDCMACTR rows of an order split. There is no line or machine condition, so every
        /// row with that plant, order type, order and split receives the same value.
        /// </summary>
        public static SqlParam UpdateFDCMACTR_DURTIM(string parPlantId, string parOrdType, string parOrdId, string parOrdSplit, string parDurtim)
        {
            SqlParam locSqlSel = new SqlParam();

            locSqlSel.SqlString = "UPDATE  FDCMACTR SET DURTIM = @DURTIM, UPDDAT = @UPDDAT";
            locSqlSel.SqlString = locSqlSel.SqlString + " WHERE  PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND ORDSPLIT = @ORDSPLIT ";

            SqlParameter[] par = new SqlParameter[6];

            par[0] = new SqlParameter();
            par[0].ParameterName = "@PNTID";
            par[0].SqlDbType = SqlDbType.VarChar;
            par[0].Size = 6;
            par[0].Value = parPlantId.Trim();

            par[1] = new SqlParameter();
            par[1].ParameterName = "@ORDTYP";
            par[1].SqlDbType = SqlDbType.VarChar;
            par[1].Size = 6;
            par[1].Value = parOrdType.Trim();

            par[2] = new SqlParameter();
            par[2].ParameterName = "@ORDID";
            par[2].SqlDbType = SqlDbType.VarChar;
            par[2].Size = 20;
            par[2].Value = parOrdId.Trim();

            par[3] = new SqlParameter();
            par[3].ParameterName = "@ORDSPLIT";
            par[3].SqlDbType = SqlDbType.VarChar;
            par[3].Size = 24;
            par[3].Value = parOrdSplit.Trim();

            par[4] = new SqlParameter();
            par[4].ParameterName = "@DURTIM";
            par[4].SqlDbType = SqlDbType.VarChar;
            par[4].Size = 10;
            // DURTIM is stored as trimmed text, not parsed as a number or time span, so its format
            // is exactly what the caller supplies.
            par[4].Value = parDurtim.Trim();

            par[5] = new SqlParameter();
            par[5].ParameterName = "@UPDDAT";
            par[5].SqlDbType = SqlDbType.DateTime;
            par[5].Value = DateTime.Now;

            locSqlSel.SetSqlCustParameter(par);
            return locSqlSel;
        }
        #endregion
    }
}
