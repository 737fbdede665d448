/*
 * Builds parameterized SQL INSERT statements for the FDCWORDT, FDCWORHD and FDCMACTR tables and
 * returns each one as a SqlParam, without running it. Each FDCWORDT and FDCWORHD builder creates a
 * fresh SqlParam and sets SqlString to a column list with matching @-placeholders. It then fills a
 * fixed-size SqlParameter array with name, SQL type, size and value, and attaches it with
 * SetSqlCustParameter. String inputs are trimmed, quantities arrive as strings and are parsed to
 * decimal with the invariant culture, and some columns get constants ("AVA", "1") or DateTime.Now
 * stamps taken at build time. The shorter FDCWORHD and FDCMACTR overloads supply defaults and
 * forward to a longer overload, so only the longest FDCWORHD overload builds the FDCWORHD
 * statement itself.
 */
namespace EVTAVAN.ARC.Engine
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;

    /// <summary>
    /// Provides a strong-typed layer for Microsoft SQL Server data access 
    /// </summary>
    public partial class SqlManager : IDisposable
    {
        #region InsertFDCWORDT - Create new Record [FDCWORDT]

        /// <summary>
        /// Builds one 34-column FDCWORDT insert. Several arguments land in columns with unrelated
        /// names: parEpcTyp goes to KEYVAL, parOrigine to UPDLOG, parR3OrderType to OPNAM, parR3Uom
        /// to USERFLD1, parPoNumber to USERFLD3 and parGroupNumber to USERFLD4. STAID is always
        /// "AVA", and CREDAT and UPDDAT are stamped with the current local time. Every string
        /// argument is trimmed, so a null in any of them throws NullReferenceException before a
        /// SqlParam is returned.
        /// </summary>
        public static SqlParam InsertFDCWORDT_Sales(string parPlantId, string parOrdId, string parOrdTyp,
                                                    string parOrdLine, string parMatid, string parMatnam,
                                                    string parMatTyp,
                                                    string parEpcTyp, string parMacGrp, string parMacId,
                                                    string parProdId, string parLotNo, string parOrdQty,
                                                    string parQtyStr, string parQtyUom,
                                                    DateTime parExpDate, string parNbrEmp, string parTerpId,
                                                    string parProdSch, string parCompany, DateTime parProdDate,
                                                    string parOrigine,string parR3OrderType, string parR3Uom, string parQtyCmp,
                                                    string parQtyScr, string parCntSplit, string parPackQty,
                                                    string parPackUom, string parPoNumber, string parGroupNumber)
        {
            // A new SqlParam is created on each call, so two calls never share one statement or
            // one parameter array.
            SqlParam param = new SqlParam();
            // The column list and the VALUES list must stay in the same order pair by pair, and
            // every placeholder name must match a ParameterName set below. The space after the
            // closing parenthesis keeps ") VALUES" from running together when the pieces are
            // joined.
            param.SqlString = "INSERT INTO FDCWORDT " +
                              "(PNTID,ORDTYP,ORDID,LINID,MATID,MATNAM,MATTYP,KEYVAL,MACGRP,MACID,PRODID,LOTNO,QTYORD,QTYSTR,QTYUOM,EXPDAT,STAID,CREDAT,UPDDAT,NBREMP,TERPID,PRODSCH,COMPANY,PRODDAT,UPDLOG,OPNAM,USERFLD1,QTYCMP,QTYSCR,CNTSPLIT,PACKQTY,PACKUOM,USERFLD3,USERFLD4) " +
                              "VALUES (@PNTID,@ORDTYP,@ORDID,@LINID,@MATID,@MATNAM,@MATTYP,@KEYVAL,@MACGRP,@MACID,@PRODID,@LOTNO,@QTYORD,@QTYSTR,@QTYUOM,@EXPDAT,@STAID,@CREDAT,@UPDDAT,@NBREMP,@TERPID,@PRODSCH,@COMPANY,@PRODDAT,@UPDLOG,@OPNAM,@USERFLD1,@QTYCMP,@QTYSCR,@CNTSPLIT,@PACKQTY,@PACKUOM,@USERFLD3,@USERFLD4)";
            // The length must equal the number of placeholders (34 here). A new column needs a
            // larger array and a filled slot, because a slot that is never assigned stays null.
            SqlParameter[] sqlParameters = new SqlParameter[34];

            // The slots are not in column order; for example KEYVAL sits at index 17 and QTYUOM at
            // 12. SqlClient binds parameters by ParameterName, so only the names have to match the
            // placeholders, not the positions.
            sqlParameters[0] = new SqlParameter();
            sqlParameters[0].ParameterName = "@PNTID";
            sqlParameters[0].SqlDbType = SqlDbType.VarChar;
            // For variable-length types, Size caps what is sent. SqlClient truncates a longer
            // string to this many characters instead of raising an error, so a 9-character plant
            // id would reach the column as its first 6 characters.
            sqlParameters[0].Size = 6;
            // Trim removes leading and trailing whitespace, so "  P01 " is stored as "P01". It is
            // called on the argument directly, so a null argument fails here.
            sqlParameters[0].Value = parPlantId.Trim();

            sqlParameters[1] = new SqlParameter();
            sqlParameters[1].ParameterName = "@ORDTYP";
            sqlParameters[1].SqlDbType = SqlDbType.VarChar;
            sqlParameters[1].Size = 6;
            sqlParameters[1].Value = parOrdTyp.Trim();

            sqlParameters[2] = new SqlParameter();
            sqlParameters[2].ParameterName = "@ORDID";
            sqlParameters[2].SqlDbType = SqlDbType.VarChar;
            sqlParameters[2].Size = 20;
            sqlParameters[2].Value = parOrdId.Trim();

            sqlParameters[3] = new SqlParameter();
            sqlParameters[3].ParameterName = "@LINID";
            sqlParameters[3].SqlDbType = SqlDbType.VarChar;
            sqlParameters[3].Size = 6;
            sqlParameters[3].Value = parOrdLine.Trim();

            sqlParameters[4] = new SqlParameter();
            sqlParameters[4].ParameterName = "@MATID";
            sqlParameters[4].SqlDbType = SqlDbType.VarChar;
            sqlParameters[4].Size = 20;
            sqlParameters[4].Value = parMatid.Trim();

            sqlParameters[5] = new SqlParameter();
            sqlParameters[5].ParameterName = "@MATNAM";
            // MATNAM uses NVarChar, unlike most text columns here, so characters outside the
            // server's single-byte code page are kept. Size 40 counts characters, not bytes.
            sqlParameters[5].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[5].Size = 40;
            sqlParameters[5].Value = parMatnam.Trim();

            sqlParameters[6] = new SqlParameter();
            sqlParameters[6].ParameterName = "@MATTYP";
            sqlParameters[6].SqlDbType = SqlDbType.VarChar;
            sqlParameters[6].Size = 10;
            sqlParameters[6].Value = parMatTyp.Trim();

            sqlParameters[7] = new SqlParameter();
            sqlParameters[7].ParameterName = "@MACGRP";
            sqlParameters[7].SqlDbType = SqlDbType.VarChar;
            sqlParameters[7].Size = 20;
            sqlParameters[7].Value = parMacGrp.Trim();

            sqlParameters[8] = new SqlParameter();
            sqlParameters[8].ParameterName = "@MACID";
            sqlParameters[8].SqlDbType = SqlDbType.VarChar;
            sqlParameters[8].Size = 20;
            sqlParameters[8].Value = parMacId.Trim();

            sqlParameters[9] = new SqlParameter();
            sqlParameters[9].ParameterName = "@PRODID";
            sqlParameters[9].SqlDbType = SqlDbType.VarChar;
            sqlParameters[9].Size = 20;
            sqlParameters[9].Value = parProdId.Trim();

            sqlParameters[10] = new SqlParameter();
            sqlParameters[10].ParameterName = "@LOTNO";
            sqlParameters[10].SqlDbType = SqlDbType.VarChar;
            sqlParameters[10].Size = 20;
            sqlParameters[10].Value = parLotNo.Trim();

            sqlParameters[11] = new SqlParameter();
            sqlParameters[11].ParameterName = "@QTYORD";
            // No Precision or Scale is set, so SqlClient takes them from the decimal value that is
            // assigned.
            sqlParameters[11].SqlDbType = SqlDbType.Decimal;
            // Parsing uses the invariant culture, so "1234.5" becomes 1234.5m on any machine, and
            // a comma is read as a thousands separator rather than a decimal mark. An empty or
            // non-numeric string throws FormatException, so callers must pass "0" rather than ""
            // for a zero quantity.
            sqlParameters[11].Value = Convert.ToDecimal(parOrdQty.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[12] = new SqlParameter();
            sqlParameters[12].ParameterName = "@QTYUOM";
            sqlParameters[12].SqlDbType = SqlDbType.VarChar;
            sqlParameters[12].Size = 6;
            sqlParameters[12].Value = parQtyUom.Trim();

            sqlParameters[13] = new SqlParameter();
            sqlParameters[13].ParameterName = "@EXPDAT";
            sqlParameters[13].SqlDbType = SqlDbType.DateTime;
            // The DateTime is passed unchanged. A default DateTime lies below the range that
            // SqlDbType.DateTime accepts, and the command fails when it is executed.
            sqlParameters[13].Value = (parExpDate);

            sqlParameters[14] = new SqlParameter();
            sqlParameters[14].ParameterName = "@STAID";
            sqlParameters[14].SqlDbType = SqlDbType.VarChar;
            sqlParameters[14].Size = 10;
            // The status is fixed for every row built by this method. Only the FDCWORHD overloads
            // let a caller choose STAID.
            sqlParameters[14].Value = "AVA";

            sqlParameters[15] = new SqlParameter();
            sqlParameters[15].ParameterName = "@CREDAT";
            sqlParameters[15].SqlDbType = SqlDbType.DateTime;
            // DateTime.Now is local time and is read separately for CREDAT and UPDDAT, so the two
            // can differ by a few ticks. The SQL DateTime type also rounds to steps of about 3
            // milliseconds.
            sqlParameters[15].Value = DateTime.Now;

            sqlParameters[16] = new SqlParameter();
            sqlParameters[16].ParameterName = "@UPDDAT";
            sqlParameters[16].SqlDbType = SqlDbType.DateTime;
            sqlParameters[16].Value = DateTime.Now;

            sqlParameters[17] = new SqlParameter();
            sqlParameters[17].ParameterName = "@KEYVAL";
            sqlParameters[17].SqlDbType = SqlDbType.VarChar;
            sqlParameters[17].Size = 10;
            // The argument named parEpcTyp fills KEYVAL, a VarChar of 10.
            sqlParameters[17].Value = parEpcTyp.Trim();

            sqlParameters[18] = new SqlParameter();
            sqlParameters[18].ParameterName = "@NBREMP";
            sqlParameters[18].SqlDbType = SqlDbType.Decimal;
            // The employee count is parsed as a decimal like the quantities, so "3" becomes 3m,
            // and the same invariant-culture and FormatException rules apply.
            sqlParameters[18].Value = Convert.ToDecimal(parNbrEmp.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[19] = new SqlParameter();
            sqlParameters[19].ParameterName = "@QTYSTR";
            sqlParameters[19].SqlDbType = SqlDbType.Decimal;
            // QTYSTR is parsed the same way as QTYORD, from its own string argument.
            sqlParameters[19].Value = Convert.ToDecimal(parQtyStr.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[20] = new SqlParameter();
            sqlParameters[20].ParameterName = "@TERPID";
            sqlParameters[20].SqlDbType = SqlDbType.VarChar;
            sqlParameters[20].Size = 20;
            sqlParameters[20].Value = parTerpId.Trim();

            sqlParameters[21] = new SqlParameter();
            sqlParameters[21].ParameterName = "@PRODSCH";
            sqlParameters[21].SqlDbType = SqlDbType.VarChar;
            sqlParameters[21].Size = 20;
            sqlParameters[21].Value = parProdSch.Trim();

            sqlParameters[22] = new SqlParameter();
            sqlParameters[22].ParameterName = "@PRODDAT";
            sqlParameters[22].SqlDbType = SqlDbType.DateTime;
            // The production date is passed through unchanged, under the same DateTime range rule
            // as EXPDAT.
            sqlParameters[22].Value = (parProdDate);

            sqlParameters[23] = new SqlParameter();
            sqlParameters[23].ParameterName = "@COMPANY";
            sqlParameters[23].SqlDbType = SqlDbType.VarChar;
            sqlParameters[23].Size = 10;
            sqlParameters[23].Value = parCompany.Trim();

            sqlParameters[24] = new SqlParameter();
            sqlParameters[24].ParameterName = "@UPDLOG";
            sqlParameters[24].SqlDbType = SqlDbType.VarChar;
            sqlParameters[24].Size = 20;
            // parOrigine fills UPDLOG; the FDCWORHD builders put their origin argument into the
            // same column.
            sqlParameters[24].Value = parOrigine.Trim();

            sqlParameters[25] = new SqlParameter();
            sqlParameters[25].ParameterName = "@OPNAM";
            sqlParameters[25].SqlDbType = SqlDbType.VarChar;
            sqlParameters[25].Size = 40;
            // parR3OrderType fills OPNAM, a 40-character VarChar.
            sqlParameters[25].Value = parR3OrderType.Trim();

            sqlParameters[26] = new SqlParameter();
            sqlParameters[26].ParameterName = "@USERFLD1";
            sqlParameters[26].SqlDbType = SqlDbType.VarChar;
            sqlParameters[26].Size = 20;
            // parR3Uom is stored in USERFLD1, separate from QTYUOM, which gets parQtyUom.
            sqlParameters[26].Value = parR3Uom.Trim();

            sqlParameters[27] = new SqlParameter();
            sqlParameters[27].ParameterName = "@QTYCMP";
            sqlParameters[27].SqlDbType = SqlDbType.Decimal;
            sqlParameters[27].Value = Convert.ToDecimal(parQtyCmp.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[28] = new SqlParameter();
            sqlParameters[28].ParameterName = "@QTYSCR";
            sqlParameters[28].SqlDbType = SqlDbType.Decimal;
            sqlParameters[28].Value = Convert.ToDecimal(parQtyScr.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[29] = new SqlParameter();
            sqlParameters[29].ParameterName = "@CNTSPLIT";
            sqlParameters[29].SqlDbType = SqlDbType.Decimal;
            // The split count is stored as a decimal, so "2" becomes 2m.
            sqlParameters[29].Value = Convert.ToDecimal(parCntSplit.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[30] = new SqlParameter();
            sqlParameters[30].ParameterName = "@PACKQTY";
            sqlParameters[30].SqlDbType = SqlDbType.Decimal;
            // PACKQTY is parsed with the same rules as the other quantities, while its unit goes
            // to PACKUOM as text.
            sqlParameters[30].Value = Convert.ToDecimal(parPackQty.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[31] = new SqlParameter();
            sqlParameters[31].ParameterName = "@PACKUOM";
            sqlParameters[31].SqlDbType = SqlDbType.VarChar;
            sqlParameters[31].Size = 6;
            sqlParameters[31].Value = parPackUom.Trim();

            sqlParameters[32] = new SqlParameter();
            sqlParameters[32].ParameterName = "@USERFLD3";
            sqlParameters[32].SqlDbType = SqlDbType.VarChar;
            sqlParameters[32].Size = 20;
            // The PO number goes into USERFLD3 and is truncated to 20 characters if longer.
            sqlParameters[32].Value = parPoNumber.Trim();

            sqlParameters[33] = new SqlParameter();
            sqlParameters[33].ParameterName = "@USERFLD4";
            sqlParameters[33].SqlDbType = SqlDbType.VarChar;
            sqlParameters[33].Size = 20;
            // The group number goes into USERFLD4, the same column that the FDCWORHD overloads
            // fill from parUserFLD4.
            sqlParameters[33].Value = parGroupNumber.Trim();

            // The array is handed over only after all 34 slots are filled.
            param.SetSqlCustParameter(sqlParameters);

            // Nothing is executed here; the statement and its parameters only run when the caller
            // executes the returned SqlParam.
            return param;
        }

        #endregion InsertFDCWORDT - Create new Record [FDCWORDT]

        #region InsertFDCWORHD - Create new Record [FDCWORHD]
        /// <summary>
        /// Shortest FDCWORHD overload: it sets STAID to "AVA", both time stamps to now and USERFLD4
        /// to an empty string. For example, ("P1","O1","T1","10","X","0") yields QTYORD 10m,
        /// CNTSPLIT 0m, STAID "AVA" and USERFLD4 "".
        /// </summary>
        public static SqlParam InsertFDCWORHD(string parPlantId, string parOrdId,
                                              string parOrdTyp, string parOrdQty,
                                              string parOrigne, string parCntSplit)
        {
            return InsertFDCWORHD(parPlantId, parOrdId, parOrdTyp, parOrdQty, parOrigne, parCntSplit, "AVA", DateTime.Now, DateTime.Now, "");
        }

        /// <summary>
        /// Same defaults as the shortest overload, except that USERFLD4 comes from the caller.
        /// </summary>
        public static SqlParam InsertFDCWORHD(string parPlantId, string parOrdId,
                                              string parOrdTyp, string parOrdQty,
                                              string parOrigne, string parCntSplit, string parUserFLD4)
        {
            return InsertFDCWORHD(parPlantId, parOrdId, parOrdTyp, parOrdQty, parOrigne, parCntSplit, "AVA", DateTime.Now, DateTime.Now, parUserFLD4);
        }

        /// <summary>
        /// In this overload the seventh argument is USERFLD4 and the eighth is the status. Both are
        /// strings, so passing them in the other order compiles and stores each value in the wrong
        /// column.
        /// </summary>
        public static SqlParam InsertFDCWORHD(string parPlantId, string parOrdId,
                                              string parOrdTyp, string parOrdQty,
                                              string parOrigne, string parCntSplit,
                                              string parUserFLD4, string parStaid)
        {
            return InsertFDCWORHD(parPlantId, parOrdId, parOrdTyp, parOrdQty, parOrigne, parCntSplit, parStaid, DateTime.Now, DateTime.Now, parUserFLD4);
        }

        /// <summary>
        /// Same string order as the previous overload (USERFLD4, then status), plus a
        /// caller-supplied creation time; UPDDAT is still set to now.
        /// </summary>
        public static SqlParam InsertFDCWORHD(string parPlantId, string parOrdId,
                                              string parOrdTyp, string parOrdQty,
                                              string parOrigne, string parCntSplit,
                                              string parUserFLD4, string parStaid, DateTime parCredat)
        {
            // The creation time is forwarded as given, while the update time is read from the
            // clock at this call.
            return InsertFDCWORHD(parPlantId, parOrdId, parOrdTyp, parOrdQty, parOrigne, parCntSplit, parStaid, parCredat, DateTime.Now, parUserFLD4);
        }

        /// <summary>
        /// This overload has the same nine parameter types as the one above, but ordered status,
        /// creation time, USERFLD4. The compiler picks between them by where the DateTime argument
        /// sits, so moving it changes which string is read as the status.
        /// </summary>
        public static SqlParam InsertFDCWORHD(string parPlantId, string parOrdId,
                                              string parOrdTyp, string parOrdQty,
                                              string parOrigne, string parCntSplit,
                                              string parStaid, DateTime parCredat,
                                              string parUserFLD4)
        {
            return InsertFDCWORHD(parPlantId, parOrdId, parOrdTyp, parOrdQty, parOrigne, parCntSplit, parStaid, parCredat, DateTime.Now, parUserFLD4);
        }

        /// <summary>
        /// Only this FDCWORHD overload builds the statement; all five others forward here. It
        /// writes 11 columns, with SLCID fixed to "1" and status, time stamps and USERFLD4 taken
        /// from the caller.
        /// </summary>
        public static SqlParam InsertFDCWORHD(string parPlantId, string parOrdId,
                                              string parOrdTyp, string parOrdQty,
                                              string parOrigne, string parCntSplit,
                                              string parStaid, DateTime parCredat,
                                              DateTime parUpddat, string parUserFLD4)
        {
            SqlParam param = new SqlParam();
            // Each fragment after the first column opens with a comma, so a column can be added or
            // removed as one line. The stray spaces before some names are ignored by SQL Server.
            param.SqlString = "INSERT INTO FDCWORHD " +
                              "(PNTID,ORDTYP,ORDID " +
                              ",QTYORD " +
                              ", STAID" +
                              ",CREDAT" +
                              ",UPDDAT" +
                              ",UPDLOG" +
                              ",CNTSPLIT" +
                              ",SLCID" +
                              ",USERFLD4" +
                              ") " +
                              "VALUES (@PNTID,@ORDTYP,@ORDID" +
                              ",@QTYORD" +
                              ", @STAID" +
                              ",@CREDAT" +
                              ", @UPDDAT" +
                              ", @UPDLOG" +
                              ", @CNTSPLIT" +
                              ", @SLCID" +
                              ",@USERFLD4" +
                              ")";
            // Must match the 11 placeholders in the statement above.
            SqlParameter[] sqlParameters = new SqlParameter[11];

            sqlParameters[0] = new SqlParameter();
            sqlParameters[0].ParameterName = "@PNTID";
            sqlParameters[0].SqlDbType = SqlDbType.VarChar;
            sqlParameters[0].Size = 6;
            sqlParameters[0].Value = parPlantId.Trim();

            sqlParameters[1] = new SqlParameter();
            sqlParameters[1].ParameterName = "@ORDTYP";
            sqlParameters[1].SqlDbType = SqlDbType.VarChar;
            sqlParameters[1].Size = 6;
            sqlParameters[1].Value = parOrdTyp.Trim();

            sqlParameters[2] = new SqlParameter();
            sqlParameters[2].ParameterName = "@ORDID";
            sqlParameters[2].SqlDbType = SqlDbType.VarChar;
            sqlParameters[2].Size = 20;
            sqlParameters[2].Value = parOrdId.Trim();


            sqlParameters[3] = new SqlParameter();
            sqlParameters[3].ParameterName = "@QTYORD";
            sqlParameters[3].SqlDbType = SqlDbType.Decimal;
            // Parsed with the invariant culture, so "10.5" becomes 10.5m and an empty string
            // throws FormatException.
            sqlParameters[3].Value = Convert.ToDecimal(parOrdQty.Trim(), CultureInfo.InvariantCulture);



            sqlParameters[4] = new SqlParameter();
            sqlParameters[4].ParameterName = "@STAID";
            sqlParameters[4].SqlDbType = SqlDbType.VarChar;
            sqlParameters[4].Size = 10;
            // Unlike most values, the status is not trimmed, so surrounding spaces reach the
            // column and a null does not throw while building.
            sqlParameters[4].Value = parStaid;

            sqlParameters[5] = new SqlParameter();
            sqlParameters[5].ParameterName = "@CREDAT";
            sqlParameters[5].SqlDbType = SqlDbType.DateTime;
            // Caller-supplied stamps are stored as given. The shorter overloads supply
            // DateTime.Now, read separately for each stamp.
            sqlParameters[5].Value = parCredat;

            sqlParameters[6] = new SqlParameter();
            sqlParameters[6].ParameterName = "@UPDDAT";
            sqlParameters[6].SqlDbType = SqlDbType.DateTime;
            sqlParameters[6].Value = parUpddat;

            sqlParameters[7] = new SqlParameter();
            sqlParameters[7].ParameterName = "@UPDLOG";
            sqlParameters[7].SqlDbType = SqlDbType.VarChar;
            sqlParameters[7].Size = 20;
            // parOrigne is trimmed and stored in UPDLOG, at most 20 characters.
            sqlParameters[7].Value = parOrigne.Trim();

            sqlParameters[8] = new SqlParameter();
            sqlParameters[8].ParameterName = "@CNTSPLIT";
            sqlParameters[8].SqlDbType = SqlDbType.Decimal;
            sqlParameters[8].Value = Convert.ToDecimal(parCntSplit.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[9] = new SqlParameter();
            sqlParameters[9].ParameterName = "@SLCID";
            sqlParameters[9].SqlDbType = SqlDbType.VarChar;
            sqlParameters[9].Size = 6;
            // SLCID is always the string "1", in both FDCWORHD builders.
            sqlParameters[9].Value = "1";

            sqlParameters[10] = new SqlParameter();
            sqlParameters[10].ParameterName = "@USERFLD4";
            sqlParameters[10].SqlDbType = SqlDbType.VarChar;
            sqlParameters[10].Size = 20;
            // USERFLD4 is also stored untrimmed; the shortest overload passes "" here.
            sqlParameters[10].Value = parUserFLD4;

            param.SetSqlCustParameter(sqlParameters);

            return param;
        }
        /// <summary>
        /// Builds a 26-column FDCWORHD insert, with STAID fixed to "AVA" and both stamps set to
        /// now; no overload lets a caller change them. Arguments map to columns as follows:
        /// parCustGLN to ORDLEAD, parLogCompany to MATNAM, parDestination to SLORID, parDispatch to
        /// MACORD, parCustName to NICNAM, parInfo to ORDNAM, parR3OrdTyp to ORDCAT, parOwnerGLN to
        /// USERFLD1 and parMasterGLN to USERFLD2. Every string argument is trimmed, so none may be
        /// null.
        /// </summary>
        public static SqlParam InsertFDCWORHD_Sales(string parPlantId, string parOrdId,
                                             string parOrdTyp, string parOrdQty,
                                             string parOrigne, string parCntSplit, string parCustGLN,
                                             DateTime parDuedat, string parLogCompany, string parDestination,
                                             string parDispatch, string parCustName, string parInfo,
                                             string parR3OrdTyp, string parAddress1, string parAddress2,
                                             string parAddress3, string parAddress4, string parAddress5,
                                             string parAddress6, string parOwnerGLN, string parMasterGLN)
        {
            SqlParam param = new SqlParam();
            // The column and placeholder lists hold 26 entries each and must stay aligned when
            // edited. The blank lines inside the concatenation add nothing to the string.
            param.SqlString = "INSERT INTO FDCWORHD " +
                              "(PNTID,ORDTYP,ORDID " +
                              ",QTYORD " +
                              ",STAID" +
                              ",CREDAT" +
                              ",UPDDAT" +
                              ",UPDLOG" +
                              ",CNTSPLIT" +
                              ",ORDLEAD" +
                              ", DUEDAT" +
                              ",MATNAM" +
                              " ,SLORID" +
                             
                              ",MACORD" +
                              ",NICNAM" +
                              ", ORDNAM" +
                              ", ORDCAT" +
                              ", SLCID" +
                              ", ADDR1" +
                              ", ADDR2" +
                              ", ADDR3" +
                              ", ADDR4" +
                              ", ADDR5" +
                              ", ADDR6" +
                              ", USERFLD1" +
                              ", USERFLD2" +
                              ") " +
                              "VALUES (@PNTID,@ORDTYP,@ORDID" +
                              ",@QTYORD" +
                              ",@STAID" +
                              ",@CREDAT" +
                              ",@UPDDAT" +
                              ",@UPDLOG" +
                              ",@CNTSPLIT" +
                              ",@ORDLEAD" +
                              ", @DUEDAT" +
                             
                              ",@MATNAM" +
                              ", @SLORID" +
                              ",@MACORD" +
                              ", @NICNAM" +
                              ", @ORDNAM" +
                              ",@ORDCAT" +
                              ", @SLCID" +
                               ",@ADDR1" +
                              ",@ADDR2" +
                              ",@ADDR3" +
                              ",@ADDR4" +
                              ",@ADDR5" +
                              ",@ADDR6" +
                              ",@USERFLD1" +
                              ",@USERFLD2" +
                              ")";
            // Must match the 26 placeholders in the statement above.
            SqlParameter[] sqlParameters = new SqlParameter[26];

            sqlParameters[0] = new SqlParameter();
            sqlParameters[0].ParameterName = "@PNTID";
            sqlParameters[0].SqlDbType = SqlDbType.VarChar;
            sqlParameters[0].Size = 6;
            sqlParameters[0].Value = parPlantId.Trim();

            sqlParameters[1] = new SqlParameter();
            sqlParameters[1].ParameterName = "@ORDTYP";
            sqlParameters[1].SqlDbType = SqlDbType.VarChar;
            sqlParameters[1].Size = 6;
            sqlParameters[1].Value = parOrdTyp.Trim();

            sqlParameters[2] = new SqlParameter();
            sqlParameters[2].ParameterName = "@ORDID";
            sqlParameters[2].SqlDbType = SqlDbType.VarChar;
            sqlParameters[2].Size = 20;
            sqlParameters[2].Value = parOrdId.Trim();


            sqlParameters[3] = new SqlParameter();
            sqlParameters[3].ParameterName = "@QTYORD";
            sqlParameters[3].SqlDbType = SqlDbType.Decimal;
            sqlParameters[3].Value = Convert.ToDecimal(parOrdQty.Trim(), CultureInfo.InvariantCulture);


            sqlParameters[4] = new SqlParameter();
            sqlParameters[4].ParameterName = "@STAID";
            sqlParameters[4].SqlDbType = SqlDbType.VarChar;
            sqlParameters[4].Size = 10;
            // The status is fixed here, unlike the caller-chosen status of the general FDCWORHD
            // builder.
            sqlParameters[4].Value = "AVA";

            sqlParameters[5] = new SqlParameter();
            sqlParameters[5].ParameterName = "@CREDAT";
            sqlParameters[5].SqlDbType = SqlDbType.DateTime;
            sqlParameters[5].Value = DateTime.Now;

            sqlParameters[6] = new SqlParameter();
            sqlParameters[6].ParameterName = "@UPDDAT";
            sqlParameters[6].SqlDbType = SqlDbType.DateTime;
            sqlParameters[6].Value = DateTime.Now;

            sqlParameters[7] = new SqlParameter();
            sqlParameters[7].ParameterName = "@UPDLOG";
            sqlParameters[7].SqlDbType = SqlDbType.VarChar;
            sqlParameters[7].Size = 20;
            sqlParameters[7].Value = parOrigne.Trim();

            sqlParameters[8] = new SqlParameter();
            sqlParameters[8].ParameterName = "@CNTSPLIT";
            sqlParameters[8].SqlDbType = SqlDbType.Decimal;
            sqlParameters[8].Value = Convert.ToDecimal(parCntSplit.Trim(), CultureInfo.InvariantCulture);

            sqlParameters[9] = new SqlParameter();
            sqlParameters[9].ParameterName = "@DUEDAT";
            sqlParameters[9].SqlDbType = SqlDbType.DateTime;
            // The due date is stored unchanged and must fall within the SQL DateTime range for the
            // command to succeed.
            sqlParameters[9].Value = (parDuedat);

            sqlParameters[10] = new SqlParameter();
            sqlParameters[10].ParameterName = "@ORDLEAD";
            sqlParameters[10].SqlDbType = SqlDbType.VarChar;
            sqlParameters[10].Size = 20;
            // The customer GLN argument goes into ORDLEAD, limited to 20 characters.
            sqlParameters[10].Value = parCustGLN.Trim();

            sqlParameters[11] = new SqlParameter();
            sqlParameters[11].ParameterName = "@MATNAM";
            sqlParameters[11].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[11].Size = 40;
            // The logistics company name reuses MATNAM, an NVarChar of 40 characters.
            sqlParameters[11].Value = parLogCompany.Trim();

            sqlParameters[12] = new SqlParameter();
            sqlParameters[12].ParameterName = "@SLORID";
            sqlParameters[12].SqlDbType = SqlDbType.VarChar;
            sqlParameters[12].Size = 20;
            // The destination is stored in SLORID, limited to 20 characters.
            sqlParameters[12].Value = parDestination.Trim();

            sqlParameters[13] = new SqlParameter();
            sqlParameters[13].ParameterName = "@MACORD";
            sqlParameters[13].SqlDbType = SqlDbType.VarChar;
            sqlParameters[13].Size = 20;
            // The dispatch value is stored in MACORD.
            sqlParameters[13].Value = parDispatch.Trim();

            sqlParameters[14] = new SqlParameter();
            sqlParameters[14].ParameterName = "@NICNAM";
            sqlParameters[14].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[14].Size = 40;
            // The customer name uses NVarChar so non-ASCII names are kept, capped at 40
            // characters.
            sqlParameters[14].Value = parCustName.Trim();

            sqlParameters[15] = new SqlParameter();
            sqlParameters[15].ParameterName = "@ORDNAM";
            sqlParameters[15].SqlDbType = SqlDbType.VarChar;
            sqlParameters[15].Size = 40;
            // The info text goes into ORDNAM as VarChar, not NVarChar, so characters outside the
            // server's code page may not be kept.
            sqlParameters[15].Value = parInfo.Trim();

            sqlParameters[16] = new SqlParameter();
            sqlParameters[16].ParameterName = "@ORDCAT";
            sqlParameters[16].SqlDbType = SqlDbType.VarChar;
            sqlParameters[16].Size = 6;
            // The order type argument fills ORDCAT, which allows only 6 characters.
            sqlParameters[16].Value = parR3OrdTyp.Trim();

            sqlParameters[17] = new SqlParameter();
            sqlParameters[17].ParameterName = "@SLCID";
            sqlParameters[17].SqlDbType = SqlDbType.VarChar;
            sqlParameters[17].Size = 6;
            sqlParameters[17].Value = "1";

            sqlParameters[18] = new SqlParameter();
            sqlParameters[18].ParameterName = "@ADDR1";
            sqlParameters[18].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[18].Size = 50;
            // The six address lines are NVarChar of 50 each and are trimmed and capped the same
            // way.
            sqlParameters[18].Value = parAddress1.Trim();

            sqlParameters[19] = new SqlParameter();
            sqlParameters[19].ParameterName = "@ADDR2";
            sqlParameters[19].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[19].Size = 50;
            sqlParameters[19].Value = parAddress2.Trim();

            sqlParameters[20] = new SqlParameter();
            sqlParameters[20].ParameterName = "@ADDR3";
            sqlParameters[20].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[20].Size = 50;
            sqlParameters[20].Value = parAddress3.Trim();

            sqlParameters[21] = new SqlParameter();
            sqlParameters[21].ParameterName = "@ADDR4";
            sqlParameters[21].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[21].Size = 50;
            sqlParameters[21].Value = parAddress4.Trim();

            sqlParameters[22] = new SqlParameter();
            sqlParameters[22].ParameterName = "@ADDR5";
            sqlParameters[22].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[22].Size = 50;
            sqlParameters[22].Value = parAddress5.Trim();

            sqlParameters[23] = new SqlParameter();
            sqlParameters[23].ParameterName = "@ADDR6";
            sqlParameters[23].SqlDbType = SqlDbType.NVarChar;
            sqlParameters[23].Size = 50;
            sqlParameters[23].Value = parAddress6.Trim();

            sqlParameters[24] = new SqlParameter();
            sqlParameters[24].ParameterName = "@USERFLD1";
            sqlParameters[24].SqlDbType = SqlDbType.VarChar;
            sqlParameters[24].Size = 20;
            // The owner GLN is stored in USERFLD1 and the master GLN in USERFLD2, 20 characters
            // each.
            sqlParameters[24].Value = parOwnerGLN.Trim();

            sqlParameters[25] = new SqlParameter();
            sqlParameters[25].ParameterName = "@USERFLD2";
            sqlParameters[25].SqlDbType = SqlDbType.VarChar;
            sqlParameters[25].Size = 20;
            sqlParameters[25].Value = parMasterGLN.Trim();

            // All 26 slots are filled before the array is handed over.
            param.SetSqlCustParameter(sqlParameters);

            return param;
        }
        #endregion InsertFDCWORHD - Create new Record [FDCWORHD]

        #region InsertFDCMACTR - Create new Record [FDCMACTR]

        /// <summary>
        /// Short FDCMACTR overload: it takes 21 arguments and fills in the ten that follow them
        /// with defaults.
        /// </summary>
        public static SqlParam InsertFDCMACTR(string parPlantId, string parMacGrp,
                                  string parMacid, string parOrdTyp,
                                  string parOrdid, string parOrdLine,
                                  string parOrdSplit, string parMattyp,
                                  string parMatid, string parProdid,
                                  string parQtyOrd, string parQtyUom,
                                  string parLotNo, DateTime parExpDat,
                                  string parQtyStr, string parNbrEmp,
                                  string parKeyval,
                                  string parPackQty, string parPackUom,
                                  string parTNSTA, string parSTAID)
        {
            // The defaults are DateTime.Now for the two dates after parSTAID and the string "0"
            // for the next five values (QtyCmp, QtyScr, QtySam, Userfld1, Userfld2). The last
            // three arguments are also DateTime.Now. C# evaluates arguments left to right, so each
            // later DateTime.Now is equal to or later than the one before.
            return InsertFDCMACTR(parPlantId, parMacGrp, parMacid, parOrdTyp, parOrdid, parOrdLine, parOrdSplit, parMattyp, parMatid, parProdid,
                   parQtyOrd, parQtyUom, parLotNo, parExpDat, parQtyStr, parNbrEmp, parKeyval,
                   parPackQty, parPackUom, parTNSTA, parSTAID, DateTime.Now, DateTime.Now, "0", "0", "0", "0", "0", DateTime.Now, DateTime.Now, DateTime.Now);
        }

        /// <summary>
        /// Takes the full set of 31 values, including explicit start, end, creation and update
        /// times, and forwards them in the same order.
        /// </summary>
        public static SqlParam InsertFDCMACTR(string parPlantId, string parMacGrp,
                                      string parMacid, string parOrdTyp,
                                      string parOrdid, string parOrdLine,
                                      string parOrdSplit, string parMattyp,
                                      string parMatid, string parProdid,
                                      string parQtyOrd, string parQtyUom,
                                      string parLotNo, DateTime parExpDat,
                                      string parQtyStr, string parNbrEmp,
                                      string parKeyval,
                                      string parPackQty, string parPackUom,
                                      string parTNSTA, string parSTAID,
                                      DateTime parStrdat, DateTime parEnddat,
                                      string parQtyCmp, string parQtyScr, string parQtySam,
                                      string parUserfld1, string parUserfld2, DateTime parCredat, DateTime parUpddat)
        {
            // The trailing DateTime.Now fills the one extra argument that the called overload
            // takes and this one does not.
            return InsertFDCMACTR(parPlantId, parMacGrp, parMacid, parOrdTyp, parOrdid, parOrdLine, parOrdSplit, parMattyp, parMatid, parProdid,
                                  parQtyOrd, parQtyUom, parLotNo, parExpDat, parQtyStr, parNbrEmp, parKeyval,
                                  parPackQty, parPackUom, parTNSTA, parSTAID, parStrdat, parEnddat,
                                  parQtyCmp, parQtyScr, parQtySam,
                                      parUserfld1, parUserfld2, parCredat, parUpddat, DateTime.Now);
        }

        #endregion InsertFDCMACTR - Create new Record [FDCMACTR]
    }
}
