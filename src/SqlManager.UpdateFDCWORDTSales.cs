/*
 * Builds one parameterized UPDATE of a FDCWORDT row and returns it as a SqlParam without running
 * it. The row is identified by plant, order type, order ID and line ID. Every text argument is
 * trimmed and bound with a fixed SQL type and size, numeric text is parsed with the invariant
 * culture, and UPDDAT is stamped from the local clock. Several arguments land in columns whose
 * names differ from their own, so the parameter names decide which column each value reaches, not
 * the argument names. The array is attached through SetSqlCustParameter once all thirty entries
 * are filled.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Everything related to the database
    /// </summary>
    public partial class SqlManager
    {
        /// <summary>
        /// Overwrites the descriptive, quantity, date and routing columns of one order line. There
        /// are no optional clauses, so every argument is required and every column is written even
        /// if its value is unchanged. The four-part WHERE key limits the update to rows sharing
        /// that plant, order type, order ID and line.
        /// </summary>
        public static SqlParam UpdateFDCWORDT_Sales(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parMatid, string parMatnam, string parMatTyp, string parEpcTyp, string parMacGrp, string parMacId, string parProdId, string parLotNo, string parOrdQty, string parQtyStr, string parQtyUom, DateTime parExpDate, string parStaid, string parNbrEmp, string parTerpId, string parProdSch, string parCompany, DateTime parProdDate, string parR3OrdTyp, string parR3UOM, string parOrigine, string parPackQty, String parPackUom, string parPoNumber, string parGroupNumber)
        {
            // Content of the request
            SqlParam mySqlParam = new SqlParam();
            // The SET order does not have to match the array order below, because the @-names tie
            // each value to its column. The trailing comma here is completed by the USERFLD3 text
            // appended on the next line.
            mySqlParam.SqlString = "UPDATE  FDCWORDT SET MATID = @MATID ,MATNAM = @MATNAM,MATTYP = @MATTYP,KEYVAL = @KEYVAL, MACGRP = @MACGRP ,MACID = @MACID,PRODID = @PRODID,LOTNO = @LOTNO,QTYORD = @QTYORD,QTYSTR = @QTYSTR,QTYUOM = @QTYUOM,EXPDAT = @EXPDAT,STAID = @STAID , NBREMP = @NBREMP, TERPID = @TERPID, PRODSCH = @PRODSCH, COMPANY = @COMPANY, PRODDAT = @PRODDAT, OPNAM = @OPNAM, USERFLD1 = @USERFLD1, UPDLOG = @UPDLOG, PACKQTY = @PACKQTY, PACKUOM = @PACKUOM, UPDDAT = @UPDDAT,";
            mySqlParam.SqlString += "USERFLD3 = @USERFLD3, USERFLD4 = @USERFLD4";
            mySqlParam.SqlString += " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and linid = @LINID ";
            // Thirty parameters: four key values plus the twenty-six SET columns, with each name
            // appearing exactly once.
            SqlParameter[] mySqlParMessage = new SqlParameter[30];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@PNTID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 6;
            mySqlParMessage[0].Value = parPlantId.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@ORDTYP";
            mySqlParMessage[1].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[1].Size = 6;
            mySqlParMessage[1].Value = parOrdTyp.Trim();
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@ORDID";
            mySqlParMessage[2].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[2].Size = 20;
            mySqlParMessage[2].Value = parOrdId.Trim();
            mySqlParMessage[3] = new SqlParameter();
            mySqlParMessage[3].ParameterName = "@LINID";
            mySqlParMessage[3].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[3].Size = 6;
            mySqlParMessage[3].Value = parOrdLine.Trim();
            mySqlParMessage[4] = new SqlParameter();
            mySqlParMessage[4].ParameterName = "@MATID";
            mySqlParMessage[4].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[4].Size = 20;
            mySqlParMessage[4].Value = parMatid.Trim();
            mySqlParMessage[5] = new SqlParameter();
            mySqlParMessage[5].ParameterName = "@MATNAM";
            // NVarChar lets the material name carry non-Latin characters, unlike the VarChar codes
            // around it.
            mySqlParMessage[5].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[5].Size = 40;
            mySqlParMessage[5].Value = parMatnam.Trim();
            mySqlParMessage[6] = new SqlParameter();
            mySqlParMessage[6].ParameterName = "@MATTYP";
            mySqlParMessage[6].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[6].Size = 10;
            mySqlParMessage[6].Value = parMatTyp.Trim();
            mySqlParMessage[7] = new SqlParameter();
            mySqlParMessage[7].ParameterName = "@MACGRP";
            mySqlParMessage[7].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[7].Size = 20;
            mySqlParMessage[7].Value = parMacGrp.Trim();
            mySqlParMessage[8] = new SqlParameter();
            mySqlParMessage[8].ParameterName = "@MACID";
            mySqlParMessage[8].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[8].Size = 20;
            mySqlParMessage[8].Value = parMacId.Trim();
            mySqlParMessage[9] = new SqlParameter();
            mySqlParMessage[9].ParameterName = "@PRODID";
            mySqlParMessage[9].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[9].Size = 20;
            mySqlParMessage[9].Value = parProdId.Trim();
            mySqlParMessage[10] = new SqlParameter();
            mySqlParMessage[10].ParameterName = "@LOTNO";
            mySqlParMessage[10].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[10].Size = 20;
            mySqlParMessage[10].Value = parLotNo.Trim();
            mySqlParMessage[11] = new SqlParameter();
            mySqlParMessage[11].ParameterName = "@QTYORD";
            mySqlParMessage[11].SqlDbType = SqlDbType.Decimal;
            // Parsing uses the invariant culture, so '.' is the decimal point: "12.5" gives 12.5.
            // In "12,5" the ',' is read as a thousands separator, giving 125. NBREMP, QTYSTR and
            // PACKQTY are parsed the same way.
            mySqlParMessage[11].Value = Convert.ToDecimal(parOrdQty.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[12] = new SqlParameter();
            mySqlParMessage[12].ParameterName = "@QTYUOM";
            mySqlParMessage[12].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[12].Size = 6;
            mySqlParMessage[12].Value = parQtyUom.Trim();
            mySqlParMessage[13] = new SqlParameter();
            mySqlParMessage[13].ParameterName = "@EXPDAT";
            mySqlParMessage[13].SqlDbType = SqlDbType.DateTime;
            // The DateTime is bound as given, with no time-zone conversion. SqlDbType.DateTime
            // only holds dates from 1753 onward, so DateTime.MinValue is rejected when the command
            // runs.
            mySqlParMessage[13].Value = parExpDate;
            mySqlParMessage[14] = new SqlParameter();
            mySqlParMessage[14].ParameterName = "@STAID";
            mySqlParMessage[14].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[14].Size = 10;
            mySqlParMessage[14].Value = parStaid.Trim();
            mySqlParMessage[15] = new SqlParameter();
            mySqlParMessage[15].ParameterName = "@UPDDAT";
            mySqlParMessage[15].SqlDbType = SqlDbType.DateTime;
            // UPDDAT takes the local clock when this method builds the parameter, not when the
            // command executes. A SqlParam held for a while before running therefore carries the
            // earlier time.
            mySqlParMessage[15].Value = DateTime.Now;
            mySqlParMessage[16] = new SqlParameter();
            mySqlParMessage[16].ParameterName = "@KEYVAL";
            mySqlParMessage[16].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[16].Size = 10;
            // The EPC type argument is written to the KEYVAL column.
            mySqlParMessage[16].Value = parEpcTyp.Trim();
            mySqlParMessage[17] = new SqlParameter();
            mySqlParMessage[17].ParameterName = "@NBREMP";
            mySqlParMessage[17].SqlDbType = SqlDbType.Decimal;
            mySqlParMessage[17].Value = Convert.ToDecimal(parNbrEmp.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[18] = new SqlParameter();
            mySqlParMessage[18].ParameterName = "@QTYSTR";
            mySqlParMessage[18].SqlDbType = SqlDbType.Decimal;
            mySqlParMessage[18].Value = Convert.ToDecimal(parQtyStr.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[19] = new SqlParameter();
            mySqlParMessage[19].ParameterName = "@TERPID";
            mySqlParMessage[19].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[19].Size = 20;
            mySqlParMessage[19].Value = parTerpId.Trim();
            mySqlParMessage[20] = new SqlParameter();
            mySqlParMessage[20].ParameterName = "@PRODSCH";
            mySqlParMessage[20].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[20].Size = 20;
            mySqlParMessage[20].Value = parProdSch.Trim();
            mySqlParMessage[21] = new SqlParameter();
            mySqlParMessage[21].ParameterName = "@COMPANY";
            mySqlParMessage[21].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[21].Size = 10;
            mySqlParMessage[21].Value = parCompany.Trim();
            mySqlParMessage[22] = new SqlParameter();
            mySqlParMessage[22].ParameterName = "@PRODDAT";
            mySqlParMessage[22].SqlDbType = SqlDbType.DateTime;
            mySqlParMessage[22].Value = parProdDate;
            mySqlParMessage[23] = new SqlParameter();
            mySqlParMessage[23].ParameterName = "@OPNAM";
            mySqlParMessage[23].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[23].Size = 40;
            // The R3 order type goes to OPNAM, and the next parameter puts the R3 unit of measure
            // in USERFLD1.
            mySqlParMessage[23].Value = parR3OrdTyp.Trim();
            mySqlParMessage[24] = new SqlParameter();
            mySqlParMessage[24].ParameterName = "@USERFLD1";
            mySqlParMessage[24].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[24].Size = 20;
            mySqlParMessage[24].Value = parR3UOM.Trim();
            mySqlParMessage[25] = new SqlParameter();
            mySqlParMessage[25].ParameterName = "@UPDLOG";
            mySqlParMessage[25].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[25].Size = 20;
            // The origin text is recorded in UPDLOG, next to the UPDDAT timestamp.
            mySqlParMessage[25].Value = parOrigine.Trim();
            mySqlParMessage[26] = new SqlParameter();
            mySqlParMessage[26].ParameterName = "@PACKUOM";
            mySqlParMessage[26].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[26].Size = 6;
            mySqlParMessage[26].Value = parPackUom.Trim();
            mySqlParMessage[27] = new SqlParameter();
            mySqlParMessage[27].ParameterName = "@PACKQTY";
            mySqlParMessage[27].SqlDbType = SqlDbType.Decimal;
            mySqlParMessage[27].Value = Convert.ToDecimal(parPackQty.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[28] = new SqlParameter();
            mySqlParMessage[28].ParameterName = "@USERFLD3";
            mySqlParMessage[28].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[28].Size = 20;
            // The PO number and group number are stored in USERFLD3 and USERFLD4, each capped at
            // 20 characters.
            mySqlParMessage[28].Value = parPoNumber.Trim();
            mySqlParMessage[29] = new SqlParameter();
            mySqlParMessage[29].ParameterName = "@USERFLD4";
            mySqlParMessage[29].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[29].Size = 20;
            mySqlParMessage[29].Value = parGroupNumber.Trim();
            // Called only after the SQL text is final and every slot of the array has been set, so
            // the returned SqlParam is complete.
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }
    }
}
