/*
 * Builds parameterized SQL for option, bill-of-material, order-field, serial-number and
 * order-header tables, runs it, and maps result rows into model objects. The static builders only
 * package SQL text and parameters into a SqlParam. The instance methods execute through
 * ExecuteQuery or ExecuteNonQuery, either on this instance or on a passed-in SqlManager, and can
 * use a caller transaction. Failed results become exceptions, except in ProcInsertARCOPTIONS,
 * which reports "OK" or the error text as its return value. Row mapping finds each column by name,
 * so a result lacking a named column makes IndexOf return -1 and the ItemArray access throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// This class is created for create a SQL Command quickly to allow the developer can execute sql commands easily 
    /// and standardize the command and parameter creation steps. 
    /// </summary>
    public partial class SqlManager : IDisposable
    {
        public static SqlParam GetWDCBOMDTEx(string parPntid, string parProdid, string parMatid)
        {
            var tempResult = new SqlParam();

            // A list is used because the parameter count varies from one to three, depending on
            // which optional filters apply.
            var parameters = new List<SqlParameter>();

            var tempSqlStr = "SELECT * FROM WDCBOMDT WHERE PNTID = @parPntid";

            parameters.Add(new SqlParameter { ParameterName = "@parPntid", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPntid });

            // Each filter clause is appended to the text and its parameter is added in the same
            // branch, so the placeholders in the text always match the parameters that are
            // supplied.
            if (!string.IsNullOrEmpty(parProdid))
            {
                tempSqlStr += " AND PRODID = @parProdid";
                parameters.Add(new SqlParameter { ParameterName = "@parProdid", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parProdid });
            }

            if (!string.IsNullOrEmpty(parMatid))
            {
                tempSqlStr += " AND MATID = @parMatid ";
                parameters.Add(new SqlParameter { ParameterName = "@parMatid", SqlDbType = SqlDbType.VarChar, Size = 40, Value = parMatid });
            }

            tempResult.SqlString = tempSqlStr;
            tempResult.SetSqlCustParameter(parameters.ToArray());

            return tempResult;
        }

        /// <summary>
        /// Builds an exact-match WDCBOMHDTM lookup on all three keys, with no optional filters,
        /// unlike GetWDCBOMDTEx. It is not executed here.
        /// </summary>
        public static SqlParam GetWDCBOMHDTM(string parPntid, string parProdid, string parMatid)
        {
            var tempResult = new SqlParam();

            // The array is fixed at three because the text always names exactly three
            // placeholders. The array order (plant, product, material) differs from the order in
            // the text, which does not matter because SqlClient binds parameters by name.
            var parameters = new SqlParameter[3];

            var tempSqlStr = " SELECT * FROM WDCBOMHDTM WHERE PNTID = @parPntid AND MATID = @parMatid AND PRODID = @parProdid";

            parameters[0] = new SqlParameter();
            parameters[0].ParameterName = "@parPntid";
            parameters[0].SqlDbType = SqlDbType.VarChar;
            parameters[0].Size = 6;
            parameters[0].Value = parPntid;

            parameters[1] = new SqlParameter();
            parameters[1].ParameterName = "@parProdid";
            parameters[1].SqlDbType = SqlDbType.VarChar;
            parameters[1].Size = 20;
            parameters[1].Value = parProdid;

            parameters[2] = new SqlParameter();
            parameters[2].ParameterName = "@parMatid";
            parameters[2].SqlDbType = SqlDbType.VarChar;
            parameters[2].Size = 40;
            parameters[2].Value = parMatid;

            tempResult.SqlString = tempSqlStr;
            tempResult.SetSqlCustParameter(parameters);

            return tempResult;
        }

        /// <summary>
        /// Reads one option value for a plant and key from ARCOPTIONS. It returns the trimmed
        /// STRVAL of the first row, or an empty string when no row matches. A DBNull value also
        /// yields an empty string, because DBNull.ToString() returns "".
        /// </summary>
        public string GETARCOPTIONSByKEY(string parPntid, string parStrKey)
        {
            try
            {
                string mySQLStr = "SELECT STRVAL FROM ARCOPTIONS WHERE PNTID = @parPntid AND STRKEY = @parStrKey";
                var lParams = new List<SqlParameter>();
                SqlQueryResult sqlResult = null;
                lParams.Add(new SqlParameter { ParameterName = "@parPntid", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPntid });
                lParams.Add(new SqlParameter { ParameterName = "@parStrKey", SqlDbType = SqlDbType.VarChar, Size = 50, Value = parStrKey });
                // Runs on this instance's own connection with no transaction, so it does not see
                // uncommitted changes made inside a caller's transaction.
                sqlResult = this.ExecuteQuery(mySQLStr, lParams.ToArray(), null);

                // A failed query throws inside the try, and the catch below wraps it again. A
                // query failure therefore surfaces as "GetArcOptionValue Error GetArcOptionValue
                // Error " followed by the short message, with the prefix appearing twice.
                if (!sqlResult.IsSuccess)
                    throw new Exception("GetArcOptionValue Error " + sqlResult.ErrorMessageMini);

                if (sqlResult.Table.Rows.Count > 0)
                {
                    // Only the first row is read. If several rows share the plant and key, the
                    // rest are ignored.
                    return sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("STRVAL")].ToString().Trim();
                }
            }
            catch (Exception e)
            {
                throw new Exception("GetArcOptionValue Error " + e.Message.ToString());
            }

            return string.Empty;
        }

        /// <summary>
        /// Insert ARC options
        /// </summary>
        /// <param name="parPntid"></param>
        /// <param name="parStrKey"></param>
        /// <param name="parStrValue"></param>
        /// <returns></returns>
        public string ProcInsertARCOPTIONS(string parPntid, string parStrKey, string parStrValue)
        {
            // localTransaction marks whether this method owns the transaction and must commit or
            // roll it back itself.
            bool localTransaction = true;
            SqlTransaction trans = null;
            SqlNonQueryResult sqlResult = null;
            try
            {
                // trans is declared null just above, so this call always begins its own
                // transaction, and the commit and rollback below always run.
                if (trans == null)
                    trans = this.BeginNewTransaction();
                else
                    localTransaction = false;

                string mySQLStr = "ProcInsertARCOPTIONS";
                SqlParameter[] param = new SqlParameter[] { new SqlParameter("@PNTID", IsNull(parPntid)), new SqlParameter("@STRKEY", IsNull(parStrKey)), 
                new SqlParameter("@STRVAL", IsNull(parStrValue))};
                // Calls the stored procedure ProcInsertARCOPTIONS rather than inline SQL, so any
                // insert or upsert rules live in the database. The three values pass through
                // IsNull before binding.
                sqlResult = this.ExecuteNonQuery(mySQLStr, param, trans, CommandType.StoredProcedure, 600);
                if (sqlResult == null || !sqlResult.IsSuccess)
                    throw new ArcException(sqlResult.ErrorMessageMini);
                // The commit happens only after a successful result. Any earlier exception skips
                // it and goes to the rollback in the catch.
                if (trans != null && localTransaction)
                    trans.Commit();
            }
            catch (Exception ex)
            {
                if (trans != null && localTransaction) trans.Rollback();
                return ex.Message;
            }
            return "OK";
        }

        
        /// <summary>
        /// Get data from FDCWORFLD
        /// </summary>
        /// <param name="mSQL"></param>
        /// <param name="parPntid"></param>
        /// <param name="parOrdTyp"></param>
        /// <returns></returns>
        public List<Models.FDCWORFLD> GetFDCWORFLD(SqlManager mSQL, string parPntid, string parOrdTyp, SqlTransaction transaction)
        {
            var tempResult = new List<Models.FDCWORFLD>();

            string tempSqlStr = "SELECT * FROM FDCWORFLD WHERE PNTID=@parPntid AND ORDERTYPE=@parOrdTyp ORDER BY ORDERING_NUMBER ASC ";
            var parameters = new List<SqlParameter>();
            // A null plant or order type is sent as an empty string instead of NULL, so the
            // equality test in the query still runs and simply matches rows whose value is empty.
            parameters.Add(new SqlParameter { ParameterName = "@parPntid", SqlDbType = SqlDbType.VarChar, Value = parPntid ?? string.Empty });
            parameters.Add(new SqlParameter { ParameterName = "@parOrdTyp", SqlDbType = SqlDbType.VarChar, Value = parOrdTyp ?? string.Empty });
            var sqlResult = mSQL.ExecuteQuery(tempSqlStr, parameters.ToArray(), transaction);

            if (!sqlResult.IsSuccess)
                throw new Exception("GetFDCWORFLD Error " + sqlResult.ErrorMessageMini);

            if (sqlResult.Table.Rows.Count > 0)
            {
                // Rows are added in query order, so the list keeps ascending ORDERING_NUMBER
                // order.
                for (int j = 0; j < sqlResult.Table.Rows.Count; j++)
                {
                    var tempFDCWORFLD = new Models.FDCWORFLD();
                    // Unlike the other mappers in this class, these string values are not trimmed,
                    // so padding from fixed-width columns is kept.
                    tempFDCWORFLD.PNTID = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("PNTID")].ToString();
                    tempFDCWORFLD.ORDERTYPE = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ORDERTYPE")].ToString();
                    tempFDCWORFLD.FIELDVALUE = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("FIELDVALUE")].ToString();
                    tempFDCWORFLD.FIELDNAME = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("FIELDNAME")].ToString();
                    tempFDCWORFLD.FIELDDESCRIPTION = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("FIELDDESCRIPTION")].ToString();
                    // ISMANDATORY is true only when the column text, lowercased, equals "true".
                    // For example, a bit value true gives "True" and then "true"; a value such as
                    // "1" or "Y" maps to false.
                    tempFDCWORFLD.ISMANDATORY = (sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ISMANDATORY")].ToString().ToLower() == "true");
                    tempFDCWORFLD.CARRECODE_IDENTIFIER = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("CARRECODE_IDENTIFIER")].ToString();
                    // An empty or DBNull ORDERING_NUMBER becomes "" after ToString, and
                    // Convert.ToInt32("") throws FormatException. That exception leaves the method
                    // unhandled and the partial list is discarded.
                    tempFDCWORFLD.ORDERING_NUMBER = Convert.ToInt32(sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ORDERING_NUMBER")].ToString());
                    tempFDCWORFLD.TABLE_MAPPING = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("TABLE_MAPPING")].ToString();
                    tempFDCWORFLD.CHECKCONTROLTYPES = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("CHECKCONTROLTYPES")].ToString();
                    tempFDCWORFLD.COLUMNNAME = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("COLUMNNAME")].ToString();
                    tempFDCWORFLD.FIELDTYPE = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("FIELDTYPE")].ToString();
                    tempFDCWORFLD.FIELDLENGTH = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("FIELDLENGTH")].ToString();
                    tempResult.Add(tempFDCWORFLD);
                }
            }

            return tempResult;
        }

        #region PrivateMethods

        /// <summary>
        /// Insert MESITEMSERNO 
        /// </summary>
        /// <param name="objItem"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private static SqlParam InsertMesItemSerNo(Models.MESITEMSERNO objItem, string tableName)
        {
            var tempResult = new SqlParam();

            // The table name is placed into the text with string.Format because SQL parameters can
            // bind only values, not identifiers. The column list and VALUES list must stay in the
            // same order.
            tempResult.SqlString =
                string.Format("INSERT INTO {0} (ORDID, LINEID, ITEM, SERNO,ITEMTYP,PACKTYP,ITEMMST,SERNOMST,QUANTITY,PRINTED,VERIFIED,VALID,CREDAT) " +
                "VALUES(@ORDID,@LINEID,@ITEM,@SERNO,@ITEMTYP,@PACKTYP,@ITEMMST,@SERNOMST,@QUANTITY,@PRINTED,@VERIFIED,@VALID,getdate());", tableName);

            var parameters = new List<SqlParameter>();

            // Each value is bound through BaseRoutine.CreateSQLParam with a type and size. The
            // sizes declared here (for example 30 for ORDID and 1 for the flags) must stay in step
            // with the target columns.
            parameters.Add(BaseRoutine.CreateSQLParam("@ORDID", SqlDbType.VarChar, 30, objItem.ORDID));
            parameters.Add(BaseRoutine.CreateSQLParam("@LINEID", SqlDbType.VarChar, 50, objItem.LINEID));
            parameters.Add(BaseRoutine.CreateSQLParam("@ITEM", SqlDbType.VarChar, 30, objItem.ITEM));
            parameters.Add(BaseRoutine.CreateSQLParam("@SERNO", SqlDbType.VarChar, 30, objItem.SERNO));
            parameters.Add(BaseRoutine.CreateSQLParam("@ITEMTYP", SqlDbType.VarChar, 10, objItem.ITEMTYP));
            parameters.Add(BaseRoutine.CreateSQLParam("@PACKTYP", SqlDbType.VarChar, 10, objItem.PACKTYP));
            parameters.Add(BaseRoutine.CreateSQLParam("@ITEMMST", SqlDbType.VarChar, 30, objItem.ITEMMST));
            parameters.Add(BaseRoutine.CreateSQLParam("@SERNOMST", SqlDbType.VarChar, 30, objItem.SERNOMST));
            // QUANTITY is the only numeric column and is sent as Decimal. The other eleven
            // parameters are VarChar.
            parameters.Add(BaseRoutine.CreateSQLParam("@QUANTITY", SqlDbType.Decimal, 18, objItem.QUANTITY));
            parameters.Add(BaseRoutine.CreateSQLParam("@PRINTED", SqlDbType.VarChar, 1, objItem.PRINTED));
            parameters.Add(BaseRoutine.CreateSQLParam("@VERIFIED", SqlDbType.VarChar, 1, objItem.VERIFIED));
            parameters.Add(BaseRoutine.CreateSQLParam("@VALID", SqlDbType.VarChar, 1, objItem.VALID));
            tempResult.SetSqlCustParameter(parameters.ToArray());

            return tempResult;
        }

        #endregion

        /// <summary>
        /// Insert MESITEMSERNO
        /// </summary>
        /// <param name="pItemList">List of Product to create barcode item</param>
        /// <param name="mSQL"></param>
        /// <param name="prm_strTableName">Table Name</param>
        public void InsertMESITEMSERNOListToDB(List<Models.MESITEMSERNO> pItemList, SqlManager mSQL, string prm_strTableName, SqlTransaction transaction)
        {
            try
            {
                foreach (Models.MESITEMSERNO objItem in pItemList)
                {
                    // A new SqlParam is built for every item, so parameter objects are never
                    // shared between executions.
                    var tempSqlParam = InsertMesItemSerNo(objItem, prm_strTableName);
                    var sqRresult1 = mSQL.ExecuteNonQuery(tempSqlParam.SqlString, tempSqlParam.GetSqlCustParameter(), transaction);
                    if (!sqRresult1.IsSuccess)
                    {
                        throw new ArcException("Internal error. Insert Error. MesItemSerno for Serno : " + objItem.SERNO);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ArcException(ex.Message);
            }
        }

        /// <summary>
        /// Loads serial-number rows using query text built by GetMESITEMSERNOx from the view
        /// number, order, line, two pack types and printed flag. The query runs through the
        /// supplied SqlManager and transaction. It returns an empty list when no row matches and
        /// throws when the query fails.
        /// </summary>
        public List<Models.MESITEMSERNO> GetMESITEMSERNOList(SqlManager mSQL, string parViewNumber, string parOrder, string parLine,
                        string parPackType1, string parPackType2, string parPrinted, SqlTransaction transaction)
        {
            string tmpStrSQL = GetMESITEMSERNOx(parViewNumber, parOrder, parLine,
                                                parPackType1, parPackType2, parPrinted);
            var tmpMESITEMSERNO = new List<Models.MESITEMSERNO>();

            // The query is executed with a null parameter array, so every filter must already be
            // part of the text returned by GetMESITEMSERNOx.
            var sqlResult = mSQL.ExecuteQuery(tmpStrSQL, null, transaction);

            if (!sqlResult.IsSuccess)
                throw new Exception("GetMESITEMSERNOList Error " + sqlResult.ErrorMessageMini);

            if (sqlResult.Table.Rows.Count > 0)
            {
                for (int j = 0; j < sqlResult.Table.Rows.Count; j++)
                {
                    var tempMESITEMSERNO = new Models.MESITEMSERNO();

                    // String columns are trimmed, while numeric and date columns go through the
                    // BaseRoutine converters. The result also reads columns that the INSERT
                    // builder never writes, such as aPSEFLAG, ROWNUMBER, LINID and the two
                    // AWMSTUTR ids, so the query must return all of them or the lookup by name
                    // fails.
                    tempMESITEMSERNO.ORDID = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ORDID")].ToString().Trim();
                    tempMESITEMSERNO.LINEID = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("LINEID")].ToString().Trim();
                    tempMESITEMSERNO.ITEM = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ITEM")].ToString().Trim();
                    tempMESITEMSERNO.SERNO = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("SERNO")].ToString().Trim();
                    tempMESITEMSERNO.ITEMTYP = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ITEMTYP")].ToString().Trim();
                    tempMESITEMSERNO.PACKTYP = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("PACKTYP")].ToString().Trim();
                    tempMESITEMSERNO.ITEMMST = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ITEMMST")].ToString().Trim();
                    tempMESITEMSERNO.SERNOMST = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("SERNOMST")].ToString().Trim();
                    // QUANTITY is written as Decimal by InsertMesItemSerNo but is read back here
                    // through ConvertToInt.
                    tempMESITEMSERNO.QUANTITY = BaseRoutine.ConvertToInt(sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("QUANTITY")].ToString());
                    tempMESITEMSERNO.PRINTED = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("PRINTED")].ToString().Trim();
                    tempMESITEMSERNO.VERIFIED = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("VERIFIED")].ToString().Trim();
                    tempMESITEMSERNO.VALID = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("VALID")].ToString().Trim();
                    tempMESITEMSERNO.CREDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("CREDAT")].ToString());
                    tempMESITEMSERNO.aPSEFLAG = BaseRoutine.ConvertToChar(sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("aPSEFLAG")].ToString());
                    tempMESITEMSERNO.ROWNUMBER = BaseRoutine.ConvertToInt(sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ROWNUMBER")].ToString());
                    tempMESITEMSERNO.IDMST_AWMSTUTR = BaseRoutine.ConvertToLong(sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("IDMST_AWMSTUTR")].ToString());
                    tempMESITEMSERNO.LINID = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("LINID")].ToString().Trim();
                    tempMESITEMSERNO.LINID_PROD = sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("LINID_PROD")].ToString().Trim();
                    tempMESITEMSERNO.ID_AWMSTUTR = BaseRoutine.ConvertToLong(sqlResult.Table.Rows[j].ItemArray[sqlResult.Table.Columns.IndexOf("ID_AWMSTUTR")].ToString());

                    tmpMESITEMSERNO.Add(tempMESITEMSERNO);
                }
            }
            return tmpMESITEMSERNO;
        }

        /// <summary>
        /// Get FDCWORHD from Database
        /// </summary>           
        /// <param name="parPntID">Plant Id</param>
        /// <param name="parOrdID">Order Number</param>
        /// <param name="parOrdTyp">Order Type</param>
        /// <returns></returns>
        public Models.FDCWORHD GetFDCWORHD(SqlManager mSQL, string parPntID, string parOrdID, string parOrdTyp, SqlTransaction transaction)
        {
            Models.FDCWORHD tmpFDCWORHD = new Models.FDCWORHD();
            // The query text and parameters come from the static builder GetFDCWORHDEx, following
            // the same SqlParam pattern as the BOM builders above.
            SqlParam tempSqlParam = SqlManager.GetFDCWORHDEx(parPntID, parOrdID, parOrdTyp);

            var sqlResult = mSQL.ExecuteQuery(tempSqlParam.SqlString, tempSqlParam.GetSqlCustParameter(), transaction);

            if (!sqlResult.IsSuccess)
                throw new Exception("GetFDCWORHDEx Error " + sqlResult.ErrorMessageMini);

            // Only the first row is mapped. If more than one header matches, the extra rows are
            // ignored.
            if (sqlResult.Table.Rows.Count > 0)
            {
                tmpFDCWORHD.PNTID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("PNTID")].ToString().Trim();
                tmpFDCWORHD.ORDTYP = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ORDTYP")].ToString().Trim();
                tmpFDCWORHD.ORDID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ORDID")].ToString().Trim();
                tmpFDCWORHD.MATID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("MATID")].ToString().Trim();
                // Quantities, durations and the split count go through ConvertToDecimal, and every
                // date column goes through ConvertToDateTime. The plain text columns are trimmed.
                tmpFDCWORHD.QTYORD = BaseRoutine.ConvertToDecimal(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("QTYORD")].ToString().Trim());
                tmpFDCWORHD.QTYCMP = BaseRoutine.ConvertToDecimal(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("QTYCMP")].ToString().Trim());
                tmpFDCWORHD.QTYUOM = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("QTYUOM")].ToString().Trim();
                tmpFDCWORHD.MACORD = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("MACORD")].ToString().Trim();
                tmpFDCWORHD.ORDCAT = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ORDCAT")].ToString().Trim();
                tmpFDCWORHD.ORDLEAD = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ORDLEAD")].ToString().Trim();
                tmpFDCWORHD.ORDNAM = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ORDNAM")].ToString().Trim();
                tmpFDCWORHD.MATNAM = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("MATNAM")].ToString().Trim();
                tmpFDCWORHD.MATTYP = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("MATTYP")].ToString().Trim();
                tmpFDCWORHD.SLORID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("SLORID")].ToString().Trim();
                tmpFDCWORHD.SLORLN = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("SLORLN")].ToString().Trim();
                tmpFDCWORHD.STKIND = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("STKIND")].ToString().Trim();
                tmpFDCWORHD.REVLVL = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("REVLVL")].ToString().Trim();
                tmpFDCWORHD.PROID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("PROID")].ToString().Trim();
                tmpFDCWORHD.NICNAM = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("NICNAM")].ToString().Trim();
                tmpFDCWORHD.BATID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("BATID")].ToString().Trim();
                tmpFDCWORHD.SLCID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("SLCID")].ToString().Trim();
                tmpFDCWORHD.NXTWORID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("NXTWORID")].ToString().Trim();
                tmpFDCWORHD.NXTOPID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("NXTOPID")].ToString().Trim();
                tmpFDCWORHD.DURDAY = BaseRoutine.ConvertToDecimal(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("DURDAY")].ToString().Trim());
                tmpFDCWORHD.DURTIM = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("DURTIM")].ToString().Trim();
                tmpFDCWORHD.STAID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("STAID")].ToString().Trim();
                tmpFDCWORHD.CREDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("CREDAT")].ToString());
                tmpFDCWORHD.DUEDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("DUEDAT")].ToString());
                tmpFDCWORHD.STRDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("STRDAT")].ToString());
                tmpFDCWORHD.ENDDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ENDDAT")].ToString());
                tmpFDCWORHD.UPDDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("UPDDAT")].ToString());
                tmpFDCWORHD.UPDLOG = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("UPDLOG")].ToString().Trim();
                tmpFDCWORHD.USERFLG1 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLG1")].ToString().Trim();
                tmpFDCWORHD.USERFLG2 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLG2")].ToString().Trim();
                tmpFDCWORHD.USERFLG3 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLG3")].ToString().Trim();
                tmpFDCWORHD.USERFLG4 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLG4")].ToString().Trim();
                tmpFDCWORHD.USERFLD1 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLD1")].ToString().Trim();
                tmpFDCWORHD.USERFLD2 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLD2")].ToString().Trim();
                tmpFDCWORHD.USERFLD3 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLD3")].ToString().Trim();
                tmpFDCWORHD.USERFLD4 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("USERFLD4")].ToString().Trim();
                tmpFDCWORHD.CNTSPLIT = BaseRoutine.ConvertToDecimal(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("CNTSPLIT")].ToString().Trim());
                tmpFDCWORHD.ADDR1 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ADDR1")].ToString().Trim();
                tmpFDCWORHD.ADDR2 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ADDR2")].ToString().Trim();
                tmpFDCWORHD.ADDR3 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ADDR3")].ToString().Trim();
                tmpFDCWORHD.ADDR4 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ADDR4")].ToString().Trim();
                tmpFDCWORHD.ADDR5 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ADDR5")].ToString().Trim();
                tmpFDCWORHD.ADDR6 = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ADDR6")].ToString().Trim();
                tmpFDCWORHD.ITSID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ITSID")].ToString().Trim();
                tmpFDCWORHD.ITSDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("ITSDAT")].ToString());
                tmpFDCWORHD.PTSID = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("PTSID")].ToString().Trim();
                tmpFDCWORHD.PTSDAT = BaseRoutine.ConvertToDateTime(sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("PTSDAT")].ToString());
                tmpFDCWORHD.SITELOCATIONPO = sqlResult.Table.Rows[0].ItemArray[sqlResult.Table.Columns.IndexOf("SITELOCATIONPO")].ToString().Trim();
                // The detail lines are loaded with the header's own trimmed PNTID, ORDID and
                // ORDTYP values, not the raw arguments, and use the same SqlManager and
                // transaction. Details are therefore set only when a header row exists.
                tmpFDCWORHD.Details = GetFDCWORDTList(mSQL, tmpFDCWORHD.PNTID, tmpFDCWORHD.ORDID, tmpFDCWORHD.ORDTYP, transaction);
            }
            sqlResult = null;

            return tmpFDCWORHD;
        }
    }
}
