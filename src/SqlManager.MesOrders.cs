/*
 * Writes rows to the MESWORHD, MESWORDT and ADCCOMPANY tables, prepares the shared insert command
 * for the MESITEMSERNO family of tables, and builds DELETE statements keyed by order id and, for
 * the serial-number tables, optionally by line id. The insert methods trim each text argument,
 * convert it with the invariant culture, attach the class's shared _sqlConnection after calling
 * CheckConnection, and run the statement at once. Any exception inside their try block becomes a
 * plain false result. The static delete builders run nothing: they return either SQL text or a
 * SqlParam holding text plus parameters for another part of the class to execute. The Init methods
 * only define _cmdInsMESITEMSERNO with parameter types, so values and a connection must be
 * supplied later, before it is run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        #region ADC MES QUERY
        // ART302 [MESWORHD]
        //-------------------
        public bool InsertMESWORHD(int parSqlTO, string parOrderId, string parLineId, string parProdId, string parProdDesc, string parQtyOrd, string parLotNo, DateTime parExpDate, string parStaid,
                            string parMessage, DateTime parProdDate, string parStaOrd, string parStaDev, string parPntid, string paraPSEflag, string paraPSEimp, string parLineFormat)
        {
            // Starts as success; only the catch below turns it to false, so true means the
            // conversions and ExecuteNonQuery all completed without throwing.
            bool _result = true;
            SqlCommand _cmdInsMESWORHD = null;
            // Holds the command's own timeout while a caller-supplied one is in force; the initial
            // 30 is overwritten before it is ever read.
            int _keepTO = 30;
            try
            {
                // Every value travels as a typed parameter, so quotes inside order ids or
                // descriptions need no escaping here.
                _cmdInsMESWORHD = new SqlCommand("INSERT INTO MESWORHD (ORDID,LINEID,PRODID,PRODDESC,QTYORD,LOTNO,EXPDAT,STAID,MESSAGE,CREDAT,UPDDAT,PRODDAT,STAORD,STADEV,PNTID,aPSEFLAG,aPSEIMP,USERCHA1) " +
                                                                     "VALUES (@ORDID,@LINEID,@PRODID,@PRODDESC,@QTYORD,@LOTNO,@EXPDAT,@STAID,@MESSAGE,@CREDAT,@UPDDAT,@PRODDAT,@STAORD,@STADEV,@PNTID,@aPSEFLAG,@aPSEIMP,@USERCHA1)");
                _cmdInsMESWORHD.CommandType = CommandType.Text;
                _cmdInsMESWORHD.Parameters.Add("@ORDID", SqlDbType.VarChar, 30);
                _cmdInsMESWORHD.Parameters.Add("@LINEID", SqlDbType.VarChar, 10);
                _cmdInsMESWORHD.Parameters.Add("@PRODID", SqlDbType.VarChar, 20);
                _cmdInsMESWORHD.Parameters.Add("@PRODDESC", SqlDbType.VarChar, 50);
                _cmdInsMESWORHD.Parameters.Add("@QTYORD", SqlDbType.Decimal);
                _cmdInsMESWORHD.Parameters.Add("@LOTNO", SqlDbType.VarChar, 20);
                _cmdInsMESWORHD.Parameters.Add("@EXPDAT", SqlDbType.DateTime);
                _cmdInsMESWORHD.Parameters.Add("@STAID", SqlDbType.Int);
                _cmdInsMESWORHD.Parameters.Add("@MESSAGE", SqlDbType.VarChar, 50);
                _cmdInsMESWORHD.Parameters.Add("@CREDAT", SqlDbType.DateTime);
                _cmdInsMESWORHD.Parameters.Add("@UPDDAT", SqlDbType.DateTime);
                _cmdInsMESWORHD.Parameters.Add("@PRODDAT", SqlDbType.DateTime);
                _cmdInsMESWORHD.Parameters.Add("@STAORD", SqlDbType.Int);
                _cmdInsMESWORHD.Parameters.Add("@STADEV", SqlDbType.Int);
                _cmdInsMESWORHD.Parameters.Add("@PNTID", SqlDbType.VarChar, 6);
                _cmdInsMESWORHD.Parameters.Add("@aPSEFLAG", SqlDbType.Char, 1);
                _cmdInsMESWORHD.Parameters.Add("@aPSEIMP", SqlDbType.Char, 1);
                // USERCHA1 is filled from parLineFormat, so the column name does not match the
                // argument name.
                _cmdInsMESWORHD.Parameters.Add("@USERCHA1", SqlDbType.Char, 50);
                // Calling Trim on each argument means a null string throws NullReferenceException
                // before any database work, and the method returns false.
                _cmdInsMESWORHD.Parameters["@ORDID"].Value = Convert.ToString(parOrderId.Trim(), CultureInfo.InvariantCulture);
                // parLineId is the one string not trimmed, so any leading or trailing spaces reach
                // LINEID unchanged.
                _cmdInsMESWORHD.Parameters["@LINEID"].Value = Convert.ToString(parLineId, CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@PRODID"].Value = Convert.ToString(parProdId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@PRODDESC"].Value = Convert.ToString(parProdDesc.Trim(), CultureInfo.InvariantCulture);
                // The quantity must use '.' as the decimal point under the invariant culture:
                // "12.5" becomes 12.5, while text that is not a number throws FormatException and
                // yields false.
                _cmdInsMESWORHD.Parameters["@QTYORD"].Value = Convert.ToDecimal(parQtyOrd.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@LOTNO"].Value = Convert.ToString(parLotNo.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@EXPDAT"].Value = parExpDate;
                // STAID, STAORD and STADEV must be whole numbers after trimming: " 3 " becomes 3,
                // but "3.0" or "" throws FormatException and the row is not written.
                _cmdInsMESWORHD.Parameters["@STAID"].Value = Convert.ToInt32(parStaid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@MESSAGE"].Value = Convert.ToString(parMessage.Trim(), CultureInfo.InvariantCulture);
                // CREDAT and UPDDAT come from two separate reads of local time, so they can differ
                // by a few ticks.
                _cmdInsMESWORHD.Parameters["@CREDAT"].Value = DateTime.Now;
                _cmdInsMESWORHD.Parameters["@UPDDAT"].Value = DateTime.Now;
                _cmdInsMESWORHD.Parameters["@PRODDAT"].Value = parProdDate;
                _cmdInsMESWORHD.Parameters["@STAORD"].Value = Convert.ToInt32(parStaOrd.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@STADEV"].Value = Convert.ToInt32(parStaDev.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@PNTID"].Value = Convert.ToString(parPntid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@aPSEFLAG"].Value = Convert.ToString(paraPSEflag.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@aPSEIMP"].Value = Convert.ToString(paraPSEimp.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORHD.Parameters["@USERCHA1"].Value = Convert.ToString(parLineFormat.Trim(), CultureInfo.InvariantCulture);

                // Conversion errors above are raised before this point, so a bad argument never
                // reaches the connection.
                CheckConnection();
                _cmdInsMESWORHD.Connection = _sqlConnection;
                // A positive parSqlTO replaces the command timeout for this one statement, for
                // example 120 gives the insert 120 seconds; zero or a negative value leaves the
                // command's default in place.
                if (parSqlTO > 0)
                {
                    _keepTO = _cmdInsMESWORHD.CommandTimeout;
                    _cmdInsMESWORHD.CommandTimeout = parSqlTO; // to avoid sqlEx
                }
                // The affected-row count is ignored. A duplicate key, a constraint violation or a
                // timeout throws SqlException, and the catch turns it into false.
                _cmdInsMESWORHD.ExecuteNonQuery();
                // This restore runs only when ExecuteNonQuery returns normally; an exception skips
                // it.
                if (parSqlTO > 0)
                {
                    _cmdInsMESWORHD.CommandTimeout = _keepTO;
                }
            }
            catch
            {
                // Every exception is swallowed without logging, so callers cannot tell a malformed
                // number from a database error.
                _result = false;
            }

            return _result;
        }
        /// <summary>
        /// Returns SQL text only and executes nothing. A null id is treated as empty, and each
        /// single quote is doubled, so O'1 becomes WHERE (MESWORHD.ORDID = 'O''1').
        /// </summary>
        public static string DelMESWORHD_OLD(string parOrderId)
        {
            string sqlCmd = " delete  MESWORHD";
            sqlCmd += " WHERE (MESWORHD.ORDID = '" + (parOrderId ?? string.Empty).Replace("'", "''") + "')";
            return sqlCmd;
        }
        /// <summary>
        /// Builds the parameterized form of the same delete. The id is not trimmed here, unlike in
        /// InsertMESWORHD, so callers must pass it in the same form that was stored.
        /// </summary>
        public static SqlParam DelMESWORHD(string parOrderId)
        {
            SqlParam _sqlParam = new SqlParam();
            string sqlCmd = "DELETE MESWORHD";
            sqlCmd += " WHERE ORDID=@parOrderId";
            SqlParameter[] _pSqlParameter = new SqlParameter[1];
            _pSqlParameter[0] = new SqlParameter();
            _pSqlParameter[0].ParameterName = "@parOrderId";
            _pSqlParameter[0].SqlDbType = SqlDbType.VarChar;
            // Size 30 matches the @ORDID declaration used by the insert methods.
            _pSqlParameter[0].Size = 30;
            _pSqlParameter[0].Value = parOrderId;
            _sqlParam.SqlString = sqlCmd;
            // The text and its single-entry parameter array are handed to SqlParam together, and
            // the caller runs them later.
            _sqlParam.SetSqlCustParameter(_pSqlParameter);
            return _sqlParam;
        }
        // ART320 [ADCCOMPANY]
        //-------------------
        public bool InsertADCCOMPANY(string parPlant, string parCompany, string parKeyval, string parParam1, string parParam2,
                                     string parParam3, string parParam4, string parParam5)
        {
            // Unlike InsertMESWORHD, this method takes no timeout argument, so the command's
            // default timeout applies.
            bool _result = true;
            SqlCommand _cmdInsADCCOMPANY = null;
            try
            {
                _cmdInsADCCOMPANY = new SqlCommand("INSERT INTO ADCCOMPANY (PNTID,COMPANY,KEYVAL,PARAM1,PARAM2,PARAM3,PARAM4,PARAM5) " +
                                                               "VALUES (@PNTID,@COMPANY,@KEYVAL,@PARAM1,@PARAM2,@PARAM3,@PARAM4,@PARAM5)");
                _cmdInsADCCOMPANY.CommandType = CommandType.Text;
                // PNTID receives parPlant; all eight columns are VarChar and none is converted to
                // a number, so the only failures are null arguments and database errors.
                _cmdInsADCCOMPANY.Parameters.Add("@PNTID", SqlDbType.VarChar, 6);
                _cmdInsADCCOMPANY.Parameters.Add("@COMPANY", SqlDbType.VarChar, 20);
                _cmdInsADCCOMPANY.Parameters.Add("@KEYVAL", SqlDbType.VarChar, 20);
                _cmdInsADCCOMPANY.Parameters.Add("@PARAM1", SqlDbType.VarChar, 20);
                _cmdInsADCCOMPANY.Parameters.Add("@PARAM2", SqlDbType.VarChar, 20);
                _cmdInsADCCOMPANY.Parameters.Add("@PARAM3", SqlDbType.VarChar, 20);
                _cmdInsADCCOMPANY.Parameters.Add("@PARAM4", SqlDbType.VarChar, 20);
                _cmdInsADCCOMPANY.Parameters.Add("@PARAM5", SqlDbType.VarChar, 20);
                _cmdInsADCCOMPANY.Parameters["@PNTID"].Value = Convert.ToString(parPlant.Trim(), CultureInfo.InvariantCulture);
                _cmdInsADCCOMPANY.Parameters["@COMPANY"].Value = Convert.ToString(parCompany.Trim(), CultureInfo.InvariantCulture);
                _cmdInsADCCOMPANY.Parameters["@KEYVAL"].Value = Convert.ToString(parKeyval.Trim(), CultureInfo.InvariantCulture);
                _cmdInsADCCOMPANY.Parameters["@PARAM1"].Value = Convert.ToString(parParam1.Trim(), CultureInfo.InvariantCulture);
                _cmdInsADCCOMPANY.Parameters["@PARAM2"].Value = Convert.ToString(parParam2.Trim(), CultureInfo.InvariantCulture);
                _cmdInsADCCOMPANY.Parameters["@PARAM3"].Value = Convert.ToString(parParam3.Trim(), CultureInfo.InvariantCulture);
                _cmdInsADCCOMPANY.Parameters["@PARAM4"].Value = Convert.ToString(parParam4.Trim(), CultureInfo.InvariantCulture);
                _cmdInsADCCOMPANY.Parameters["@PARAM5"].Value = Convert.ToString(parParam5.Trim(), CultureInfo.InvariantCulture);

                CheckConnection();
                _cmdInsADCCOMPANY.Connection = _sqlConnection;
                // Runs at once on the shared connection; the row count is not checked.
                _cmdInsADCCOMPANY.ExecuteNonQuery();

            }
            catch (Exception)
            {
                // Any exception, including NullReferenceException from a null argument, is
                // reported only as false.
                _result = false;
            }

            return _result;
        }

        // ART360 [MESWORDT]
        //-------------------
        public bool InsertMESWORDT(string parOrderId, string parLinid, string parPackType, string parItemType, string parItem, string parSerPrefix, string parSerStr, string parSerStp,
                                      string parFormat, string parSerMode, string parSerStep, string parOverload, string parRandom, string parOrdQty, string parPackQty, string parPackUom)
        {
            // Defaults the four trailing columns: SNLIST "0" (stored as 0), LINEID "", PNTID
            // "0000" and aPSEFLAG "", and then delegates to the full overload.
            return InsertMESWORDT(parOrderId, parLinid, parPackType, parItemType, parItem, parSerPrefix, parSerStr, parSerStp,
                                      parFormat, parSerMode, parSerStep, parOverload, parRandom, parOrdQty, parPackQty, parPackUom, "0"
                                      , "", "0000", "")
                ;
        }
        public bool InsertMESWORDT(string parOrderId, string parLinid, string parPackType, string parItemType, string parItem, string parSerPrefix, string parSerStr, string parSerStp,
                                   string parFormat, string parSerMode, string parSerStep, string parOverload, string parRandom, string parOrdQty, string parPackQty, string parPackUom,
                                   string parSNlist)
        {
            // Same as the shortest overload, but the caller supplies SNLIST, which must still
            // parse as an integer.
            return InsertMESWORDT(parOrderId, parLinid, parPackType, parItemType, parItem, parSerPrefix, parSerStr, parSerStp,
                                   parFormat, parSerMode, parSerStep, parOverload, parRandom, parOrdQty, parPackQty, parPackUom, parSNlist
                                   , "", "0000", "");
        }

        /// <summary>
        /// Inserts one MESWORDT row; the two shorter overloads end here with their default values.
        /// </summary>
        public bool InsertMESWORDT(string parOrderId, string parLinid, string parPackType, string parItemType, string parItem, string parSerPrefix, string parSerStr, string parSerStp,
                                   string parFormat, string parSerMode, string parSerStep, string parOverload, string parRandom, string parOrdQty, string parPackQty, string parPackUom,
                                   string parSNlist, string parLINEID, string parPNTID, string paraPSEFLAG)
        {
            bool _result = true;
            // Built outside the try; creating it from a string does not touch the database, so the
            // try block still covers all parameter and execution work.
            var _cmdInsMESWORDT = new SqlCommand(
                "INSERT INTO MESWORDT (ORDID,LINID,PACKTYP,ITEMTYP,ITEM,PREFIX,SERSTR,SERSTP,FORMAT,SERMODE,STEP,OVERLOAD,RANGEMULT,ORDQTY,PACKQTY,PACKUOM,SNLIST,LINEID,PNTID,aPSEFLAG) " +
                "VALUES (@ORDID,@LINID,@PACKTYP,@ITEMTYP,@ITEM,@PREFIX,@SERSTR,@SERSTP,@FORMAT,@SERMODE,@STEP,@OVERLOAD,@RANGEMULT,@ORDQTY,@PACKQTY,@PACKUOM,@SNLIST,@LINEID,@PNTID,@aPSEFLAG)");
            try
            {
                _cmdInsMESWORDT.CommandType = CommandType.Text;
                _cmdInsMESWORDT.Parameters.Add("@ORDID", SqlDbType.VarChar, 30);
                _cmdInsMESWORDT.Parameters.Add("@LINID", SqlDbType.VarChar, 6);
                _cmdInsMESWORDT.Parameters.Add("@PACKTYP", SqlDbType.VarChar, 10);
                _cmdInsMESWORDT.Parameters.Add("@ITEMTYP", SqlDbType.VarChar, 10);
                _cmdInsMESWORDT.Parameters.Add("@ITEM", SqlDbType.VarChar, 30);
                _cmdInsMESWORDT.Parameters.Add("@PREFIX", SqlDbType.VarChar, 20);
                _cmdInsMESWORDT.Parameters.Add("@SERSTR", SqlDbType.VarChar, 30);
                _cmdInsMESWORDT.Parameters.Add("@SERSTP", SqlDbType.VarChar, 30);
                _cmdInsMESWORDT.Parameters.Add("@FORMAT", SqlDbType.Int);
                _cmdInsMESWORDT.Parameters.Add("@SERMODE", SqlDbType.Int);
                _cmdInsMESWORDT.Parameters.Add("@STEP", SqlDbType.Int);
                _cmdInsMESWORDT.Parameters.Add("@OVERLOAD", SqlDbType.Int);
                // RANGEMULT is filled from parRandom, so the column name does not match the
                // argument name.
                _cmdInsMESWORDT.Parameters.Add("@RANGEMULT", SqlDbType.Int);
                _cmdInsMESWORDT.Parameters.Add("@ORDQTY", SqlDbType.Decimal);
                _cmdInsMESWORDT.Parameters.Add("@PACKQTY", SqlDbType.Decimal);
                _cmdInsMESWORDT.Parameters.Add("@PACKUOM", SqlDbType.VarChar, 6);
                // SNLIST is an integer column even though the argument arrives as text, so values
                // such as "0" or "1" are required.
                _cmdInsMESWORDT.Parameters.Add("@SNLIST", SqlDbType.Int);
                _cmdInsMESWORDT.Parameters.Add("@LINEID", SqlDbType.VarChar, 10);
                _cmdInsMESWORDT.Parameters.Add("@PNTID", SqlDbType.VarChar, 6);
                // aPSEFLAG is VarChar(1) here, while MESWORHD declares it as Char(1).
                _cmdInsMESWORDT.Parameters.Add("@aPSEFLAG", SqlDbType.VarChar, 1);

                _cmdInsMESWORDT.Parameters["@ORDID"].Value = Convert.ToString(parOrderId.Trim(), CultureInfo.InvariantCulture);
                // parLinid is passed without Trim, so its spacing is stored unchanged, whereas
                // LINEID below is trimmed.
                _cmdInsMESWORDT.Parameters["@LINID"].Value = Convert.ToString(parLinid, CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@PACKTYP"].Value = Convert.ToString(parPackType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@ITEMTYP"].Value = Convert.ToString(parItemType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@ITEM"].Value = Convert.ToString(parItem.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@PREFIX"].Value = Convert.ToString(parSerPrefix.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@SERSTR"].Value = Convert.ToString(parSerStr.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@SERSTP"].Value = Convert.ToString(parSerStp.Trim(), CultureInfo.InvariantCulture);
                // Five integer fields must parse under the invariant culture: "2" becomes 2, while
                // "2a" throws FormatException and no row is inserted.
                _cmdInsMESWORDT.Parameters["@FORMAT"].Value = Convert.ToInt32(parFormat.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@SERMODE"].Value = Convert.ToInt32(parSerMode.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@STEP"].Value = Convert.ToInt32(parSerStep.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@OVERLOAD"].Value = Convert.ToInt32(parOverload.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@RANGEMULT"].Value = Convert.ToInt32(parRandom.Trim(), CultureInfo.InvariantCulture);
                // Both quantities parse as decimals with '.' as the separator, for example
                // "24.000" becomes 24.
                _cmdInsMESWORDT.Parameters["@ORDQTY"].Value = Convert.ToDecimal(parOrdQty.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@PACKQTY"].Value = Convert.ToDecimal(parPackQty.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@PACKUOM"].Value = Convert.ToString(parPackUom.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@SNLIST"].Value = Convert.ToInt32(parSNlist.Trim(), CultureInfo.InvariantCulture);

                // An empty LINEID or aPSEFLAG from the shorter overloads is stored as an empty
                // string, not as NULL.
                _cmdInsMESWORDT.Parameters["@LINEID"].Value = Convert.ToString(parLINEID.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@PNTID"].Value = Convert.ToString(parPNTID.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESWORDT.Parameters["@aPSEFLAG"].Value = Convert.ToString(paraPSEFLAG.Trim(), CultureInfo.InvariantCulture);

                // Connection work starts only after every argument has converted successfully.
                CheckConnection();
                _cmdInsMESWORDT.Connection = _sqlConnection;
                _cmdInsMESWORDT.ExecuteNonQuery();

            }
            catch
            {
                // Returns false for conversion, null-argument and SQL failures alike.
                _result = false;
            }

            return _result;
        }
        /// <summary>
        /// Text-only delete for MESWORDT. A null id becomes '' and quotes are doubled, exactly as
        /// in DelMESWORHD_OLD.
        /// </summary>
        public static string DelMESWORDT_OLD(string parOrderId)
        {
            string sqlCmd = " DELETE  MESWORDT";
            sqlCmd += " WHERE (MESWORDT.ORDID = '" + (parOrderId ?? string.Empty).Replace("'", "''") + "')";
            return sqlCmd;
        }
        /// <summary>
        /// Parameterized MESWORDT delete that removes every detail row of the order, with the id in
        /// a VarChar(30) parameter.
        /// </summary>
        public static SqlParam DelMESWORDT(string parOrderId)
        {
            SqlParam _sqlParam = new SqlParam();
            string sqlCmd = "DELETE MESWORDT";
            sqlCmd += " WHERE ORDID=@parOrderId";
            SqlParameter[] _pSqlParameter = new SqlParameter[1];
            _pSqlParameter[0] = new SqlParameter();
            _pSqlParameter[0].ParameterName = "@parOrderId";
            _pSqlParameter[0].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[0].Size = 30;
            _pSqlParameter[0].Value = parOrderId;
            _sqlParam.SqlString = sqlCmd;
            _sqlParam.SetSqlCustParameter(_pSqlParameter);
            return _sqlParam;
        }
        // ART330 [MESITEMSERNO]
        //-----------------------
        public void Init_cmdInsMESITEMSERNO_SIMU()
        {
            // Replaces the shared _cmdInsMESITEMSERNO with a 14-column insert that includes
            // aPSEFLAG. It sets no values and no connection, so a caller must fill all 14
            // parameters and attach a connection before executing, and each call discards the
            // previous command.
            _cmdInsMESITEMSERNO = new SqlCommand("INSERT INTO MESITEMSERNO (ORDID,LINEID,ITEM,SERNO,ITEMTYP,PACKTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,aPSEFLAG,CREDAT) " +
            "VALUES (@ORDID,@LINEID,@ITEM,@SERNO,@ITEMTYP,@PACKTYP,@ITEMMST,@SERNOMST,@QUANTITY,@PRINTED,@VERIFIED,@VALID,@aPSEFLAG,@CREDAT)");
            _cmdInsMESITEMSERNO.CommandType = CommandType.Text;
            _cmdInsMESITEMSERNO.Parameters.Add("@ORDID", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@LINEID", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEM", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@SERNO", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEMTYP", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@PACKTYP", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEMMST", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@SERNOMST", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@QUANTITY", SqlDbType.Decimal);
            _cmdInsMESITEMSERNO.Parameters.Add("@PRINTED", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@VERIFIED", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@VALID", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@aPSEFLAG", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@CREDAT", SqlDbType.DateTime);
        }
        /// <summary>
        /// Appends parViewNumber straight into the table name, not as a parameter: "3" targets
        /// MESITEMSERNO3, and null or "" targets MESITEMSERNO itself.
        /// </summary>
        public void Init_cmdInsMESITEMSERNOx(string parViewNumber)
        {
            _cmdInsMESITEMSERNO = new SqlCommand("INSERT INTO MESITEMSERNO" + parViewNumber + " (ORDID,LINEID,ITEM,SERNO,ITEMTYP,PACKTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,aPSEFLAG,CREDAT) " +
            "VALUES (@ORDID,@LINEID,@ITEM,@SERNO,@ITEMTYP,@PACKTYP,@ITEMMST,@SERNOMST,@QUANTITY,@PRINTED,@VERIFIED,@VALID,@aPSEFLAG,@CREDAT)");
            // The column set matches the SIMU variant, so the same 14 parameter values must be set
            // before execution.
            _cmdInsMESITEMSERNO.CommandType = CommandType.Text;
            _cmdInsMESITEMSERNO.Parameters.Add("@ORDID", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@LINEID", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEM", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@SERNO", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEMTYP", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@PACKTYP", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEMMST", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@SERNOMST", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@QUANTITY", SqlDbType.Decimal);
            _cmdInsMESITEMSERNO.Parameters.Add("@PRINTED", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@VERIFIED", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@VALID", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@aPSEFLAG", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@CREDAT", SqlDbType.DateTime);
        }
        public void Init_cmdInsMESITEMSERNO()
        {
            // This variant has 13 columns and no @aPSEFLAG, so code that sets
            // Parameters["@aPSEFLAG"] after this call throws IndexOutOfRangeException from the
            // name lookup.
            _cmdInsMESITEMSERNO = new SqlCommand("INSERT INTO MESITEMSERNO (ORDID,LINEID,ITEM,SERNO,ITEMTYP,PACKTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT) " +
                                                       "VALUES (@ORDID,@LINEID,@ITEM,@SERNO,@ITEMTYP,@PACKTYP,@ITEMMST,@SERNOMST,@QUANTITY,@PRINTED,@VERIFIED,@VALID,@CREDAT)");
            _cmdInsMESITEMSERNO.CommandType = CommandType.Text;
            _cmdInsMESITEMSERNO.Parameters.Add("@ORDID", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@LINEID", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEM", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@SERNO", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEMTYP", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@PACKTYP", SqlDbType.VarChar, 10);
            _cmdInsMESITEMSERNO.Parameters.Add("@ITEMMST", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@SERNOMST", SqlDbType.VarChar, 30);
            _cmdInsMESITEMSERNO.Parameters.Add("@QUANTITY", SqlDbType.Decimal);
            _cmdInsMESITEMSERNO.Parameters.Add("@PRINTED", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@VERIFIED", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@VALID", SqlDbType.VarChar, 1);
            _cmdInsMESITEMSERNO.Parameters.Add("@CREDAT", SqlDbType.DateTime);
        }
        /// <summary>
        /// Text-only delete for MESITEMSERNO by order id, with a null id treated as empty and
        /// quotes doubled.
        /// </summary>
        public static string DelMESITEMSERNO_OLD(string parOrderId)
        {
            string sqlCmd = " delete  MESITEMSERNO";
            sqlCmd += " WHERE (MESITEMSERNO.ORDID = '" + (parOrderId ?? string.Empty).Replace("'", "''") + "')";
            return sqlCmd;
        }
        /// <summary>
        /// parFile becomes the table name verbatim. When parLineId is null or empty, the line
        /// filter is left out and every row of the order in that table is deleted.
        /// </summary>
        public static SqlParam DelxxITEMSERNO(string parFile, string parOrderId, string parLineId)
        {
            SqlParam _sqlParam = new SqlParam();
            string sqlCmd = "DELETE " + parFile;
            sqlCmd += " WHERE ORDID=@parOrderId";
            // With parLineId "L1", the text becomes DELETE <parFile> WHERE ORDID=@parOrderId AND
            // LINEID=@parLineId.
            if (!string.IsNullOrEmpty(parLineId)) sqlCmd += " AND LINEID=@parLineId";
            // Both parameters are always added, even when the text has no @parLineId placeholder.
            SqlParameter[] _pSqlParameter = new SqlParameter[2];
            _pSqlParameter[0] = new SqlParameter();
            _pSqlParameter[0].ParameterName = "@parOrderId";
            _pSqlParameter[0].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[0].Size = 30;
            _pSqlParameter[0].Value = parOrderId;
            _pSqlParameter[1] = new SqlParameter();
            _pSqlParameter[1].ParameterName = "@parLineId";
            _pSqlParameter[1].SqlDbType = SqlDbType.VarChar;
            // The line-id parameter is sized 50, wider than the VarChar(10) LINEID used by the
            // insert commands.
            _pSqlParameter[1].Size = 50;
            _pSqlParameter[1].Value = parLineId;
            _sqlParam.SqlString = sqlCmd;
            _sqlParam.SetSqlCustParameter(_pSqlParameter);
            return _sqlParam;
        }
        /// <summary>
        /// Same logic as DelxxITEMSERNO with the table fixed to MESITEMSERNO; the parentheses do
        /// not change which rows match.
        /// </summary>
        public static SqlParam DelMESITEMSERNO(string parOrderId, string parLineId)
        {
            SqlParam _sqlParam = new SqlParam();
            string sqlCmd = "DELETE MESITEMSERNO";
            sqlCmd += " WHERE (ORDID=@parOrderId)";
            // An empty line id widens the delete to the whole order, not to no rows.
            if (!string.IsNullOrEmpty(parLineId)) sqlCmd += " AND (LINEID=@parLineId)";
            SqlParameter[] _pSqlParameter = new SqlParameter[2];
            _pSqlParameter[0] = new SqlParameter();
            _pSqlParameter[0].ParameterName = "@parOrderId";
            _pSqlParameter[0].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[0].Size = 30;
            _pSqlParameter[0].Value = parOrderId;
            _pSqlParameter[1] = new SqlParameter();
            _pSqlParameter[1].ParameterName = "@parLineId";
            _pSqlParameter[1].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[1].Size = 50;
            _pSqlParameter[1].Value = parLineId;
            _sqlParam.SqlString = sqlCmd;
            _sqlParam.SetSqlCustParameter(_pSqlParameter);
            return _sqlParam;
        }
        /// <summary>
        /// Deletes from PCEMESITEMSERNO by order id and, when given, line id, with the same
        /// optional filter and two-parameter array as the methods above.
        /// </summary>
        public static SqlParam DelPCEMESITEMSERNO(string parOrderId, string parLineId)
        {
            SqlParam _sqlParam = new SqlParam();
            string sqlCmd = "DELETE PCEMESITEMSERNO";
            sqlCmd += " WHERE ORDID=@parOrderId";
            if (!string.IsNullOrEmpty(parLineId)) sqlCmd += " AND LINEID=@parLineId";
            SqlParameter[] _pSqlParameter = new SqlParameter[2];
            _pSqlParameter[0] = new SqlParameter();
            _pSqlParameter[0].ParameterName = "@parOrderId";
            _pSqlParameter[0].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[0].Size = 30;
            _pSqlParameter[0].Value = parOrderId;
            _pSqlParameter[1] = new SqlParameter();
            _pSqlParameter[1].ParameterName = "@parLineId";
            _pSqlParameter[1].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[1].Size = 50;
            _pSqlParameter[1].Value = parLineId;
            _sqlParam.SqlString = sqlCmd;
            _sqlParam.SetSqlCustParameter(_pSqlParameter);
            return _sqlParam;
        }
        /// <summary>
        /// The table name is PCEMESITEMSERNO followed by parViewNumber, so "2" targets
        /// PCEMESITEMSERNO2 and null targets the base table.
        /// </summary>
        public static SqlParam DelPCEMESITEMSERNOx(string parViewNumber, string parOrderId, string parLineId)
        {
            SqlParam _sqlParam = new SqlParam();
            string sqlCmd = "DELETE PCEMESITEMSERNO" + parViewNumber;
            sqlCmd += " WHERE ORDID=@parOrderId";
            // Omitting the line id removes every row of the order from the chosen numbered table.
            if (!string.IsNullOrEmpty(parLineId)) sqlCmd += " AND LINEID=@parLineId";
            SqlParameter[] _pSqlParameter = new SqlParameter[2];
            _pSqlParameter[0] = new SqlParameter();
            _pSqlParameter[0].ParameterName = "@parOrderId";
            _pSqlParameter[0].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[0].Size = 30;
            _pSqlParameter[0].Value = parOrderId;
            _pSqlParameter[1] = new SqlParameter();
            _pSqlParameter[1].ParameterName = "@parLineId";
            _pSqlParameter[1].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[1].Size = 50;
            _pSqlParameter[1].Value = parLineId;
            _sqlParam.SqlString = sqlCmd;
            _sqlParam.SetSqlCustParameter(_pSqlParameter);
            return _sqlParam;
        }
        /// <summary>
        /// Mirrors DelPCEMESITEMSERNOx for the MESITEMSERNO tables, matching the table that
        /// Init_cmdInsMESITEMSERNOx builds for the same view number.
        /// </summary>
        public static SqlParam DelMESITEMSERNOx(string parViewNumber, string parOrderId, string parLineId)
        {
            SqlParam _sqlParam = new SqlParam();
            string sqlCmd = "DELETE MESITEMSERNO" + parViewNumber;
            sqlCmd += " WHERE ORDID=@parOrderId";
            // The line filter is added only for a non-empty line id; the order filter always
            // applies.
            if (!string.IsNullOrEmpty(parLineId)) sqlCmd += " AND LINEID=@parLineId";
            SqlParameter[] _pSqlParameter = new SqlParameter[2];
            _pSqlParameter[0] = new SqlParameter();
            _pSqlParameter[0].ParameterName = "@parOrderId";
            _pSqlParameter[0].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[0].Size = 30;
            _pSqlParameter[0].Value = parOrderId;
            _pSqlParameter[1] = new SqlParameter();
            _pSqlParameter[1].ParameterName = "@parLineId";
            _pSqlParameter[1].SqlDbType = SqlDbType.VarChar;
            _pSqlParameter[1].Size = 50;
            _pSqlParameter[1].Value = parLineId;
            _sqlParam.SqlString = sqlCmd;
            _sqlParam.SetSqlCustParameter(_pSqlParameter);
            return _sqlParam;
        }


        #endregion
    }
}
