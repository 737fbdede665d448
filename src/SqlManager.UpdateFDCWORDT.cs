/*
 * Builds parameterized UPDATE statements against the FDCWORDT table, and in one case also
 * FDCWORHD, and returns each as a SqlParam without running it. Every method follows the same path:
 * create a SqlParam, assemble SqlString, fill a SqlParameter array whose names match the
 * @placeholders, and hand the array over through SetSqlCustParameter. A line row is matched by
 * plant, order type, order id and line id. An order as a whole is matched by the first three of
 * those. The shorter UpdateFDCWORDT overloads are not separate logic. Each one forwards to the
 * next longer overload, ending at the 32-argument version, which does the real work. No method
 * keeps state between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// The shortest full-row overload. It forwards with an empty line format, so USERFLD2 is
        /// overwritten with an empty string rather than left unchanged. The 28-argument overload
        /// then also blanks USERFLD4, PARTKEYVAL and PARTITEM and sets PARTQTY to 0.
        /// </summary>
        public static SqlParam UpdateFDCWORDT(
                                              string parPlantId,
                                              string parOrdId,
                                              string parOrdTyp,
                                              string parOrdLine,
                                              string parMatid,
                                              string parMatnam,
                                              string parMatTyp,
                                              string parEpcTyp,
                                              string parMacGrp,
                                              string parMacId,
                                              string parProdId,
                                              string parLotNo,
                                              string parOrdQty,
                                              string parQtyStr,
                                              string parQtyUom,
                                              DateTime parExpDate,
                                              string parStaid,
                                              string parNbrEmp,
                                              string parTerpId,
                                              string parProdSch,
                                              string parCompany,
                                              DateTime parProdDate,
                                              string parR3OrdTyp,
                                              string parR3UOM,
                                              string parOrigine,
                                              string parPackQty,
                                              string parPackUom)
        {
            // Passes every argument through in order and appends "" as parLineFormat. Argument
            // position is the only link between the overloads, so an inserted parameter must be
            // added at the same position in every call in the chain.
            return SqlManager.UpdateFDCWORDT(parPlantId,
                                            parOrdId,
                                            parOrdTyp,
                                            parOrdLine,
                                            parMatid,
                                            parMatnam,
                                            parMatTyp,
                                            parEpcTyp,
                                            parMacGrp,
                                            parMacId,
                                            parProdId,
                                            parLotNo,
                                            parOrdQty,
                                            parQtyStr,
                                            parQtyUom,
                                            parExpDate,
                                            parStaid,
                                            parNbrEmp,
                                            parTerpId,
                                            parProdSch,
                                            parCompany,
                                            parProdDate,
                                            parR3OrdTyp,
                                            parR3UOM,
                                            parOrigine,
                                            parPackQty,
                                            parPackUom,
                                            "");
        }

        /// <summary>
        /// Same full-row update plus a caller-chosen USERFLD2 value. USERFLD4 is still forced to an
        /// empty string by the forward below.
        /// </summary>
        public static SqlParam UpdateFDCWORDT(
                                      string parPlantId,
                                      string parOrdId,
                                      string parOrdTyp,
                                      string parOrdLine,
                                      string parMatid,
                                      string parMatnam,
                                      string parMatTyp,
                                      string parEpcTyp,
                                      string parMacGrp,
                                      string parMacId,
                                      string parProdId,
                                      string parLotNo,
                                      string parOrdQty,
                                      string parQtyStr,
                                      string parQtyUom,
                                      DateTime parExpDate,
                                      string parStaid,
                                      string parNbrEmp,
                                      string parTerpId,
                                      string parProdSch,
                                      string parCompany,
                                      DateTime parProdDate,
                                      string parR3OrdTyp,
                                      string parR3UOM,
                                      string parOrigine,
                                      string parPackQty,
                                      string parPackUom,
                                      string parLineFormat)
        {
            return SqlManager.UpdateFDCWORDT(parPlantId,
                                            parOrdId,
                                            parOrdTyp,
                                            parOrdLine,
                                            parMatid,
                                            parMatnam,
                                            parMatTyp,
                                            parEpcTyp,
                                            parMacGrp,
                                            parMacId,
                                            parProdId,
                                            parLotNo,
                                            parOrdQty,
                                            parQtyStr,
                                            parQtyUom,
                                            parExpDate,
                                            parStaid,
                                            parNbrEmp,
                                            parTerpId,
                                            parProdSch,
                                            parCompany,
                                            parProdDate,
                                            parR3OrdTyp,
                                            parR3UOM,
                                            parOrigine,
                                            parPackQty,
                                            parPackUom,
                                            parLineFormat,
                                            "");
        }

        /// <summary>
        /// Full-row update with both format fields supplied. The three part fields are defaulted by
        /// the forward below, so a row updated through this overload loses any previously stored
        /// part data.
        /// </summary>
        public static SqlParam UpdateFDCWORDT(
                                             string parPlantId,
                                             string parOrdId,
                                             string parOrdTyp,
                                             string parOrdLine,
                                             string parMatid,
                                             string parMatnam,
                                             string parMatTyp,
                                             string parEpcTyp,
                                             string parMacGrp,
                                             string parMacId,
                                             string parProdId,
                                             string parLotNo,
                                             string parOrdQty,
                                             string parQtyStr,
                                             string parQtyUom,
                                             DateTime parExpDate,
                                             string parStaid,
                                             string parNbrEmp,
                                             string parTerpId,
                                             string parProdSch,
                                             string parCompany,
                                             DateTime parProdDate,
                                             string parR3OrdTyp,
                                             string parR3UOM,
                                             string parOrigine,
                                             string parPackQty,
                                             string parPackUom,
                                             string parLineFormat,
                                             string par2DExpdateFormat)
        {
            // Supplies "" for part key value and part item, and "0" rather than "" for part
            // quantity. PARTQTY is parsed with Convert.ToDecimal, which throws FormatException on
            // an empty string, so the zero keeps this overload from failing.
            return SqlManager.UpdateFDCWORDT(parPlantId,
                                            parOrdId,
                                            parOrdTyp,
                                            parOrdLine,
                                            parMatid,
                                            parMatnam,
                                            parMatTyp,
                                            parEpcTyp,
                                            parMacGrp,
                                            parMacId,
                                            parProdId,
                                            parLotNo,
                                            parOrdQty,
                                            parQtyStr,
                                            parQtyUom,
                                            parExpDate,
                                            parStaid,
                                            parNbrEmp,
                                            parTerpId,
                                            parProdSch,
                                            parCompany,
                                            parProdDate,
                                            parR3OrdTyp,
                                            parR3UOM,
                                            parOrigine,
                                            parPackQty,
                                            parPackUom,
                                            parLineFormat,
                                            par2DExpdateFormat,
                                            "",
                                            "",
                                            "0");
        }

        /// <summary>
        /// The working overload that the others end in. It rewrites every listed column of one line
        /// row, matched by plant, order type, order id and line id. Every string argument is
        /// trimmed, so a null argument raises NullReferenceException before any SQL is built. The
        /// four quantity strings must parse as invariant-culture decimals. Nothing is executed
        /// here: the caller receives the statement and its parameters and decides when to run them.
        /// </summary>
        public static SqlParam UpdateFDCWORDT(
                                             string parPlantId,
                                             string parOrdId,
                                             string parOrdTyp,
                                             string parOrdLine,
                                             string parMatid,
                                             string parMatnam,
                                             string parMatTyp,
                                             string parEpcTyp,
                                             string parMacGrp,
                                             string parMacId,
                                             string parProdId,
                                             string parLotNo,
                                             string parOrdQty,
                                             string parQtyStr,
                                             string parQtyUom,
                                             DateTime parExpDate,
                                             string parStaid,
                                             string parNbrEmp,
                                             string parTerpId,
                                             string parProdSch,
                                             string parCompany,
                                             DateTime parProdDate,
                                             string parR3OrdTyp,
                                             string parR3UOM,
                                             string parOrigine,
                                             string parPackQty,
                                             string parPackUom,
                                             string parLineFormat,
                                             string par2DExpdateFormat,
                                             string parPartKeyval,
                                             string parPartItem,
                                             string parPartQty)
        {
            // The returned object carries both the statement text and, after SetSqlCustParameter
            // at the end, its parameters.
            SqlParam vSqlParam = new SqlParam();

            // Some columns are fed from arguments whose names differ: KEYVAL takes parEpcTyp,
            // OPNAM takes parR3OrdTyp, USERFLD1 takes parR3UOM, UPDLOG takes parOrigine, USERFLD2
            // takes parLineFormat and USERFLD4 takes par2DExpdateFormat. Check these pairings
            // below before changing either side.
            vSqlParam.SqlString = "UPDATE  FDCWORDT SET MATID = @MATID ,MATNAM = @MATNAM,MATTYP = @MATTYP,KEYVAL = @KEYVAL,";
            vSqlParam.SqlString += " MACGRP = @MACGRP ,MACID = @MACID,PRODID = @PRODID,LOTNO = @LOTNO,QTYORD = @QTYORD,QTYSTR = @QTYSTR,";
            vSqlParam.SqlString += " QTYUOM = @QTYUOM,EXPDAT = @EXPDAT,STAID = @STAID , NBREMP = @NBREMP, TERPID = @TERPID,";
            vSqlParam.SqlString += " PRODSCH = @PRODSCH, COMPANY = @COMPANY, PRODDAT = @PRODDAT, OPNAM = @OPNAM, USERFLD1 = @USERFLD1,";
            vSqlParam.SqlString += " UPDLOG = @UPDLOG, PACKQTY = @PACKQTY, PACKUOM = @PACKUOM, UPDDAT = @UPDDAT, USERFLD2 = @USERFLD2,";
            vSqlParam.SqlString += " USERFLD4 = @USERFLD4, PARTKEYVAL = @PARTKEYVAL, PARTITEM = @PARTITEM, PARTQTY = @PARTQTY";
            // There is no check on the affected row count here. If no line matches the four keys,
            // the statement simply updates nothing.
            vSqlParam.SqlString += " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and linid = @LINID ";

            // One slot per placeholder. The 29 SET columns plus the 4 WHERE keys give 33
            // parameters, filled at indices 0 through 32. Adding a column means enlarging this
            // array as well as adding the SET clause and a new parameter block.
            SqlParameter[] vSqlParams = new SqlParameter[33];

            vSqlParams[0] = new SqlParameter();
            vSqlParams[0].ParameterName = "@PNTID";
            vSqlParams[0].SqlDbType = SqlDbType.VarChar;
            vSqlParams[0].Size = 6;
            // Key values are trimmed so that padded input such as "P01  " still matches a stored
            // "P01". Size 6 bounds the plant id sent to the server; SqlClient cuts a longer value
            // to that length rather than rejecting it.
            vSqlParams[0].Value = parPlantId.Trim();

            vSqlParams[1] = new SqlParameter();
            vSqlParams[1].ParameterName = "@ORDTYP";
            vSqlParams[1].SqlDbType = SqlDbType.VarChar;
            vSqlParams[1].Size = 6;
            vSqlParams[1].Value = parOrdTyp.Trim();

            vSqlParams[2] = new SqlParameter();
            vSqlParams[2].ParameterName = "@ORDID";
            vSqlParams[2].SqlDbType = SqlDbType.VarChar;
            vSqlParams[2].Size = 20;
            vSqlParams[2].Value = parOrdId.Trim();

            vSqlParams[3] = new SqlParameter();
            vSqlParams[3].ParameterName = "@LINID";
            vSqlParams[3].SqlDbType = SqlDbType.VarChar;
            vSqlParams[3].Size = 6;
            vSqlParams[3].Value = parOrdLine.Trim();

            vSqlParams[4] = new SqlParameter();
            vSqlParams[4].ParameterName = "@MATID";
            vSqlParams[4].SqlDbType = SqlDbType.VarChar;
            vSqlParams[4].Size = 20;
            vSqlParams[4].Value = parMatid.Trim();

            vSqlParams[5] = new SqlParameter();
            vSqlParams[5].ParameterName = "@MATNAM";
            vSqlParams[5].SqlDbType = SqlDbType.NVarChar;
            vSqlParams[5].Size = 40;
            // MATNAM is the only text column sent as NVarChar, so a material name with non-Latin
            // characters is passed as Unicode. The other text columns here go as VarChar.
            vSqlParams[5].Value = parMatnam.Trim();

            vSqlParams[6] = new SqlParameter();
            vSqlParams[6].ParameterName = "@MATTYP";
            vSqlParams[6].SqlDbType = SqlDbType.VarChar;
            vSqlParams[6].Size = 10;
            vSqlParams[6].Value = parMatTyp.Trim();

            vSqlParams[7] = new SqlParameter();
            vSqlParams[7].ParameterName = "@MACGRP";
            vSqlParams[7].SqlDbType = SqlDbType.VarChar;
            vSqlParams[7].Size = 20;
            vSqlParams[7].Value = parMacGrp.Trim();

            vSqlParams[8] = new SqlParameter();
            vSqlParams[8].ParameterName = "@MACID";
            vSqlParams[8].SqlDbType = SqlDbType.VarChar;
            vSqlParams[8].Size = 20;
            vSqlParams[8].Value = parMacId.Trim();

            vSqlParams[9] = new SqlParameter();
            vSqlParams[9].ParameterName = "@PRODID";
            vSqlParams[9].SqlDbType = SqlDbType.VarChar;
            vSqlParams[9].Size = 20;
            vSqlParams[9].Value = parProdId.Trim();

            vSqlParams[10] = new SqlParameter();
            vSqlParams[10].ParameterName = "@LOTNO";
            vSqlParams[10].SqlDbType = SqlDbType.VarChar;
            vSqlParams[10].Size = 20;
            vSqlParams[10].Value = parLotNo.Trim();

            vSqlParams[11] = new SqlParameter();
            vSqlParams[11].ParameterName = "@QTYORD";
            vSqlParams[11].SqlDbType = SqlDbType.Decimal;
            // The invariant culture fixes "." as the decimal separator whatever the machine's
            // regional settings. For example, "1250.5" becomes 1250.5, and "1,250.5" also becomes
            // 1250.5 because the comma is read as a thousands separator. An empty or non-numeric
            // string throws FormatException.
            vSqlParams[11].Value = Convert.ToDecimal(parOrdQty.Trim(), System.Globalization.CultureInfo.InvariantCulture);


            vSqlParams[12] = new SqlParameter();
            vSqlParams[12].ParameterName = "@QTYUOM";
            vSqlParams[12].SqlDbType = SqlDbType.VarChar;
            vSqlParams[12].Size = 6;
            vSqlParams[12].Value = parQtyUom.Trim();

            vSqlParams[13] = new SqlParameter();
            vSqlParams[13].ParameterName = "@EXPDAT";
            vSqlParams[13].SqlDbType = SqlDbType.DateTime;
            // The DateTime is passed as given. DateTime.MinValue lies outside SQL Server's
            // datetime range, so a defaulted date fails when the statement runs.
            vSqlParams[13].Value = parExpDate;

            vSqlParams[14] = new SqlParameter();
            vSqlParams[14].ParameterName = "@STAID";
            vSqlParams[14].SqlDbType = SqlDbType.VarChar;
            vSqlParams[14].Size = 10;
            vSqlParams[14].Value = parStaid.Trim();

            vSqlParams[15] = new SqlParameter();
            vSqlParams[15].ParameterName = "@UPDDAT";
            vSqlParams[15].SqlDbType = SqlDbType.DateTime;
            // The update stamp is the local clock at the moment this SqlParam is built, not when
            // the statement is executed. Delaying execution therefore records the earlier build
            // time.
            vSqlParams[15].Value = System.DateTime.Now;
            vSqlParams[16] = new SqlParameter();

            vSqlParams[16].ParameterName = "@KEYVAL";
            vSqlParams[16].SqlDbType = SqlDbType.VarChar;
            vSqlParams[16].Size = 10;
            // KEYVAL receives the EPC type argument. Its 10-character size applies to that value.
            vSqlParams[16].Value = parEpcTyp.Trim();

            vSqlParams[17] = new SqlParameter();
            vSqlParams[17].ParameterName = "@NBREMP";
            vSqlParams[17].SqlDbType = SqlDbType.Decimal;
            // Like the other decimal fields, the number-of-employees string must be numeric. For
            // example, "3" becomes 3; "" throws before the statement is returned.
            vSqlParams[17].Value = Convert.ToDecimal(parNbrEmp.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            vSqlParams[18] = new SqlParameter();
            vSqlParams[18].ParameterName = "@QTYSTR";
            vSqlParams[18].SqlDbType = SqlDbType.Decimal;
            vSqlParams[18].Value = Convert.ToDecimal(parQtyStr.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            vSqlParams[19] = new SqlParameter();
            vSqlParams[19].ParameterName = "@TERPID";
            vSqlParams[19].SqlDbType = SqlDbType.VarChar;
            vSqlParams[19].Size = 20;
            vSqlParams[19].Value = parTerpId.Trim();

            vSqlParams[20] = new SqlParameter();
            vSqlParams[20].ParameterName = "@PRODSCH";
            vSqlParams[20].SqlDbType = SqlDbType.VarChar;
            vSqlParams[20].Size = 20;
            vSqlParams[20].Value = parProdSch.Trim();

            vSqlParams[21] = new SqlParameter();
            vSqlParams[21].ParameterName = "@COMPANY";
            vSqlParams[21].SqlDbType = SqlDbType.VarChar;
            vSqlParams[21].Size = 10;
            vSqlParams[21].Value = parCompany.Trim();

            vSqlParams[22] = new SqlParameter();
            vSqlParams[22].ParameterName = "@PRODDAT";
            vSqlParams[22].SqlDbType = SqlDbType.DateTime;
            // The production date is stored as passed, with the same datetime range limit as the
            // expiry date.
            vSqlParams[22].Value = parProdDate;

            vSqlParams[23] = new SqlParameter();
            vSqlParams[23].ParameterName = "@OPNAM";
            vSqlParams[23].SqlDbType = SqlDbType.VarChar;
            vSqlParams[23].Size = 40;
            // OPNAM is filled from the R3 order type argument, trimmed and bounded to 40
            // characters.
            vSqlParams[23].Value = parR3OrdTyp.Trim();

            vSqlParams[24] = new SqlParameter();
            vSqlParams[24].ParameterName = "@USERFLD1";
            vSqlParams[24].SqlDbType = SqlDbType.VarChar;
            vSqlParams[24].Size = 20;
            vSqlParams[24].Value = parR3UOM.Trim();

            vSqlParams[25] = new SqlParameter();
            vSqlParams[25].ParameterName = "@UPDLOG";
            vSqlParams[25].SqlDbType = SqlDbType.VarChar;
            vSqlParams[25].Size = 20;
            // UPDLOG records the origin argument, so the caller decides what is logged as the
            // source of this update.
            vSqlParams[25].Value = parOrigine.Trim();

            vSqlParams[26] = new SqlParameter();
            vSqlParams[26].ParameterName = "@PACKUOM";
            vSqlParams[26].SqlDbType = SqlDbType.VarChar;
            vSqlParams[26].Size = 6;
            vSqlParams[26].Value = parPackUom.Trim();

            vSqlParams[27] = new SqlParameter();
            vSqlParams[27].ParameterName = "@PACKQTY";
            vSqlParams[27].SqlDbType = SqlDbType.Decimal;
            // The pack quantity follows the same invariant-culture decimal parsing as the other
            // quantities. For example, "12" becomes 12.
            vSqlParams[27].Value = Convert.ToDecimal(parPackQty.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            vSqlParams[28] = new SqlParameter();
            vSqlParams[28].ParameterName = "@USERFLD2";
            vSqlParams[28].SqlDbType = System.Data.SqlDbType.VarChar;
            vSqlParams[28].Size = 20;
            // USERFLD2 holds the line format string. The shorter overloads pass "" here, which
            // clears any stored value.
            vSqlParams[28].Value = parLineFormat.Trim();

            vSqlParams[29] = new SqlParameter();
            vSqlParams[29].ParameterName = "@USERFLD4";
            vSqlParams[29].SqlDbType = System.Data.SqlDbType.VarChar;
            vSqlParams[29].Size = 20;
            // USERFLD4 holds the 2D expiry-date format string. Both shorter overloads reach here
            // with "".
            vSqlParams[29].Value = par2DExpdateFormat.Trim();

            vSqlParams[30] = new SqlParameter();
            vSqlParams[30].ParameterName = "@PARTKEYVAL";
            vSqlParams[30].SqlDbType = SqlDbType.VarChar;
            vSqlParams[30].Size = 10;
            vSqlParams[30].Value = parPartKeyval.Trim();

            vSqlParams[31] = new SqlParameter();
            vSqlParams[31].ParameterName = "@PARTITEM";
            vSqlParams[31].SqlDbType = SqlDbType.VarChar;
            vSqlParams[31].Size = 20;
            vSqlParams[31].Value = parPartItem.Trim();

            vSqlParams[32] = new SqlParameter();
            vSqlParams[32].ParameterName = "@PARTQTY";
            vSqlParams[32].SqlDbType = SqlDbType.Decimal;
            // When reached through the 29-argument overload this is "0", giving a part quantity of
            // 0. A direct caller must pass a numeric string and never an empty one.
            vSqlParams[32].Value = Convert.ToDecimal(parPartQty.Trim(), System.Globalization.CultureInfo.InvariantCulture);


            // The parameter array is attached only after all 33 slots are filled. An unfilled slot
            // would be null in the array handed over.
            vSqlParam.SetSqlCustParameter(vSqlParams);
            return vSqlParam;
        }

        /// <summary>
        /// Updates the order-wide fields on every line of one order at once: the WHERE clause has
        /// no line id, so each FDCWORDT row sharing the plant, type and order id is changed. Only
        /// dates, company, lot, formats and two code fields are touched. Quantities and material
        /// data stay as they are.
        /// </summary>
        public static SqlParam UpdateAllFDCWORDT(
                                              string parPlantId,
                                              string parOrdId,
                                              string parOrdTyp,
                                              string parCompany,
                                              string parLotno,
                                              string parLineFormat,
                                              string parCustomerCode,
                                              string parExpdatFormat,
                                              DateTime parExpDate,
                                              DateTime parProdDate,
                                              string parExpdat2DFormat)
        {
            SqlParam vSqlParam = new SqlParam();

            // UPDDAT leads the SET list, so each further column is appended with a leading comma.
            vSqlParam.SqlString = "UPDATE FDCWORDT SET UPDDAT = @UPDDAT ";
            vSqlParam.SqlString += ", EXPDAT = @EXPDAT, PRODDAT = @PRODDAT, COMPANY = @COMPANY, USERFLD2 = @USERFLD2, LOTNO = @LOTNO, TERPID = @TERPID, PRODSCH = @PRODSCH, USERFLD4 = @USERFLD4 ";
            vSqlParam.SqlString += " WHERE PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID";

            // Twelve slots: nine SET columns and three WHERE keys, filled at indices 0 through 11.
            SqlParameter[] vSqlParams = new SqlParameter[12];

            vSqlParams[0] = new SqlParameter();
            vSqlParams[0].ParameterName = "@PNTID";
            vSqlParams[0].SqlDbType = SqlDbType.VarChar;
            vSqlParams[0].Size = 6;
            vSqlParams[0].Value = parPlantId.Trim();

            vSqlParams[1] = new SqlParameter();
            vSqlParams[1].ParameterName = "@ORDTYP";
            vSqlParams[1].SqlDbType = SqlDbType.VarChar;
            vSqlParams[1].Size = 6;
            vSqlParams[1].Value = parOrdTyp.Trim();

            vSqlParams[2] = new SqlParameter();
            vSqlParams[2].ParameterName = "@ORDID";
            vSqlParams[2].SqlDbType = SqlDbType.VarChar;
            vSqlParams[2].Size = 20;
            vSqlParams[2].Value = parOrdId.Trim();

            vSqlParams[3] = new SqlParameter();
            vSqlParams[3].ParameterName = "@UPDDAT";
            vSqlParams[3].SqlDbType = SqlDbType.DateTime;
            // All lines updated by this statement receive the same local timestamp, taken when the
            // SqlParam is built.
            vSqlParams[3].Value = System.DateTime.Now;

            vSqlParams[4] = new SqlParameter();
            vSqlParams[4].ParameterName = "@EXPDAT";
            vSqlParams[4].SqlDbType = SqlDbType.DateTime;
            vSqlParams[4].Value = parExpDate;

            vSqlParams[5] = new SqlParameter();
            vSqlParams[5].ParameterName = "@PRODDAT";
            vSqlParams[5].SqlDbType = SqlDbType.DateTime;
            vSqlParams[5].Value = parProdDate;

            vSqlParams[6] = new SqlParameter();
            vSqlParams[6].ParameterName = "@COMPANY";
            vSqlParams[6].SqlDbType = SqlDbType.VarChar;
            vSqlParams[6].Size = 10;
            vSqlParams[6].Value = parCompany.Trim();

            vSqlParams[7] = new SqlParameter();
            vSqlParams[7].ParameterName = "@USERFLD2";
            vSqlParams[7].SqlDbType = SqlDbType.VarChar;
            vSqlParams[7].Size = 20;
            vSqlParams[7].Value = parLineFormat.Trim();

            vSqlParams[8] = new SqlParameter();
            vSqlParams[8].ParameterName = "@LOTNO";
            vSqlParams[8].SqlDbType = SqlDbType.VarChar;
            vSqlParams[8].Size = 20;
            vSqlParams[8].Value = parLotno.Trim();

            vSqlParams[9] = new SqlParameter();
            vSqlParams[9].ParameterName = "@TERPID";
            vSqlParams[9].SqlDbType = SqlDbType.VarChar;
            vSqlParams[9].Size = 20;
            // TERPID is filled from the expiry-date format argument here, not from a TERP id
            // value. Callers reading TERPID after this update get that format string.
            vSqlParams[9].Value = parExpdatFormat.Trim();

            vSqlParams[10] = new SqlParameter();
            vSqlParams[10].ParameterName = "@PRODSCH";
            vSqlParams[10].SqlDbType = SqlDbType.VarChar;
            vSqlParams[10].Size = 20;
            // PRODSCH is filled from the customer code argument. This is the same column that the
            // full-row update fills from parProdSch.
            vSqlParams[10].Value = parCustomerCode.Trim();

            vSqlParams[11] = new SqlParameter();
            vSqlParams[11].ParameterName = "@USERFLD4";
            vSqlParams[11].SqlDbType = SqlDbType.VarChar;
            vSqlParams[11].Size = 20;
            vSqlParams[11].Value = parExpdat2DFormat.Trim();

            vSqlParam.SetSqlCustParameter(vSqlParams);
            return vSqlParam;
        }

        /// <summary>
        /// Updates one line's completed quantity and its update stamp. A null or empty parQtyCmp
        /// leaves QTYCMP untouched, so the call then only refreshes UPDDAT.
        /// </summary>
        public static SqlParam UpdateFDCWORDT(
                                              string parPlantId,
                                              string parOrdId,
                                              string parOrdTyp,
                                              string parOrdLine,
                                              string parQtyCmp)
        {
            SqlParam vSqlParam = new SqlParam();

            vSqlParam.SqlString = "UPDATE FDCWORDT SET UPDDAT = @UPDDAT ";
            // The QTYCMP clause is appended only for a non-empty value. A whitespace-only string
            // still counts as non-empty and reaches the decimal parse below, where "  " trims to
            // "" and throws FormatException.
            if (!string.IsNullOrEmpty(parQtyCmp))
                vSqlParam.SqlString += ", QTYCMP = @QTYCMP ";

            // The leading space keeps the WHERE keyword separated from the SET list in both
            // branches of the condition above.
            vSqlParam.SqlString += " WHERE PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID ";

            // Six parameters are always created, including @QTYCMP, even when the statement text
            // does not reference it.
            SqlParameter[] vSqlParams = new SqlParameter[6];

            vSqlParams[0] = new SqlParameter();
            vSqlParams[0].ParameterName = "@PNTID";
            vSqlParams[0].SqlDbType = SqlDbType.VarChar;
            vSqlParams[0].Size = 6;
            vSqlParams[0].Value = parPlantId.Trim();

            vSqlParams[1] = new SqlParameter();
            vSqlParams[1].ParameterName = "@ORDTYP";
            vSqlParams[1].SqlDbType = SqlDbType.VarChar;
            vSqlParams[1].Size = 6;
            vSqlParams[1].Value = parOrdTyp.Trim();

            vSqlParams[2] = new SqlParameter();
            vSqlParams[2].ParameterName = "@ORDID";
            vSqlParams[2].SqlDbType = SqlDbType.VarChar;
            vSqlParams[2].Size = 20;
            vSqlParams[2].Value = parOrdId.Trim();

            vSqlParams[3] = new SqlParameter();
            vSqlParams[3].ParameterName = "@LINID";
            vSqlParams[3].SqlDbType = SqlDbType.VarChar;
            vSqlParams[3].Size = 6;
            vSqlParams[3].Value = parOrdLine.Trim();

            vSqlParams[4] = new SqlParameter();
            vSqlParams[4].ParameterName = "@UPDDAT";
            vSqlParams[4].SqlDbType = SqlDbType.DateTime;
            vSqlParams[4].Value = System.DateTime.Now;

            vSqlParams[5] = new SqlParameter();
            vSqlParams[5].ParameterName = "@QTYCMP";
            vSqlParams[5].SqlDbType = SqlDbType.Decimal;
            // The empty case yields a decimal 0, because the conditional expression takes the
            // decimal type of its other branch. Otherwise, for example, "15.5" becomes 15.5. The
            // zero only fills the parameter; the SQL does not use it when the QTYCMP clause was
            // skipped.
            vSqlParams[5].Value = string.IsNullOrEmpty(parQtyCmp) ? 0 : Convert.ToDecimal(parQtyCmp.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            vSqlParam.SetSqlCustParameter(vSqlParams);
            return vSqlParam;
        }

        /// <summary>
        /// Sends two UPDATE statements as one batch. The first sets a line's QTYORD and QTYSTR to
        /// the total QTYASK of its FDCWORDT_SUP rows. The second sets the order header's QTYORD in
        /// FDCWORHD to the total QTYORD of all the order's lines. Statements in a batch run in
        /// sequence, so the header total already includes the line value just written.
        /// </summary>
        public static SqlParam UpdateFDCWORDT_HD_Prices(
                                             string parPlantId,
                                             string parOrdId,
                                             string parOrdTyp,
                                             string parOrdLine)
        {
            // Scalar subquery summing the requested quantities of one line's FDCWORDT_SUP rows.
            // SUM over no rows yields NULL in SQL, so a line without FDCWORDT_SUP rows gets NULL
            // quantities rather than 0.
            string vWhereClause = " (SELECT SUM(QTYASK) FROM FDCWORDT_SUP WHERE PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID) ";
            // Scalar subquery summing QTYORD over every line of the order, matched without LINID.
            // For example, lines holding 10 and 5 give a header QTYORD of 15.
            string vWhereClauseHD = " (SELECT SUM(QTYORD) FROM FDCWORDT WHERE PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID) ";

            SqlParam vSqlParam = new SqlParam();

            // {0} appears twice, so the same subquery is pasted into both QTYORD and QTYSTR,
            // making them equal. For example, FDCWORDT_SUP quantities 4 and 6 set both to 10.
            vSqlParam.SqlString = string.Format("UPDATE FDCWORDT SET UPDDAT = @UPDDAT, QTYORD = {0}, QTYSTR = {0} ", vWhereClause);
            // The trailing semicolon ends the line statement before the header statement is
            // appended to the same string.
            vSqlParam.SqlString += " WHERE PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID; ";
            // The header statement is left without a WHERE clause at this point. The clause is
            // appended further down, and the string is only a complete batch after that.
            vSqlParam.SqlString += string.Format("UPDATE FDCWORHD SET UPDDAT = @UPDDAT, QTYORD = {0} ", vWhereClauseHD);

            // Parameters are collected in a list and copied into an array afterwards. The same
            // five names serve both statements, so @PNTID, @ORDTYP, @ORDID and @UPDDAT carry
            // identical values for line and header.
            ArrayList alParams = new ArrayList();

            alParams.Add(new SqlParameter() { ParameterName = "@PNTID", SqlDbType = System.Data.SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() });
            alParams.Add(new SqlParameter() { ParameterName = "@ORDTYP", SqlDbType = System.Data.SqlDbType.VarChar, Size = 6, Value = parOrdTyp.Trim() });
            alParams.Add(new SqlParameter() { ParameterName = "@ORDID", SqlDbType = System.Data.SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() });
            // @LINID here is declared with size 20. The other methods in this class use 6 for the
            // same column.
            alParams.Add(new SqlParameter() { ParameterName = "@LINID", SqlDbType = System.Data.SqlDbType.VarChar, Size = 20, Value = parOrdLine.Trim() });
            // The line and the header receive the same timestamp, because one @UPDDAT parameter
            // feeds both statements.
            alParams.Add(new SqlParameter() { ParameterName = "@UPDDAT", SqlDbType = System.Data.SqlDbType.DateTime, Value = System.DateTime.Now });

            // Completes the header UPDATE, limiting it to the one FDCWORHD row of this order. Any
            // further SQL appended after this point would follow the WHERE clause.
            vSqlParam.SqlString += " WHERE PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID ";

            // The array is sized from the list count, so adding a parameter to the list needs no
            // size change here.
            SqlParameter[] sqlParams = new SqlParameter[alParams.Count];

            int i = 0;
            // Copies the parameters in the order they were added. Each element is cast to
            // SqlParameter by the foreach, so every list entry must be one.
            foreach (SqlParameter sqlParam in alParams)
            {
                sqlParams[i] = sqlParam;

                i++;
            }

            // Both statements travel in a single SqlParam, so whatever executes it runs line and
            // header updates together in one batch.
            vSqlParam.SetSqlCustParameter(sqlParams);
            return vSqlParam;
        }
    }
}
