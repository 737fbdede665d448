/*
 * Builds the SQL text that reads order, item, serial and status rows from the FDCMACTR, AWMSTUTR,
 * AWMSTUTR_TEMP and ADCSTATU tables, and returns it without running it. Every outer WHERE clause
 * filters on PNTID first. The methods that return a string put each value into the text as a
 * quoted literal after passing it through EscapeSqlText. The methods that return SqlParam write
 * @-named placeholders, build a matching SqlParameter array, and hand both to a SqlParam for the
 * caller to execute. Optional filters are added only when their argument is non-empty, so a null
 * or "" argument widens the query instead of matching empty values.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using EVTAVAN.ARC.Engine.Utilities;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {

        // Doubles single quotes so the value stays inside a quoted SQL string literal
        private static string EscapeSqlText(string value)
        {
            // Null passes through unchanged, and every other value has each ' doubled, so ab'c
            // becomes ab''c and reads back as ab'c inside the quotes. C# concatenation treats null
            // as empty, so a null argument ends up as '' in the built text.
            return value == null ? null : value.Replace("'", "''");
        }

        // GetFDCMACTR
        public static string GetFDCMACTR_Macgrp_Order_State(string parPntid,
                                                       string parLine,
                                                       string parUnit,
                                                       string parOrdid,
                                                       string parOrdline,
                                                       string parOrdtyp,
                                                       string parStaid,
                                                       string parTRNSTA)
        {

            // Selects other machines in the same MACGRP that carry the same ORDTYP and ORDID:
            // MACID<> leaves out the unit that was passed in. A null parUnit becomes MACID<>''
            // through EscapeSqlText.
            string strSql = "select MACGRP, MACID, STAID from FDCMACTR";
            strSql += " where (PNTID='" + EscapeSqlText(parPntid) + "') and (MACGRP='" + EscapeSqlText(parLine) + "') and (MACID<>'" + EscapeSqlText(parUnit) + "')" +
                      " and (ORDTYP='" + EscapeSqlText(parOrdtyp) + "') and (ORDID='" + EscapeSqlText(parOrdid) + "')";

            // LINID, STAID and TRNSTA are each added only when their argument is non-empty. For
            // example, parOrdline "20" with parStaid null adds only the LINID condition.
            if (!string.IsNullOrEmpty(parOrdline))
            {
                strSql += " and (LINID='" + EscapeSqlText(parOrdline) + "')";

            }

            if (!string.IsNullOrEmpty(parStaid))
            {
                strSql += " and (STAID='" + EscapeSqlText(parStaid) + "')";

            }

            if (!string.IsNullOrEmpty(parTRNSTA))
            {
                strSql += " and (TRNSTA='" + EscapeSqlText(parTRNSTA) + "')";

            }

            // The most recently updated row comes first, so a caller reading one row gets the
            // latest UPDDAT.
            strSql = strSql + " order by UPDDAT desc";

            return strSql;
        }


        // GetAWMSTUTR
        public static SqlParam GetAWMSTUTR_Item_Count(string parPntid,
                                               string parItemId,
                                               string parSerno)
        {
            // Counts active AWMSTUTR rows for one plant, item and serial. The query returns one
            // scalar row, which is 0 when nothing matches, so callers can test for existence
            // without reading data rows.
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] arrColParam = new SqlParameter[3];
            string strSql = " SELECT count(SERNO) FROM AWMSTUTR ";
            strSql += " where PNTID = @parPntid";
            strSql += " and ITEMID = @parItemId";
            strSql += " and SERNO = @parSerno";
            strSql += " and ACTIVE = 1";

            // Each ParameterName has to match its @ placeholder in strSql exactly. Size sets the
            // VarChar length declared for the value that is sent.
            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parItemId";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 20;
            arrColParam[1].Value = parItemId;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parSerno";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 20;
            arrColParam[2].Value = parSerno;

            // The SQL text and the parameters travel together in the SqlParam, and this method
            // never opens a connection.
            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }



        // GetAWMSTUTR Check delete
        public static  SqlParam GetAWMSTUTR_ORDID_Item_Count(string parPntid, string parOrdTyp, string parOrdSplit, string parOrdLinid, string parLinstu)
        {
            SqlParam sqlParam = new SqlParam();

            // Five slots are allocated although the LINID and LINSTU conditions are optional. All
            // five parameters are attached whichever clauses are written.
            SqlParameter[] arrColParam = new SqlParameter[5];
            string strSql = " SELECT count(SERNO) FROM AWMSTUTR ";
            strSql += " where PNTID = @parPntid";
            strSql += " and ORDTYP = @parOrdTyp";
            strSql += " and ORDID = @parOrdSplit";

            // Example: parOrdLinid "10" with parLinstu "" gives ... ORDID = @parOrdSplit and LINID
            // = @parOrdLinid and ACTIVE = 1. The LINSTU condition is dropped, and @parLinstu stays
            // in the array without appearing in the text.
            if (!string.IsNullOrEmpty(parOrdLinid)) strSql += " and LINID = @parOrdLinid";
            if (!string.IsNullOrEmpty(parLinstu)) strSql += " and LINSTU = @parLinstu";

            // ACTIVE = 1 is appended after the optional clauses, so it applies whichever of them
            // were added.
            strSql += " and ACTIVE = 1";

            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parOrdTyp";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 6;
            arrColParam[1].Value = parOrdTyp;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parOrdSplit";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 24;
            arrColParam[2].Value = parOrdSplit;

            // Added even when parOrdLinid is empty and the matching clause was left out. The same
            // holds for @parLinstu below.
            arrColParam[3] = new SqlParameter();
            arrColParam[3].ParameterName = "@parOrdLinid";
            arrColParam[3].SqlDbType = SqlDbType.VarChar;
            arrColParam[3].Size = 6;
            arrColParam[3].Value = parOrdLinid;

            arrColParam[4] = new SqlParameter();
            arrColParam[4].ParameterName = "@parLinstu";
            arrColParam[4].SqlDbType = SqlDbType.VarChar;
            arrColParam[4].Size = 6;
            arrColParam[4].Value = parLinstu;

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }




        // GetAWMSTUTR Get Info By ID
        public static SqlParam GetAWMSTUTR_Info_Id(string parPntid,
                                                     string parId)
        {
            // Reads one active AWMSTUTR row by its numeric ID within a plant.
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] arrColParam = new SqlParameter[2];
            // CAST(... AS int) makes QTYTRA and QTYBOX integer columns for the reader. SQL Server
            // drops any fraction, so 2.7 reads as 2.
            string strSql = " SELECT MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,ITEMID,SERNO,IDMST,QTYUOM,LINSTU,DELNOT,STAID,CREDAT,CAST(QTYTRA AS int) AS QTYTRA,CAST(QTYBOX AS int) AS QTYBOX FROM AWMSTUTR ";
            strSql += " where PNTID = @parPntid";
            strSql += " and ID = @parId";
            strSql += " and ACTIVE = 1";


            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            // Trim runs before the value is bound, so a padded plant code still matches. A null
            // parPntid throws NullReferenceException here.
            arrColParam[0].Value = parPntid.Trim();

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parId";
            arrColParam[1].SqlDbType = SqlDbType.BigInt;
            // The ID is parsed with the invariant culture after trimming, so " 42 " binds as 42.
            // Non-numeric text throws FormatException, a value outside the Int64 range throws
            // OverflowException, and a null parId throws NullReferenceException from Trim.
            arrColParam[1].Value = Convert.ToInt64(parId.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }



        // GetAWMSTUTR
        public static SqlParam GetAWMSTUTR_Info(string parPntid,
                                              string parItemId,
                                              string parSerno)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] arrColParam = new SqlParameter[3];

            // ITEMMST and SERNOMST come from the row whose ID equals this row's IDMST, within the
            // same PNTID. They are '' when IDMST is null, and NULL when IDMST is set but no such
            // row exists.
            string strSql = " SELECT ID, IDMST, MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,ID,IDMST,QTYUOM,LINSTU,STAID,CREDAT,DELNOT,CAST(QTYTRA AS int) AS QTYTRA,CAST(QTYBOX AS int) AS QTYBOX" +
                            ",(case when IDMST is null then '' else (select ITEMID " +
                            " from AWMSTUTR as AW2 where AW2.PNTID = @parPntid AND AW2.ID = AW1.IDMST) end) as ITEMMST" +
                            ",(case when IDMST is null then '' else (select SERNO from AWMSTUTR as AW3 where AW3.PNTID = @parPntid AND AW3.ID = AW1.IDMST) end) as SERNOMST" +
                            "  FROM AWMSTUTR as AW1 ";
            // Only active rows are returned. An item/serial pair can therefore yield no rows even
            // when inactive history exists for it.
            strSql += " where AW1.PNTID = @parPntid" +
                      " and AW1.ITEMID = @parItemId" +
                      " and AW1.SERNO = @parSerno" +
                      " and AW1.ACTIVE = 1";

            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parItemId";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 20;
            arrColParam[1].Value = parItemId;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parSerno";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 20;
            arrColParam[2].Value = parSerno;

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }




        // GetAWMSTUTR
        public static SqlParam GetAWMSTUTR_Info_All_Active(string parPntid,
                                              string parItemId,
                                              string parSerno)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] arrColParam = new SqlParameter[3];

            // The select list and the IDMST lookups are the same as in GetAWMSTUTR_Info.
            string strSql = " SELECT ID, IDMST, MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,ID,IDMST,QTYUOM,LINSTU,STAID,CREDAT,DELNOT,CAST(QTYTRA AS int) AS QTYTRA,CAST(QTYBOX AS int) AS QTYBOX" +
                            ",(case when IDMST is null then '' else (select ITEMID " +
                            " from AWMSTUTR as AW2 where AW2.PNTID = @parPntid AND AW2.ID = AW1.IDMST) end) as ITEMMST" +
                            ",(case when IDMST is null then '' else (select SERNO from AWMSTUTR as AW3 where AW3.PNTID = @parPntid AND AW3.ID = AW1.IDMST) end) as SERNOMST" +
                            "  FROM AWMSTUTR as AW1 ";
            // This WHERE clause has no ACTIVE condition, so rows for the item/serial pair are
            // returned whatever their ACTIVE value.
            strSql += " where AW1.PNTID = @parPntid" +
                      " and AW1.ITEMID = @parItemId" +
                      " and AW1.SERNO = @parSerno";

            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parItemId";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 20;
            arrColParam[1].Value = parItemId;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parSerno";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 20;
            arrColParam[2].Value = parSerno;

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }



        // GetAWMSTUTR_TEMP
        public static SqlParam GetAWMSTUTR_InfoExpectedItem(string parPntid,
                                              string parItemId,
                                              string parSerno)
        {
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] arrColParam = new SqlParameter[3];

            // Same shape as GetAWMSTUTR_Info, but every read, including both IDMST lookups, goes
            // against AWMSTUTR_TEMP. A master ID is therefore resolved only inside that table.
            string strSql = " SELECT ID, IDMST, MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,ID,IDMST,QTYUOM,LINSTU,STAID,CREDAT,DELNOT,CAST(QTYTRA AS int) AS QTYTRA,CAST(QTYBOX AS int) AS QTYBOX" +
                            ",(case when IDMST is null then '' else (select ITEMID " +
                            " from AWMSTUTR_TEMP as AW2 where AW2.PNTID = @parPntid AND AW2.ID = AW1.IDMST) end) as ITEMMST" +
                            ",(case when IDMST is null then '' else (select SERNO from AWMSTUTR_TEMP as AW3 where AW3.PNTID = @parPntid AND AW3.ID = AW1.IDMST) end) as SERNOMST" +
                            "  FROM AWMSTUTR_TEMP as AW1 ";
            // Only active rows of AWMSTUTR_TEMP are matched.
            strSql += " where AW1.PNTID = @parPntid" +
                      " and AW1.ITEMID = @parItemId" +
                      " and AW1.SERNO = @parSerno" +
                      " and AW1.ACTIVE = 1";

            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parItemId";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 20;
            arrColParam[1].Value = parItemId;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parSerno";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 20;
            arrColParam[2].Value = parSerno;

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }



        // GetADCSTATU
        public static string GetADCSTATU_OLD(string parPntid, string parTABNAM)
        {

            // This query puts PNTID and TABNAM into the text as escaped literals, where
            // GetADCSTATU below binds them as parameters, and the two build the same query.
            string strSql = " SELECT STAID, STANAM FROM ADCSTATU ";

            // EscapeSqlText keeps a quote inside parPntid from ending the literal early.
            strSql = strSql + " where pntid='" + EscapeSqlText(parPntid) + "'";

            strSql = strSql + " AND TABNAM = '" + EscapeSqlText(parTABNAM) + "' ";

            strSql += " ORDER BY STANAM";

            return strSql;
        }

        public static SqlParam GetADCSTATU(string parPntid, string parTABNAM)
        {

            SqlParam sqlParam = new SqlParam();

            SqlParameter[] arrColParam = new SqlParameter[2];


            // Returns the STAID/STANAM pairs defined for one TABNAM in a plant.
            string strSql = " SELECT STAID, STANAM FROM ADCSTATU ";

            strSql = strSql + " WHERE PNTID = @parPntid";

            strSql = strSql + " AND TABNAM = @parTABNAM";

            // Sorting by STANAM returns the statuses in name order.
            strSql += " ORDER BY STANAM";

            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parTABNAM";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 8;
            arrColParam[1].Value = parTABNAM;

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }



        // GetFDCMACTR
        public static string GetFDCMACTR_Order(string parPntid,
                                                string parLine,
                                                string parUnit,
                                                string parStaid,
                                                string parTrnsta)
        {

            // Reads order rows for one machine group. MACGRP is always filtered, while MACID,
            // STAID and TRNSTA are filtered only when supplied. The quantity columns are cast to
            // int, so readers see whole numbers.
            string strSql = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,STAID,MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM FROM FDCMACTR ";

            strSql = strSql + " where PNTID='" + EscapeSqlText(parPntid) + "'";

            strSql = strSql + " and MACGRP='" + EscapeSqlText(parLine) + "'";

            // Leaving parUnit empty returns rows for every machine in the group.
            if (!string.IsNullOrEmpty(parUnit)) strSql = strSql + " and MACID='" + EscapeSqlText(parUnit) + "'";

            if (!string.IsNullOrEmpty(parStaid)) strSql = strSql + " and STAID='" + EscapeSqlText(parStaid) + "'";

            if (!string.IsNullOrEmpty(parTrnsta)) strSql = strSql + " and TRNSTA='" + EscapeSqlText(parTrnsta) + "'";

            // The highest TRNSEQ comes first, so the first row read is the latest transaction.
            strSql += " ORDER BY TRNSEQ DESC";

            return strSql;
        }



        public static string GetFDCMACTR_OrderStatus(string parPntid,
                                                string parStaid,
                                                string parTrnsta,
                                                string[] parArrOnlyThatMacgrpS)
        {

            // Reads order rows across machine groups rather than for one line. It also returns
            // MACGRP, UPDLOG, USERFLD3, USERFLD4, CREDAT and DURTIM.
            string strSql = " SELECT ORDTYP,ORDID, LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,STAID,MACGRP, MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM,UPDLOG,USERFLD3,USERFLD4,CREDAT, DURTIM FROM FDCMACTR ";

            strSql = strSql + " where PNTID='" + EscapeSqlText(parPntid) + "'";

            if (!string.IsNullOrEmpty(parStaid)) strSql = strSql + " and STAID='" + EscapeSqlText(parStaid) + "'";

            if (!string.IsNullOrEmpty(parTrnsta)) strSql = strSql + " and TRNSTA='" + EscapeSqlText(parTrnsta) + "'";
            // When an array is given, MACGRP must be '0' or one of its entries. For example,
            // {"L1","L2"} gives MACGRP IN ('0','L1','L2'). An empty array gives IN ('0',''), and a
            // null array adds no MACGRP condition.
            if (parArrOnlyThatMacgrpS != null) strSql = strSql + " AND (MACGRP IN ('0','" + String.Join("','", parArrOnlyThatMacgrpS.Select(EscapeSqlText)) + "')) ";
            // Rows are ordered by DURTIM and then by LINID. SQL Server sorts NULL DURTIM values
            // first in ascending order.
            strSql = strSql + " ORDER BY DURTIM,LINID ASC";

            return strSql;
        }



        public static string GetFDCMACTR_Order_Details(string parPntid,
                                                string parLine,
                                                string parUnit,
                                                string parOrdline,
                                                string parOperation,
                                                string parStaid,
                                                string parTrnsta)
        {

            // Uses the same select list and base filters as GetFDCMACTR_Order, plus a LINID
            // comparison chosen by parOperation.
            string strSql = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,STAID,MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM FROM FDCMACTR ";

            strSql = strSql + " where PNTID='" + EscapeSqlText(parPntid) + "'";

            strSql = strSql + " and MACGRP='" + EscapeSqlText(parLine) + "'";

            if (!string.IsNullOrEmpty(parUnit)) strSql = strSql + " and MACID='" + EscapeSqlText(parUnit) + "'";

            if (!string.IsNullOrEmpty(parStaid)) strSql = strSql + " and STAID='" + EscapeSqlText(parStaid) + "'";

            if (!string.IsNullOrEmpty(parTrnsta)) strSql = strSql + " and TRNSTA='" + EscapeSqlText(parTrnsta) + "'";

            // parOperation chooses the comparator: ">" gives lines after parOrdline, "=" gives
            // that line, and "<" gives lines before it. Any other value, including null, adds no
            // LINID condition, so parOrdline is then ignored.
            if (parOperation == ">") strSql = strSql + " and LINID > '" + EscapeSqlText(parOrdline) + "'";

            if (parOperation == "=") strSql = strSql + " and LINID='" + EscapeSqlText(parOrdline) + "'";

            if (parOperation == "<") strSql = strSql + " and LINID < '" + EscapeSqlText(parOrdline) + "'";

            // Rows are grouped by LINID, and within each line the highest TRNSEQ comes first.
            strSql += " ORDER BY LINID, TRNSEQ DESC";

            return strSql;
        }



        public static string GetFDCMACTR_Order_OrdTyp(string parPntid,
                                                string parLine,
                                                string parUnit,
                                                string parStaid,
                                                string parTrnsta,
                                                string parOrdTyp)
        {

            // Extends the GetFDCMACTR_Order columns with CREDAT and USERFLD2, and adds the two
            // computed columns below.
            string strSql = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,CREDAT,STAID,MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,USERFLD2,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM ";

            // EXPDATFORMATTED is month/year with a zero-padded two-digit month: month 3 gives
            // "03", month 11 stays "11", and the four-digit year follows the slash. A NULL EXPDAT
            // yields NULL.
            strSql += ", RIGHT('0' + cast(MONTH(EXPDAT) as nvarchar(2)), 2) + '/' + cast(YEAR(EXPDAT) as nvarchar(4)) as EXPDATFORMATTED";

            // MATNAM is looked up by MATID in WDCBOMHD with no PNTID condition. It is NULL when no
            // row matches, and SQL Server raises an error if more than one row matches.
            strSql += ", (select MATNAM from WDCBOMHD where MATID = FDCMACTR.MATID) as MATNAM";

            strSql = strSql + " FROM FDCMACTR where PNTID='" + EscapeSqlText(parPntid) + "'";

            strSql = strSql + " and MACGRP='" + EscapeSqlText(parLine) + "'";

            // ORDTYP is optional here, so an empty parOrdTyp returns every order type on the line.
            if (!string.IsNullOrEmpty(parOrdTyp)) strSql = strSql + " and ordtyp ='" + EscapeSqlText(parOrdTyp) + "'";

            if (!string.IsNullOrEmpty(parUnit)) strSql = strSql + " and MACID='" + EscapeSqlText(parUnit) + "'";

            if (!string.IsNullOrEmpty(parStaid)) strSql = strSql + " and STAID='" + EscapeSqlText(parStaid) + "'";

            if (!string.IsNullOrEmpty(parTrnsta)) strSql = strSql + " and TRNSTA='" + EscapeSqlText(parTrnsta) + "'";

            strSql += " ORDER BY TRNSEQ DESC";

            return strSql;
        }

        public static string GetFDCMACTR_Order_OrdTyp_Part(string parPntid,
                                                string parLine,
                                                string parUnit,
                                                string parStaid,
                                                string parTrnsta,
                                                string parOrdTyp)
        {

            // Uses the same filters and order as GetFDCMACTR_Order_OrdTyp without the two computed
            // columns, and adds PARTKEYVAL, PARTITEM and PARTQTY.
            string strSql = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,CREDAT,STAID,MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,USERFLD2,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM , PARTKEYVAL, PARTITEM, PARTQTY FROM FDCMACTR ";

            strSql = strSql + " where PNTID='" + EscapeSqlText(parPntid) + "'";

            strSql = strSql + " and MACGRP='" + EscapeSqlText(parLine) + "'";

            if (!string.IsNullOrEmpty(parOrdTyp)) strSql = strSql + " and ordtyp ='" + EscapeSqlText(parOrdTyp) + "'";

            if (!string.IsNullOrEmpty(parUnit)) strSql = strSql + " and MACID='" + EscapeSqlText(parUnit) + "'";

            if (!string.IsNullOrEmpty(parStaid)) strSql = strSql + " and STAID='" + EscapeSqlText(parStaid) + "'";

            if (!string.IsNullOrEmpty(parTrnsta)) strSql = strSql + " and TRNSTA='" + EscapeSqlText(parTrnsta) + "'";

            strSql += " ORDER BY TRNSEQ DESC";

            return strSql;
        }


        public static SqlParam GetFDCMACTR_Order_Uom(string parPntid,
                                                string parOrdTyp,
                                                string parLine,
                                                string parUnit,
                                                string parTrnsta,
                                                string parStaid,
                                                string parUom)
        {

            SqlParam sqlParam = new SqlParam();


            // This is the parameterised read of order rows. PNTID, ORDTYP and MACGRP are always
            // required, while MACID, TRNSTA, STAID and QTYUOM are optional.
            string strSql = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,STAID, MACGRP, MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM FROM FDCMACTR ";

            strSql = strSql + " where PNTID = @parPntid ";
            strSql = strSql + " and ORDTYP = @parOrdTyp ";
            strSql = strSql + " and MACGRP= @parLine ";

            if (!string.IsNullOrEmpty(parUnit)) strSql = strSql + " and MACID = @parUnit ";

            if (!string.IsNullOrEmpty(parTrnsta)) strSql = strSql + " and TRNSTA = @parTrnsta ";

            if (!string.IsNullOrEmpty(parStaid)) strSql = strSql + " and STAID = @parStaid ";

            // Passing a unit of measure keeps only rows whose QTYUOM equals it. Empty returns rows
            // of every unit.
            if (!string.IsNullOrEmpty(parUom)) strSql = strSql + " and QTYUOM = @parUom ";

            // All seven parameters are built on every call, including those whose clause was
            // skipped above. Their order in the array does not need to match their order in the
            // text, because binding is by name.
            SqlParameter[] arrColParam = new SqlParameter[7];
            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parOrdTyp";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 6;
            arrColParam[1].Value = parOrdTyp;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parLine";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 20;
            arrColParam[2].Value = parLine;

            arrColParam[3] = new SqlParameter();
            arrColParam[3].ParameterName = "@parUnit";
            arrColParam[3].SqlDbType = SqlDbType.VarChar;
            arrColParam[3].Size = 20;
            arrColParam[3].Value = parUnit;

            arrColParam[4] = new SqlParameter();
            arrColParam[4].ParameterName = "@parTrnsta";
            arrColParam[4].SqlDbType = SqlDbType.VarChar;
            arrColParam[4].Size = 6;
            arrColParam[4].Value = parTrnsta;

            arrColParam[5] = new SqlParameter();
            arrColParam[5].ParameterName = "@parStaid";
            arrColParam[5].SqlDbType = SqlDbType.VarChar;
            arrColParam[5].Size = 10;
            arrColParam[5].Value = parStaid;

            arrColParam[6] = new SqlParameter();
            arrColParam[6].ParameterName = "@parUom";
            arrColParam[6].SqlDbType = SqlDbType.VarChar;
            arrColParam[6].Size = 6;
            arrColParam[6].Value = parUom;

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }

        // GetFDCMACTR
        public static SqlParam GetFDCMACTR_Macgrp_Macid_Order_Status(string parPntid,
                                                string parLine,
                                                string parUnit,
                                                string parOrdTyp,
                                                string parOrdid,
                                                string parTrnsta,
                                                string parStaid)
        {

            SqlParam sqlParam = new SqlParam();


            // Narrows to one order (ORDTYP and ORDID, always required) on one machine group.
            // MACID, TRNSTA and STAID narrow it further when supplied.
            string strSql = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,CAST(QTYSTR AS int) AS QTYSTR,QTYUOM,LOTNO,EXPDAT,STAID, MACGRP, MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP,STRDAT, ENDDAT , TRNSTA , ORDSPLIT,USERFLD1,CAST(PACKQTY AS int) AS PACKQTY,PACKUOM,CAST(QTYSAM AS int) AS QTYSAM FROM FDCMACTR ";

            strSql = strSql + " where PNTID = @parPntid ";
            strSql = strSql + " and MACGRP= @parLine ";

            // MACID is tested before ORDTYP and ORDID. Because every condition is joined with AND,
            // the order of the clauses does not change which rows match.
            if (!string.IsNullOrEmpty(parUnit)) strSql = strSql + " and MACID = @parUnit ";

            strSql = strSql + " and ORDTYP = @parOrdTyp ";
            strSql = strSql + " and ORDID = @parOrdid ";

            if (!string.IsNullOrEmpty(parTrnsta)) strSql = strSql + " and TRNSTA = @parTrnsta ";

            if (!string.IsNullOrEmpty(parStaid)) strSql = strSql + " and STAID = @parStaid ";


            // Seven slots are filled, one for each placeholder that can appear, whether or not its
            // optional clause was written.
            SqlParameter[] arrColParam = new SqlParameter[7];
            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parLine";
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 20;
            arrColParam[1].Value = parLine;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parUnit";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 20;
            arrColParam[2].Value = parUnit;

            arrColParam[3] = new SqlParameter();
            arrColParam[3].ParameterName = "@parOrdTyp";
            arrColParam[3].SqlDbType = SqlDbType.VarChar;
            arrColParam[3].Size = 6;
            arrColParam[3].Value = parOrdTyp;

            arrColParam[4] = new SqlParameter();
            arrColParam[4].ParameterName = "@parOrdid";
            arrColParam[4].SqlDbType = SqlDbType.VarChar;
            arrColParam[4].Size = 20;
            arrColParam[4].Value = parOrdid;


            arrColParam[5] = new SqlParameter();
            arrColParam[5].ParameterName = "@parTrnsta";
            arrColParam[5].SqlDbType = SqlDbType.VarChar;
            arrColParam[5].Size = 6;
            arrColParam[5].Value = parTrnsta;

            arrColParam[6] = new SqlParameter();
            arrColParam[6].ParameterName = "@parStaid";
            arrColParam[6].SqlDbType = SqlDbType.VarChar;
            arrColParam[6].Size = 10;
            arrColParam[6].Value = parStaid;



            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }

        //Check AWMSTUTR Item
        public static SqlParam GetAWMSTUTR_Items(  string parTop,  string parPntid, string parOrdtyp, string parOrdSplit, string parLinId, string parSerNoFrom, string parSerNoTo)
        {
            // Pages through the active serial rows of one order line, optionally within a serial
            // range. @parTop caps the number of rows returned.
            SqlParam sqlParam = new SqlParam();

            SqlParameter[] arrColParam = new SqlParameter[7];

            arrColParam[0] = new SqlParameter();
            arrColParam[0].ParameterName = "@parPntid";
            arrColParam[0].SqlDbType = SqlDbType.VarChar;
            arrColParam[0].Size = 6;
            arrColParam[0].Value = parPntid;

            arrColParam[1] = new SqlParameter();
            arrColParam[1].ParameterName = "@parOrdSplit";
            arrColParam[1].Value = parOrdSplit;
            arrColParam[1].SqlDbType = SqlDbType.VarChar;
            arrColParam[1].Size = 24;

            arrColParam[2] = new SqlParameter();
            arrColParam[2].ParameterName = "@parOrdtyp";
            arrColParam[2].SqlDbType = SqlDbType.VarChar;
            arrColParam[2].Size = 6;
            arrColParam[2].Value = parOrdtyp;

            arrColParam[3] = new SqlParameter();
            arrColParam[3].ParameterName = "@parLinId";
            arrColParam[3].SqlDbType = SqlDbType.VarChar;
            arrColParam[3].Size = 6;
            arrColParam[3].Value = parLinId;

            arrColParam[4] = new SqlParameter();
            arrColParam[4].ParameterName = "@parSerNoFrom";
            arrColParam[4].SqlDbType = SqlDbType.VarChar;
            arrColParam[4].Size = 20;
            arrColParam[4].Value = parSerNoFrom;

            arrColParam[5] = new SqlParameter();
            arrColParam[5].ParameterName = "@parSerNoTo";
            arrColParam[5].SqlDbType = SqlDbType.VarChar;
            arrColParam[5].Size = 20;
            arrColParam[5].Value = parSerNoTo;

            arrColParam[6] = new SqlParameter();
            // @parTop feeds TOP (@parTop). With ORDER BY SERNO ASC, a value of 50 returns the 50
            // lowest serials in range.
            arrColParam[6].ParameterName = "@parTop";
            arrColParam[6].SqlDbType = SqlDbType.Int;
            arrColParam[6].Value = parTop;

            string strSql = "";

            // The SERNO column returned is the combined item/serial text: ITEMID "P1" with SERNO
            // "0007" reads as "P1/0007". PACK is "/" when IDMST is null, and otherwise the master
            // row's item/serial text from the same plant.
            strSql = "select top (@parTop) ID, (ITEMID + '/' + SERNO) AS SERNO ,CAST(QTYTRA AS int) as SUBITEM, LINSTU, (case when IDMST is null then '/' else (select (ITEMID + '/' + SERNO) from AWMSTUTR as AW2 where AW2.PNTID = @parPntid and AW2.ID = AW1.IDMST) end) as PACK , QTYUOM, QTYBOX , STAID from AWMSTUTR as AW1 ";
            strSql += " where AW1.PNTID = @parPntid ";
            strSql += " and AW1.ORDTYP = @parOrdtyp  and AW1.ORDID = @parOrdSplit ";
            strSql += " and AW1.LINID = @parLinId";

            // The bounds are inclusive, and either one may be left empty. From "A100" with no To
            // bound returns every serial that sorts at or after A100.
            if (!string.IsNullOrEmpty(parSerNoFrom))
            {
                strSql += " and AW1.SERNO >=@parSerNoFrom ";
            }

            if (!string.IsNullOrEmpty(parSerNoTo))
            {
                strSql += " and AW1.SERNO <=@parSerNoTo ";
            }

            strSql += " and AW1.ACTIVE = 1";
            // Sorting by the raw AW1.SERNO rather than the combined alias makes TOP return the
            // lowest serials in range.
            strSql += " ORDER BY AW1.SERNO ASC ";

            sqlParam.SqlString = strSql;
            sqlParam.SetSqlCustParameter(arrColParam);

            return sqlParam;
        }


    }
}
