/*
 * Builds the SQL text for a manufacturing database: serial-number counts and lists, status
 * updates, work-order and item lookups, configuration and company settings, batch substitution and
 * bill-of-material queries. Nothing here runs a query; each method only returns either a plain SQL
 * string or a SqlParam that pairs SQL text with typed SqlClient parameters, and the caller
 * executes it. The string builders embed values as quoted literals after passing them through
 * EscapeLiteral. The SqlParam builders put named placeholders in the text and attach matching
 * parameters through SetSqlCustParameter. The methods keep no state, so they can be called in any
 * order.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' literal, e.g. AB'C becomes
        /// AB''C. Null is returned as null, and C# string concatenation turns null into an empty
        /// string, so a null argument in the builders below yields a comparison with '' rather than
        /// with SQL NULL.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region PCEMESITEMSERNO

        /// <summary>
        /// Returns a query counting SERNO rows in PCEMESITEMSERNO for one order, line and pack
        /// type, optionally narrowed by the three status flags.
        /// </summary>
        public static string GetPCEMESITEMSERNO_Staid_Count(string parOrder, string parLine, string parPackType, string parPrinted, string parVerified, string parValid)
        {
            // The "Y"/"N" flag records whether the order was given as a pattern. Substring(0, 1)
            // is reached only for a non-empty string, so it cannot run past the end.
            string strWhere = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") strWhere = "Y";
            }

            string sSQL = " SELECT count(SERNO) FROM PCEMESITEMSERNO ";

            // A leading % makes the order a contains-match: "%123" becomes ORDID LIKE '%123%'. Any
            // other value, including null or empty, is matched exactly, so null gives ORDID=''.
            if (strWhere == "Y")
                sSQL += " where (ORDID LIKE '" + EscapeLiteral(parOrder) + "%')";
            else
                sSQL += " where (ORDID='" + EscapeLiteral(parOrder) + "')";

            // LINEID and PACKTYP are always filtered here, even when empty, unlike the
            // view-suffixed variants below, which drop an empty pack type.
            sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";
            sSQL += " and PACKTYP='" + EscapeLiteral(parPackType) + "'";

            // Each status flag is added only when non-empty, so passing null or "" for a flag
            // counts rows whatever that flag holds.
            if (!string.IsNullOrEmpty(parPrinted))
                sSQL += " and PRINTED='" + EscapeLiteral(parPrinted) + "'";

            if (!string.IsNullOrEmpty(parVerified))
                sSQL += " and VERIFIED='" + EscapeLiteral(parVerified) + "'";

            if (!string.IsNullOrEmpty(parValid))
                sSQL += " and VALID='" + EscapeLiteral(parValid) + "'";

            return sSQL;
        }

        /// <summary>
        /// Same count as the method above, but the table name is PCEMESITEMSERNO followed by
        /// parViewNumber as given (e.g. "2" reads PCEMESITEMSERNO2, and null or "" reads the base
        /// table). PACKTYP is optional here and each condition is wrapped in parentheses.
        /// </summary>
        public static string GetPCEMESITEMSERNOx_Staid_Count(string parViewNumber, string parOrder, string parLine, string parPackType, string parPrinted, string parVerified, string parValid)
        {
            string strWhere = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") strWhere = "Y";
            }

            // parViewNumber is concatenated directly and is not passed through EscapeLiteral,
            // since it forms part of an identifier rather than a quoted value.
            string sSQL = " SELECT count(SERNO) FROM PCEMESITEMSERNO" + parViewNumber;

            if (strWhere == "Y")
                sSQL += " where (ORDID LIKE '" + EscapeLiteral(parOrder) + "%')";
            else
                sSQL += " where (ORDID='" + EscapeLiteral(parOrder) + "')";

            sSQL += " and (LINEID='" + EscapeLiteral(parLine) + "')";

            if (!string.IsNullOrEmpty(parPackType))
                sSQL += " and (PACKTYP='" + EscapeLiteral(parPackType) + "')";

            if (!string.IsNullOrEmpty(parPrinted))
                sSQL += " and (PRINTED='" + EscapeLiteral(parPrinted) + "')";

            if (!string.IsNullOrEmpty(parVerified))
                sSQL += " and (VERIFIED='" + EscapeLiteral(parVerified) + "')";

            if (!string.IsNullOrEmpty(parValid))
                sSQL += " and (VALID='" + EscapeLiteral(parValid) + "')";

            return sSQL;
        }

        #endregion

        #region MESITEMSERNO-X

        /// <summary>
        /// Counts serial numbers in MESITEMSERNO plus the parViewNumber suffix, with the same
        /// order-pattern rule and the same optional pack-type and flag filters as the
        /// PCEMESITEMSERNO variant.
        /// </summary>
        public static string GetMESITEMSERNOx_Staid_Count(string parViewNumber, string parOrder, string parLine, string parPackType, string parPrinted, string parVerified, string parValid)
        {
            string strWhere = "N";
            if (!string.IsNullOrEmpty(parOrder))
            {
                if (parOrder.Substring(0, 1) == "%") strWhere = "Y";
            }

            string sSQL = " SELECT count(SERNO) FROM MESITEMSERNO" + parViewNumber;

            if (strWhere == "Y")
                sSQL += " where (ORDID LIKE '" + EscapeLiteral(parOrder) + "%')";
            else
                sSQL += " where (ORDID='" + EscapeLiteral(parOrder) + "')";

            sSQL += " and (LINEID='" + EscapeLiteral(parLine) + "')";

            if (!string.IsNullOrEmpty(parPackType))
                sSQL += " and (PACKTYP='" + EscapeLiteral(parPackType) + "')";

            if (!string.IsNullOrEmpty(parPrinted))
                sSQL += " and (PRINTED='" + EscapeLiteral(parPrinted) + "')";

            if (!string.IsNullOrEmpty(parVerified))
                sSQL += " and (VERIFIED='" + EscapeLiteral(parVerified) + "')";

            if (!string.IsNullOrEmpty(parValid))
                sSQL += " and (VALID='" + EscapeLiteral(parValid) + "')";

            return sSQL;
        }

        #endregion

        #region MESITEMSERNO

        /// <summary>
        /// Lists serial rows of one order, line and pack type, with an optional PRINTED filter. The
        /// ORDER BY sorts by packtyp and then serno, so rows come back grouped and sorted by serial
        /// within the single pack type.
        /// </summary>
        public static string GetMESITEMSERNO_SIMU(string parOrder, string parLine, string parPackType, string parPrinted)
        {
            string sSQL = " SELECT ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT FROM MESITEMSERNO ";
            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";
            sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";
            sSQL += " and PACKTYP='" + EscapeLiteral(parPackType) + "'";
            
            if (!string.IsNullOrEmpty(parPrinted))
                sSQL += " and PRINTED='" + EscapeLiteral(parPrinted) + "'";

            sSQL += " order by packtyp,serno";

            return sSQL;
        }

        /// <summary>
        /// Returns one computed STATUS column for a single serial of an item. In SQL Server, +
        /// joins character values and adds numeric ones, so the shape of STATUS depends on the
        /// column types of the three flags.
        /// </summary>
        public static string GetMESITEMSERNO_SIMU_SN(string parOrder, string parLine, string parItem, string parSerno)
        {
            string sSQL = " SELECT (PRINTED + VERIFIED + VALID) as STATUS FROM MESITEMSERNO ";
            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";
            sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";
            sSQL += " and ITEM='" + EscapeLiteral(parItem) + "'";
            sSQL += " and SERNO='" + EscapeLiteral(parSerno) + "'";

            return sSQL;
        }

        /// <summary>
        /// Builds a parameterised UPDATE that sets the three status flags of one serial, identified
        /// by order, line, item and serial number.
        /// </summary>
        public static SqlParam UpdateMESITEMSERNOSTATUS_SIMU(string parOrdid, string parLineid, string parItem, string parSerno, string parPrinted, string parVerified, string parValid)
        {
            SqlParam sqlpars = new SqlParam();
            // The spacing in the text does not matter to SQL. Only the @ names must match the
            // ParameterName values set below.
            sqlpars.SqlString = "UPDATE  MESITEMSERNO SET PRINTED = @PRINTED ,VERIFIED = @VERIFIED , VALID = @VALID";
            sqlpars.SqlString += " WHERE  ORDID = @ORDID and LINEID = @LINEID  and ITEM = @ITEM and SERNO = @SERNO ";
            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[7];
            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@ORDID";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[0].Size = 30;
            // Every one of the seven arguments is trimmed before use, so each must be non-null or
            // Trim throws a NullReferenceException. Trimming also means " 12 " and "12" update the
            // same row.
            parameter[0].Value = parOrdid.Trim();

            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@LINEID";
            parameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            // LINEID is declared with size 50 here but 10 in UpdateMESWORHD_aPSFLAG; a VarChar
            // value longer than Size is cut to that length when sent.
            parameter[1].Size = 50;
            parameter[1].Value = parLineid.Trim();

            parameter[2] = new System.Data.SqlClient.SqlParameter();
            parameter[2].ParameterName = "@ITEM";
            parameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[2].Size = 30;
            parameter[2].Value = parItem.Trim();

            parameter[3] = new System.Data.SqlClient.SqlParameter();
            parameter[3].ParameterName = "@SERNO";
            parameter[3].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[3].Size = 30;
            parameter[3].Value = parSerno.Trim();

            parameter[4] = new System.Data.SqlClient.SqlParameter();
            parameter[4].ParameterName = "@PRINTED";
            parameter[4].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[4].Size = 30;
            parameter[4].Value = parPrinted.Trim();

            parameter[5] = new System.Data.SqlClient.SqlParameter();
            parameter[5].ParameterName = "@VERIFIED";
            parameter[5].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[5].Size = 30;
            parameter[5].Value = parVerified.Trim();

            parameter[6] = new System.Data.SqlClient.SqlParameter();
            parameter[6].ParameterName = "@VALID";
            parameter[6].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[6].Size = 30;
            parameter[6].Value = parValid.Trim();

            // Hands the filled array to the SqlParam so that the text and its parameters travel
            // together to whatever executes them.
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }

        /// <summary>
        /// Lists serial numbers of an order whose three flags all equal '1' and whose SERNOMST is
        /// empty, ordered by serno.
        /// </summary>
        public static string GetMESITEMSERNO_SIMU_OK(int parTop, string parOrder, string parLine, string parPackType)
        {
            string sSQL = string.Empty;

            // A positive parTop adds TOP n, e.g. 50 gives SELECT TOP 50. Zero or a negative value
            // drops the limit entirely instead of producing an invalid TOP clause.
            if (parTop > 0)
                sSQL = " SELECT TOP " + parTop + " ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PACKTYP,PRINTED,VERIFIED,VALID,CREDAT FROM MESITEMSERNO ";
            else
                sSQL = " SELECT ITEM,SERNO,ITEMTYP,ITEMMST,SERNOMST,QUANTITY,PACKTYP,PRINTED,VERIFIED,VALID,CREDAT FROM MESITEMSERNO ";

            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";
            
            // Line and pack type are optional here, so only ORDID is always constrained. An empty
            // line returns matching serials from every line of the order.
            if (!string.IsNullOrEmpty(parLine))
                sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";
                       
            if (!string.IsNullOrEmpty(parPackType))
                sSQL += " and PACKTYP='" + EscapeLiteral(parPackType) + "'";

            // These four conditions are fixed and not driven by arguments. Only rows with an empty
            // SERNOMST and all three flags set to '1' are returned.
            sSQL += " and SERNOMST=''";
            sSQL += " and PRINTED='1'";
            sSQL += " and VERIFIED='1'";
            sSQL += " and VALID='1'";

            sSQL += " order by serno";

            return sSQL;
        }

        /// <summary>
        /// Lists the rows whose ITEMMST and SERNOMST equal the given pair within one order and
        /// line, keeping only rows with all three flags '1'. The result is sorted by packtyp, item
        /// and serno.
        /// </summary>
        public static string GetMESITEMSERNO_SIMU_ITEMMST(string parOrder, string parLine, string parItemMst, string parSernoMst)
        {
            string sSQL = " SELECT ITEM,SERNO,ITEMTYP,QUANTITY,CREDAT FROM MESITEMSERNO ";
            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";
            sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";
            sSQL += " and ITEMMST='" + EscapeLiteral(parItemMst) + "'";
            sSQL += " and SERNOMST='" + EscapeLiteral(parSernoMst) + "'";
            sSQL += " and PRINTED='1'";
            sSQL += " and VERIFIED='1'";
            sSQL += " and VALID='1'";

            sSQL += " order by packtyp,item,serno";

            return sSQL;
        }

        /// <summary>
        /// Counts serials in the base MESITEMSERNO table. Order and line are always matched
        /// exactly, with no % pattern handling, while pack type and the flags are optional.
        /// </summary>
        public static string GetMESITEMSERNO_SIMU_Staid_Count(string parOrder, string parLine, string parPackType, string parPrinted, string parVerified, string parValid)
        {
            string sSQL = " SELECT count(SERNO) FROM MESITEMSERNO ";
            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";
            sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";
            
            if (!string.IsNullOrEmpty(parPackType))
                sSQL += " and PACKTYP='" + EscapeLiteral(parPackType) + "'";

            if (!string.IsNullOrEmpty(parPrinted))
                sSQL += " and PRINTED='" + EscapeLiteral(parPrinted) + "'";

            if (!string.IsNullOrEmpty(parVerified))
                sSQL += " and VERIFIED='" + EscapeLiteral(parVerified) + "'";

            if (!string.IsNullOrEmpty(parValid))
                sSQL += " and VALID='" + EscapeLiteral(parValid) + "'";

            return sSQL;
        }

        /// <summary>
        /// Like the count above, but PACKTYP and ITEMMST are always filtered, so null or empty
        /// values for them match only rows holding ''.
        /// </summary>
        public static string GetMESITEMSERNO_SIMU_Staid_Itemmst_Count(string parOrder, string parLine, string parPackType, string parItemmst, string parPrinted, string parVerified, string parValid)
        {
            string sSQL = " SELECT count(SERNO) FROM MESITEMSERNO ";
            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";
            sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";
            sSQL += " and PACKTYP='" + EscapeLiteral(parPackType) + "'";
            sSQL += " and ITEMMST='" + EscapeLiteral(parItemmst) + "'";

            if (!string.IsNullOrEmpty(parPrinted))
                sSQL += " and PRINTED='" + EscapeLiteral(parPrinted) + "'";

            if (!string.IsNullOrEmpty(parVerified))
                sSQL += " and VERIFIED='" + EscapeLiteral(parVerified) + "'";

            if (!string.IsNullOrEmpty(parValid))
                sSQL += " and VALID='" + EscapeLiteral(parValid) + "'";

            return sSQL;
        }

        /// <summary>
        /// Counts serials that share one SERNOMST, with optional line, an optional flag filter and
        /// a pack-type argument that can express a range.
        /// </summary>
        public static string GetMESITEMSERNO_SIMU_Staid_Sernomst_Count(string parOrder, string parLine, string parPackType, string parSernomst, string parPrinted, string parVerified, string parValid)
        {
            string sSQL = " SELECT count(SERNO) FROM MESITEMSERNO ";
            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";

            if (!string.IsNullOrEmpty(parLine))
                sSQL += " and LINEID='" + EscapeLiteral(parLine) + "'";

            if (!string.IsNullOrEmpty(parPackType))
            {
                // A leading > or < turns the pack type into a comparison on the rest of the
                // string: ">CS" gives PACKTYP > 'CS' and "<CS" gives PACKTYP < 'CS', ordered by
                // the database collation. A lone ">" compares against ''.
                if (parPackType.Substring(0,1) == ">")
                {
                    sSQL += " and PACKTYP > '" + EscapeLiteral(parPackType.Substring(1)) + "'";
                }
                else if (parPackType.Substring(0, 1) == "<")
                {
                    sSQL += " and PACKTYP < '" + EscapeLiteral(parPackType.Substring(1)) + "'";
                }
                else
                    sSQL += " and PACKTYP = '" + EscapeLiteral(parPackType) + "'";
            }
            // SERNOMST is filtered unconditionally, so null or empty counts only rows whose
            // SERNOMST is ''.
            sSQL += " and SERNOMST='" + EscapeLiteral(parSernomst) + "'";

            if (!string.IsNullOrEmpty(parPrinted))
                sSQL += " and PRINTED='" + EscapeLiteral(parPrinted) + "'";

            if (!string.IsNullOrEmpty(parVerified))
                sSQL += " and VERIFIED='" + EscapeLiteral(parVerified) + "'";

            if (!string.IsNullOrEmpty(parValid))
                sSQL += " and VALID='" + EscapeLiteral(parValid) + "'";

            return sSQL;
        }

        #endregion

        #region ITEM

        /// <summary>
        /// Lists ITEM rows of a work order, optionally for one GTIN, in SEQUENCE order. The order
        /// argument is matched against WORKORDERID.
        /// </summary>
        public static string GetAntaresITEM(string parOrder, string parGTIN)
        {
            string sSQL = " SELECT GTIN,SERIAL,PARENTGTIN,PARENTSERIAL,STATUS,SEQUENCE,FIRSTPACKINGTIME FROM ITEM ";
            sSQL += " where WORKORDERID='" + EscapeLiteral(parOrder) + "'";
            if (!string.IsNullOrEmpty(parGTIN))
                sSQL += " and GTIN='" + EscapeLiteral(parGTIN) + "'";

            sSQL += " order by SEQUENCE";

            return sSQL;
        }

        /// <summary>
        /// Counts ITEM rows of a work order, optionally for one GTIN and one STATUS. Empty
        /// arguments simply drop their condition.
        /// </summary>
        public static string GetAntaresITEM_Status_Count(string parOrder, string parGTIN, string parStatus)
        {
            string sSQL = " SELECT count(GTIN) FROM ITEM ";
            sSQL += " where WORKORDERID='" + EscapeLiteral(parOrder) + "'";
            
            if (!string.IsNullOrEmpty(parGTIN))
                sSQL += " and GTIN='" + EscapeLiteral(parGTIN) + "'";

            if (!string.IsNullOrEmpty(parStatus))
                sSQL += " and STATUS='" + EscapeLiteral(parStatus) + "'";

            return sSQL;
        }

        #endregion
        

        #region MESWORHD

        /// <summary>
        /// Builds a parameterised UPDATE of the aPSEFLAG column for one order and line. Unlike
        /// UpdateMESITEMSERNOSTATUS_SIMU, the values are passed through without trimming.
        /// </summary>
        public static SqlParam UpdateMESWORHD_aPSFLAG(string parOrder, string parLineid, string parStatus)
        {
            SqlParam sqlpar = new SqlParam();
            System.Data.SqlClient.SqlParameter[] par = new System.Data.SqlClient.SqlParameter[3];
            string sSQLTRN = "UPDATE MESWORHD SET aPSEFLAG=@aPSEFLAG WHERE ORDID=@ORDID AND LINEID=@LINEID";
            par[0] = new System.Data.SqlClient.SqlParameter();
            par[0].ParameterName = "@ORDID";
            par[0].SqlDbType = System.Data.SqlDbType.VarChar;
            par[0].Size = 30;
            par[0].Value = parOrder;

            par[1] = new System.Data.SqlClient.SqlParameter();
            par[1].ParameterName = "@LINEID";
            par[1].SqlDbType = System.Data.SqlDbType.VarChar;
            par[1].Size = 10;
            par[1].Value = parLineid;

            par[2] = new System.Data.SqlClient.SqlParameter();
            par[2].ParameterName = "@aPSEFLAG";
            // The flag is sent as a single Char, so only the first character of parStatus reaches
            // the database.
            par[2].SqlDbType = System.Data.SqlDbType.Char;
            par[2].Size = 1;
            par[2].Value = parStatus;

            sqlpar.SqlString = sSQLTRN;
            sqlpar.SetSqlCustParameter(par);

            return sqlpar;
        }
       
        #endregion

        #region MESWORDT

        /// <summary>
        /// Returns the highest LINID of an order. SQL MAX yields one row holding NULL when the
        /// order has no rows, so the caller gets a NULL value rather than an empty result.
        /// </summary>
        public static string GetMESWORDT_Line_Max(string parOrder)
        {
            string sSQL = " SELECT max(LINID) FROM MESWORDT ";
            sSQL += " where ORDID='" + EscapeLiteral(parOrder) + "'";

            return sSQL;
        }

        /// <summary>
        /// Selects every column of MESWORDT for an exact plant, line, order and pack type. All four
        /// conditions are always present.
        /// </summary>
        public static string GetMESWORDT_SN(string parPlant, string parLinId, string parOrderId, string parPackTyp)
        {
            string sSQL = " SELECT * FROM MESWORDT ";

            sSQL += " where PNTID = '" + EscapeLiteral(parPlant) + "' AND LINEID='" + EscapeLiteral(parLinId) + "' AND ORDID='" + EscapeLiteral(parOrderId) + "' AND PACKTYP='" + EscapeLiteral(parPackTyp) + "'";

            return sSQL;
        }

        /// <summary>
        /// Joins each MESWORDT row of one plant, line and order to the FDCMACTR rows of the given
        /// machine group, machine and order type. It adds FDCMACTR.LINID as LINID2 and sorts by
        /// pack type.
        /// </summary>
        public static string GetMESWORDT_ALL_SN(string parPlant, string parLinId, string parOrderId, string parMacgrp, string parMacid, string parOrderType)
        {
            string sSQL = "SELECT     MESWORDT.*, FDCMACTR.LINID AS LINID2";

            // The comma join is an inner join, with its conditions given in the WHERE clause
            // below, so MESWORDT rows without a matching FDCMACTR row are left out.
            sSQL += " FROM         MESWORDT , FDCMACTR ";

            sSQL += " WHERE     MESWORDT.PNTID = '" + EscapeLiteral(parPlant) + "' ";
            sSQL += " AND MESWORDT.LINEID = '" + EscapeLiteral(parLinId) + "'  ";
            sSQL += " AND MESWORDT.ORDID = '" + EscapeLiteral(parOrderId) + "' ";
            sSQL += " AND FDCMACTR.MACGRP = '" + EscapeLiteral(parMacgrp) + "' ";
            sSQL += " AND FDCMACTR.MACID = '" + EscapeLiteral(parMacid) + "' ";
            sSQL += " AND FDCMACTR.ORDTYP = '" + EscapeLiteral(parOrderType) + "' ";

            // The FDCMACTR order is the MESWORDT order up to its first underscore: for 'A123_2',
            // charindex gives 5 and substring(ORDID,1,4) gives 'A123'. Without '_', charindex
            // returns 0 and the length argument becomes -1.
            sSQL += " AND FDCMACTR.ORDID  = substring(MESWORDT.ORDID,1,charindex('_',MESWORDT.ORDID,1)-1) ";
            // The full MESWORDT order, including its suffix, must also equal ORDSPLIT, and the
            // pack type must equal QTYUOM, so each FDCMACTR row pairs with one split and unit of
            // the order.
            sSQL += " AND  FDCMACTR.ORDSPLIT =  MESWORDT.ORDID  ";
            sSQL += " AND FDCMACTR.PNTID =  MESWORDT.PNTID ";
            sSQL += " AND FDCMACTR.QTYUOM =  MESWORDT.PACKTYP ";

            sSQL += " ORDER BY MESWORDT.PACKTYP ";

            return sSQL;
        }
       
        #endregion


        #region ADCTRNCD

        /// <summary>
        /// Reads TRNKEY/KEYVAL pairs of one plant and transaction type from ADCTRNCD, optionally
        /// narrowed by KEYVAL (parchild) and TRNKEY (parfader), sorted by TRNKEY.
        /// </summary>
        public static string GetADCTRNCD(string parPntid, string parTRNTYP, string parchild, string parfader)
        {
            string sSQL = " SELECT TRNKEY , KEYVAL FROM  ADCTRNCD ";
            sSQL += " where pntid='" + EscapeLiteral(parPntid) + "'";
            sSQL += " AND TRNTYP = '" + EscapeLiteral(parTRNTYP) + "' ";

            if (!string.IsNullOrEmpty(parchild))
            {
                sSQL += " AND KEYVAL = '" + EscapeLiteral(parchild) + "' ";
            }

            if (!string.IsNullOrEmpty(parfader))
            {
                sSQL += " AND TRNKEY = '" + EscapeLiteral(parfader) + "' ";
            }

            sSQL += " ORDER BY TRNKEY";

            return sSQL;
        }
        #endregion       

        #region ADCCOMPANY

        /// <summary>
        /// String-literal lookup of five company parameters by plant, company and key value.
        /// GetADCCOMPANY below covers the same keys with parameters and three more columns.
        /// </summary>
        public static string GetADCCOMPANY_OLD(string parPntid, string parCompany, string parKeyval)
        {
            string sSQL = " SELECT PARAM1, PARAM2 , PARAM3 , PARAM4 , PARAM5 FROM  ADCCOMPANY ";
            sSQL += " where PNTID='" + EscapeLiteral(parPntid) + "'";
            sSQL += " AND COMPANY = '" + EscapeLiteral(parCompany) + "' ";
            sSQL += " AND KEYVAL = '" + EscapeLiteral(parKeyval) + "' ";

            return sSQL;
        }
        #endregion 

        #region ADCCONFIG

        /// <summary>
        /// Builds a parameterised lookup of the user fields of an ADCCONFIG entry. All four keys
        /// are required, since each comparison is always present.
        /// </summary>
        public static SqlParam GetADCCONFIG(string parPntid, string parType, string parParam1, string parParam2)
        {
            SqlParam sqlpars = new SqlParam();
            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[4];

            string sSQL = " SELECT USERFLD1, USERFLD2, USERFLD3, USERFLD4, USERINT2 FROM  ADCCONFIG ";
            sSQL += " WHERE PNTID = @parPntid";
            sSQL += " AND TYPE = @parType";
            sSQL += " AND PARAM1 = @parParam1";
            sSQL += " AND PARAM2 = @parParam2";

            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@parPntid";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            // A plant id is sent as at most 6 characters and the other keys as at most 20,
            // matching the sizes used for plant ids elsewhere in this class.
            parameter[0].Size = 6;
            parameter[0].Value = parPntid;

            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@parType";
            parameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[1].Size = 20;
            parameter[1].Value = parType;

            parameter[2] = new System.Data.SqlClient.SqlParameter();
            parameter[2].ParameterName = "@parParam1";
            parameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[2].Size = 20;
            parameter[2].Value = parParam1;

            parameter[3] = new System.Data.SqlClient.SqlParameter();
            parameter[3].ParameterName = "@parParam2";
            parameter[3].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[3].Size = 20;
            parameter[3].Value = parParam2;

            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }
        #endregion
        #region BATCH_SUBSTITUTION

        /// <summary>
        /// Returns the SUNBATCH of the active substitution entry for a GTIN and replacement batch.
        /// Rows with ACTIVE other than 1 are ignored, so an inactive mapping yields no row.
        /// </summary>
        public static SqlParam GetBATCHSUBSTITUTION(string parGtin, string parReplacementBatch)
        {
            SqlParam sqlpars = new SqlParam();
            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[2];

            string sSQL = " SELECT SUNBATCH FROM  BATCH_SUBSTITUTION ";
            sSQL += " WHERE GTIN = @parGtin";
            sSQL += " AND REPLACEMENTBATCH = @parReplacementBatch";
            sSQL += " AND ACTIVE = 1";

            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@parGtin";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[0].Size = 20;
            parameter[0].Value = parGtin;

            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@parReplacementBatch";
            parameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[1].Size = 20;
            parameter[1].Value = parReplacementBatch;

            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }
        #endregion

        #region ADCCOMPANY2

        /// <summary>
        /// Parameterised version of the ADCCOMPANY lookup that returns PARAM1 through PARAM8 for an
        /// exact plant, company and key value.
        /// </summary>
        public static SqlParam GetADCCOMPANY(string parPntid, string parCompany, string parKeyval)
        {
            SqlParam sqlpars = new SqlParam();
            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[3];

            string sSQL = " SELECT PARAM1, PARAM2 , PARAM3 , PARAM4 , PARAM5, PARAM6 , PARAM7, PARAM8 FROM  ADCCOMPANY ";
            sSQL += " WHERE PNTID = @parPntid";
            sSQL += " AND COMPANY = @parCompany";
            sSQL += " AND KEYVAL = @parKeyval";
            
            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@parPntid";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[0].Size = 6;
            parameter[0].Value = parPntid;
            
            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@parCompany";
            parameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[1].Size = 20;
            parameter[1].Value = parCompany;

             parameter[2] = new System.Data.SqlClient.SqlParameter();
            parameter[2].ParameterName = "@parKeyval";
            parameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[2].Size = 20;
            parameter[2].Value = parKeyval;

            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }
        #endregion


        #region SUBCOMPANY


        /// <summary>
        /// Lists every company row that has the given key value within a plant, together with its
        /// first five parameters. Because COMPANY is not filtered, it can return several rows.
        /// </summary>
        public static string GetSUBCOMPANY_OLD(string parPntid, string parKeyval)
        {
            string sSQL = " SELECT COMPANY, PARAM1, PARAM2 , PARAM3 , PARAM4 , PARAM5 FROM  ADCCOMPANY ";
            sSQL += " where PNTID='" + EscapeLiteral(parPntid) + "'";          
            sSQL += " AND KEYVAL = '" + EscapeLiteral(parKeyval) + "' ";

            return sSQL;
        }

        #endregion
        
        #region MESSTATUS


        /// <summary>
        /// Fetches at most one full MESSTATUS row for an integer status id, passed as an Int
        /// parameter, so no text conversion is involved.
        /// </summary>
        public static SqlParam GetMESSTATUS_Staid(int parStaid)
        {
            SqlParam sqlpars = new SqlParam();

            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[1];

            string sSQL = " SELECT TOP 1 *  FROM  MESSTATUS ";
            sSQL += " WHERE STAID = @parStaid";

            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@parStaid";
            parameter[0].SqlDbType = System.Data.SqlDbType.Int;
            parameter[0].Value = parStaid;

            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }
        #endregion
        #region WORKORDER


        /// <summary>
        /// Reads a WORKORDER's STATUS by id and line. The line is stored as an integer, so the
        /// string argument is converted before being sent.
        /// </summary>
        public static SqlParam GetANTARES_STATUS(string parOrderSplit, string parLineId)
        {
            SqlParam sqlpars = new SqlParam();

            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[2];

            string sSQL = " SELECT STATUS FROM WORKORDER ";
            sSQL += " WHERE ID = @OrderSplit";
            sSQL += " AND LINEID = @LineId";

            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@OrderSplit";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[0].Size = 30;
            parameter[0].Value = parOrderSplit;

            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@LineId";
            parameter[1].SqlDbType = System.Data.SqlDbType.Int;
            // The line text is trimmed and parsed with the invariant culture, so " 7 " becomes 7.
            // A null value throws on Trim, and non-numeric or out-of-range text makes Convert
            // throw before any SQL exists.
            parameter[1].Value = Convert.ToInt32(parLineId.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }
        #endregion
        #region WDCBOMHD


        /// <summary>
        /// Reads the header data of one bill of material for a plant, found either by material id
        /// or by product id.
        /// </summary>
        public static SqlParam GetWDCBOMHD(string parPntid, string parProdid, string parMatid)
        {
            SqlParam sqlpars = new SqlParam();

            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[3];

            string sSQL = " SELECT PRODID,EXTERID,MATID,MATNAM,QTYINSHRINK,QTYINCASE,QTYINPALLET,OWNERGLN,PRODUCERGLN,VENDORGLN,COMPANY,EXTERIDTYPE,TLITEMCODE,NTIN,NHRN,AGGRNOCHILD,SITELOCATIONMD FROM  WDCBOMHD ";
            sSQL += " WHERE PNTID = @parPntid";
            
            // A non-empty parMatid wins and matches either EXTERID or MATID, so parProdid is
            // ignored; only when parMatid is empty is PRODID used.
            if (!string.IsNullOrEmpty(parMatid))
                sSQL += " AND (EXTERID = @parMatid OR MATID = @parMatid)";
            else
                sSQL += " AND PRODID = @parProdid";

            // All three parameters are attached whatever branch was taken above, including the one
            // the text does not reference.
            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@parPntid";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[0].Size = 6;
            parameter[0].Value = parPntid;

            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@parProdid";
            parameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[1].Size = 20;
            parameter[1].Value = parProdid;

            parameter[2] = new System.Data.SqlClient.SqlParameter();
            parameter[2].ParameterName = "@parMatid";
            parameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            // @parMatid allows 40 characters here, while the detail queries below declare it with
            // 20.
            parameter[2].Size = 40;
            parameter[2].Value = parMatid;

            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }
        #endregion

        #region WDCBOMDT

        /// <summary>
        /// Lists the serialized detail lines of one material's bill of material, ordered by QTYUOM.
        /// The inner join keeps only detail rows whose material also has a header row in the same
        /// plant.
        /// </summary>
        public static SqlParam GetWDCBOMDTALL(string parPntid, string parMatid)
        {
            SqlParam sqlpars = new SqlParam();

            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[2];

            // INPACKQTY is not read from the table; it is a constant 0 column added to every row.
            string sSQL = " SELECT WDCBOMDT.PRODID AS PRODID, WDCBOMDT.QTYUOM AS QTYUOM, WDCBOMDT.PACKQTY AS PACKQTY ,0 AS INPACKQTY, WDCBOMDT.PARTKEYVAL AS PARTKEYVAL, WDCBOMDT.PARTITEM AS PARTITEM, WDCBOMDT.REUSEDSN AS REUSEDSN  FROM  WDCBOMDT ";
            sSQL += " INNER JOIN WDCBOMHD ON WDCBOMDT.MATID = WDCBOMHD.MATID AND WDCBOMDT.PNTID = WDCBOMHD.PNTID ";
            sSQL += " WHERE WDCBOMDT.PNTID = @parPntid";
            sSQL += " AND  WDCBOMDT.MATID = @parMatid AND WDCBOMDT.SERIALIZED = '1' ORDER BY WDCBOMDT.QTYUOM";

            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@parPntid";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[0].Size = 6;
            parameter[0].Value = parPntid;

            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@parMatid";
            parameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[1].Size = 20;
            parameter[1].Value = parMatid;

            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }



        /// <summary>
        /// Returns detail columns with a DT prefix and header columns with an HD prefix for the
        /// matched bill-of-material rows. The header product id is aliased HDPRODIT, not HDPRODID,
        /// so callers must read that exact name.
        /// </summary>
        public static SqlParam GetWDCBOMDT_old(string parPntid, string parProdid, string parMatid, string parPackTyp)
        {
            SqlParam sqlpars = new SqlParam();

            System.Data.SqlClient.SqlParameter[] parameter = new System.Data.SqlClient.SqlParameter[4];
            

            string sSQL = " SELECT WDCBOMDT.MATID AS DTMATID" +
                    "      ,WDCBOMDT.PRODID AS DTPRODID" +
                    "      ,WDCBOMDT.QTYUOM AS DTQTYUOM" +
                    "      ,WDCBOMDT.SERIALIZED AS DTSERIALIZED" +
                    "      ,WDCBOMDT.PACKQTY AS DTPACKQTY" +
                    "      ,WDCBOMDT.CNRESCODE AS DTCNRESCODE" +
                    "      ,WDCBOMDT.CNCODELEVEL AS DTCNCODELEVEL" +
                    "      ,WDCBOMDT.CNCASCADE AS DTCNCASCADE" +
                    "      ,WDCBOMDT.CNCODEVERSION AS DTCNCODEVERSION" +
                    "      ,WDCBOMDT.KEYVAL AS DTKEYVAL, WDCBOMDT.LABELTYPE AS LABELTYPE " +
                    ", " +
                    " WDCBOMHD.PRODID AS HDPRODIT" +
                    "      ,WDCBOMHD.EXTERID AS HDEXTERID" +
                    "      ,WDCBOMHD.MATID AS HDMATID" +
                    "      ,WDCBOMHD.MATNAM AS HDMATNAM" +
                    "      ,WDCBOMHD.COMPANY AS HDCOMPANY" +
                    "      ,WDCBOMHD.QTYINSHRINK AS HDQTYINSHRINK" +
                    "      ,WDCBOMHD.QTYINCASE AS HDQTYINCASE" +
                    "      ,WDCBOMHD.QTYINPALLET AS HDQTYINPALLET" +
                    "      ,WDCBOMHD.CNPACKAGESPEC AS HDCNPACKAGESPEC" +
                    "      ,WDCBOMHD.EXTERIDTYPE AS HDEXTERIDTYPE";

                    sSQL += "  FROM  WDCBOMDT " +
                    " INNER JOIN WDCBOMHD ON WDCBOMDT.MATID = WDCBOMHD.MATID AND WDCBOMDT.PNTID = WDCBOMHD.PNTID ";
                   
                   sSQL += " WHERE WDCBOMDT.PNTID = @parPntid";

                   // A non-empty product id takes precedence. Otherwise rows are selected by
                   // material, narrowed to one QTYUOM when a pack type is given.
                   if (!string.IsNullOrEmpty(parProdid))
                       sSQL += " AND WDCBOMDT.PRODID = @parProdid";
                   else
                   {
                       if (!string.IsNullOrEmpty(parPackTyp))
                           sSQL += " AND  WDCBOMDT.MATID = @parMatid AND WDCBOMDT.QTYUOM = @parPackTyp";
                       else
                           sSQL += " AND  WDCBOMDT.MATID = @parMatid";
                   }

            parameter[0] = new System.Data.SqlClient.SqlParameter();
            parameter[0].ParameterName = "@parPntid";
            parameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[0].Size = 6;
            parameter[0].Value = parPntid;

            parameter[1] = new System.Data.SqlClient.SqlParameter();
            parameter[1].ParameterName = "@parProdid";
            parameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[1].Size = 20;
            parameter[1].Value = parProdid;

            parameter[2] = new System.Data.SqlClient.SqlParameter();
            parameter[2].ParameterName = "@parMatid";
            parameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[2].Size = 20;
            parameter[2].Value = parMatid;

            // The pack-type parameter is always attached with size 6, even when the chosen branch
            // leaves @parPackTyp out of the text.
            parameter[3] = new System.Data.SqlClient.SqlParameter();
            parameter[3].ParameterName = "@parPackTyp";
            parameter[3].SqlDbType = System.Data.SqlDbType.VarChar;
            parameter[3].Size = 6;
            parameter[3].Value = parPackTyp;


            sqlpars.SqlString = sSQL;
            sqlpars.SetSqlCustParameter(parameter);

            return sqlpars;
        }
       

        #endregion

    }
}
