/*
 * Builds and runs SQL for machine-transaction updates, event-history logging and bill-of-materials
 * reads. The two static update builders only return a SqlParam holding the UPDATE text and its
 * parameters, and the caller executes it. OEEEvent runs an event stored procedure, either inside a
 * transaction the caller passes in or inside one it opens, commits and rolls back itself.
 * GetWDCBOMHD loads the header row from the GetWDCBOMHDEx query, then fills its target markets and
 * details. GetWDCBOMHDTM resolves market companies against the list from GetCompanyMahSalerList.
 * GetWDCBOMHDByDetail goes the other way, from detail rows to their header. Every query runs on
 * the SqlManager passed in as mSQL, not necessarily on this instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using EVTAVAN.ARC.Engine.Models;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        #region "UpdateFDCMACTR"

        /// <summary>
        /// Returns an UPDATE that sets only QTYSTR and the update stamp on the FDCMACTR row matched
        /// by all seven key columns; nothing is executed here. Every string argument is trimmed
        /// first, so a null argument throws before the SqlParam is built. If no row matches the
        /// keys, the statement later affects zero rows rather than failing.
        /// </summary>
        public static SqlParam UpdateFDCMACTR_QTYSTR(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, 
                                                     string parQtyStr)
        {
            SqlParam myparam = new SqlParam();
            string strSelect = "UPDATE  FDCMACTR SET QTYSTR = @QTYSTR, UPDDAT = @UPDDAT";
            strSelect += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            myparam.SqlString = strSelect;

            // The array length must equal the number of parameters filled in below. Unassigned
            // slots would be null entries handed to SetSqlCustParameter. Binding is by name, so
            // slot order does not have to follow the order of placeholders in the SQL.
            SqlParameter[] mysqlParamater = new SqlParameter[9];
            mysqlParamater[0] = new SqlParameter();
            mysqlParamater[0].ParameterName = "@PNTID";
            mysqlParamater[0].SqlDbType = SqlDbType.VarChar;
            // For VarChar parameters, Size caps what ADO.NET sends, so a plant id longer than 6
            // characters is cut to 6 rather than rejected. The same applies to every sized VarChar
            // parameter in this file.
            mysqlParamater[0].Size = 6;
            mysqlParamater[0].Value = parPlantId.Trim();

            mysqlParamater[1] = new SqlParameter();
            mysqlParamater[1].ParameterName = "@MACGRP";
            mysqlParamater[1].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[1].Size = 20;
            mysqlParamater[1].Value = parMacgrp.Trim();

            mysqlParamater[2] = new SqlParameter();
            mysqlParamater[2].ParameterName = "@MACID";
            mysqlParamater[2].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[2].Size = 20;
            mysqlParamater[2].Value = parMacid.Trim();

            mysqlParamater[3] = new SqlParameter();
            mysqlParamater[3].ParameterName = "@ORDTYP";
            mysqlParamater[3].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[3].Size = 6;
            mysqlParamater[3].Value = parOrdType.Trim();

            mysqlParamater[4] = new SqlParameter();
            mysqlParamater[4].ParameterName = "@ORDID";
            mysqlParamater[4].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[4].Size = 20;
            mysqlParamater[4].Value = parOrdId.Trim();

            mysqlParamater[5] = new SqlParameter();
            mysqlParamater[5].ParameterName = "@LINID";
            mysqlParamater[5].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[5].Size = 6;
            mysqlParamater[5].Value = parOrdLine.Trim();

            mysqlParamater[6] = new SqlParameter();
            mysqlParamater[6].ParameterName = "@ORDSPLIT";
            mysqlParamater[6].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[6].Size = 24;
            mysqlParamater[6].Value = parOrdSplit.Trim(); ;

            mysqlParamater[7] = new SqlParameter();
            mysqlParamater[7].ParameterName = "@QTYSTR";
            mysqlParamater[7].SqlDbType = SqlDbType.Decimal;
            // The quantity arrives as text and is parsed with the invariant culture, so "12.5"
            // becomes 12.5 whatever the machine's regional settings are. An empty or non-numeric
            // string throws FormatException while the statement is being built.
            mysqlParamater[7].Value = Convert.ToDecimal(parQtyStr.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            mysqlParamater[8] = new SqlParameter();
            mysqlParamater[8].ParameterName = "@UPDDAT";
            mysqlParamater[8].SqlDbType = SqlDbType.DateTime;
            // The update stamp comes from the application machine's local clock at build time, not
            // from the database server. A SqlParam kept and executed later carries that earlier
            // time.
            mysqlParamater[8].Value = DateTime.Now;
            
            myparam.SetSqlCustParameter(mysqlParamater);

            return myparam;
        }
        /// <summary>
        /// Returns an UPDATE that rewrites material, type, key value, product, lot, quantity, unit,
        /// expiry, update stamp and employee count on FDCMACTR rows matched by plant, order type,
        /// order, line, machine group and machine. MACGRP and MACID are set from the same
        /// parameters that select the row, so those two columns keep their values.
        /// </summary>
        public static SqlParam UpdateFDCMACTR(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine,
           string parMatid, string parMatTyp, string parEpcTyp, string parMacGrp, string parMacId, string parProdId, string parLotNo,
           string parQtyStr, string parQtyUom, DateTime parExpDate,
           string parStaid, string parNbrEmp
           )
        {
            SqlParam myparam = new SqlParam();
            string strSelect = "UPDATE  FDCMACTR SET MATID = @MATID ,MATTYP = @MATTYP,KEYVAL = @KEYVAL, MACGRP = @MACGRP ,MACID = @MACID,PRODID = @PRODID,LOTNO = @LOTNO,QTYSTR = @QTYSTR,QTYUOM = @QTYUOM,EXPDAT = @EXPDAT,UPDDAT = @UPDDAT , NBREMP = @NBREMP";
            // The literal trnsta='AVA' condition limits the update to rows in that state. Rows
            // with the same keys in any other state are left untouched.
            strSelect += " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID and linid = @LINID  and MACGRP = @MACGRP and MACID = @MACID and  trnsta='AVA' ";

            myparam.SqlString = strSelect;

            // Seventeen slots, one for each parameter assigned below; the count and the
            // assignments have to change together.
            SqlParameter[] mysqlParamater = new SqlParameter[17];
            mysqlParamater[0] = new SqlParameter();
            mysqlParamater[0].ParameterName = "@PNTID";
            mysqlParamater[0].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[0].Size = 6;
            mysqlParamater[0].Value = parPlantId.Trim();

            mysqlParamater[1] = new SqlParameter();
            mysqlParamater[1].ParameterName = "@ORDTYP";
            mysqlParamater[1].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[1].Size = 6;
            mysqlParamater[1].Value = parOrdTyp.Trim();

            mysqlParamater[2] = new SqlParameter();
            mysqlParamater[2].ParameterName = "@ORDID";
            mysqlParamater[2].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[2].Size = 20;
            mysqlParamater[2].Value = parOrdId.Trim();

            mysqlParamater[3] = new SqlParameter();
            mysqlParamater[3].ParameterName = "@LINID";
            mysqlParamater[3].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[3].Size = 6;
            mysqlParamater[3].Value = parOrdLine.Trim();

            mysqlParamater[4] = new SqlParameter();
            mysqlParamater[4].ParameterName = "@MATID";
            mysqlParamater[4].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[4].Size = 20;
            mysqlParamater[4].Value = parMatid.Trim();

            mysqlParamater[5] = new SqlParameter();
            mysqlParamater[5].ParameterName = "@MATTYP";
            mysqlParamater[5].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[5].Size = 10;
            mysqlParamater[5].Value = parMatTyp.Trim();

            mysqlParamater[6] = new SqlParameter();
            mysqlParamater[6].ParameterName = "@MACGRP";
            mysqlParamater[6].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[6].Size = 20;
            mysqlParamater[6].Value = parMacGrp.Trim();

            mysqlParamater[7] = new SqlParameter();
            mysqlParamater[7].ParameterName = "@MACID";
            mysqlParamater[7].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[7].Size = 20;
            mysqlParamater[7].Value = parMacId.Trim();

            mysqlParamater[8] = new SqlParameter();
            mysqlParamater[8].ParameterName = "@PRODID";
            mysqlParamater[8].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[8].Size = 20;
            mysqlParamater[8].Value = parProdId.Trim();

            mysqlParamater[9] = new SqlParameter();
            mysqlParamater[9].ParameterName = "@LOTNO";
            mysqlParamater[9].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[9].Size = 20;
            mysqlParamater[9].Value = parLotNo.Trim();

            mysqlParamater[10] = new SqlParameter();
            mysqlParamater[10].ParameterName = "@QTYSTR";
            mysqlParamater[10].SqlDbType = SqlDbType.Decimal;
            // Parsed the same way as in UpdateFDCMACTR_QTYSTR: invariant culture, and a
            // FormatException on empty or non-numeric text.
            mysqlParamater[10].Value = Convert.ToDecimal(parQtyStr.Trim(), System.Globalization.CultureInfo.InvariantCulture);

            mysqlParamater[11] = new SqlParameter();
            mysqlParamater[11].ParameterName = "@QTYUOM";
            mysqlParamater[11].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[11].Size = 6;
            mysqlParamater[11].Value = parQtyUom.Trim();

            mysqlParamater[12] = new SqlParameter();
            mysqlParamater[12].ParameterName = "@EXPDAT";
            mysqlParamater[12].SqlDbType = SqlDbType.DateTime;
            // The expiry is bound as given, with no trimming or defaulting. SQL Server's datetime
            // type starts at 1753, so default(DateTime) fails when the command executes.
            mysqlParamater[12].Value = parExpDate;

            mysqlParamater[13] = new SqlParameter();
            mysqlParamater[13].ParameterName = "@STAID";
            mysqlParamater[13].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[13].Size = 10;
            mysqlParamater[13].Value = "AVA";

            mysqlParamater[14] = new SqlParameter();
            mysqlParamater[14].ParameterName = "@UPDDAT";
            mysqlParamater[14].SqlDbType = SqlDbType.DateTime;
            mysqlParamater[14].Value = DateTime.Now;

            mysqlParamater[15] = new SqlParameter();
            mysqlParamater[15].ParameterName = "@KEYVAL";
            mysqlParamater[15].SqlDbType = SqlDbType.VarChar;
            mysqlParamater[15].Size = 10;
            // KEYVAL is filled from parEpcTyp, not from a parameter named after the column, and is
            // capped at 10 characters.
            mysqlParamater[15].Value = parEpcTyp.Trim();

            mysqlParamater[16] = new SqlParameter();
            mysqlParamater[16].ParameterName = "@NBREMP";
            mysqlParamater[16].SqlDbType = SqlDbType.Decimal;
            // The employee count is also received as text and parsed to decimal with the invariant
            // culture. For example, "3" binds as 3, and an empty string throws.
            mysqlParamater[16].Value = Convert.ToDecimal(parNbrEmp.Trim(), System.Globalization.CultureInfo.InvariantCulture);
                                   

            myparam.SetSqlCustParameter(mysqlParamater);

            return myparam;
        }
        #endregion


        #region "UpdateFDCOEEEVENTHIST"
        /// <summary>
        /// Records one event by calling a stored procedure with the given order, machine, quantity
        /// and operator values. Transaction ownership decides who commits. With a null transaction,
        /// the method opens one and commits or rolls it back itself. With a caller's transaction,
        /// it never commits or rolls back and leaves that to the caller.
        /// </summary>
        public void OEEEvent(string PlantId, string OrderType, string OrderId, string OrderIdSplit, string Linid, string MacGrp, string MacId, string Matid
         , string Prodid, string ArcEvent, DateTime? DateEvent, short? EVID, short? ATTRIDQtyGood, short? ATTRIDQtyReject, long QtyGood, long QtyReject, short? ATTRIDOperator, string Operator, string procedurename, string clientName, string dllName, SqlTransaction transaction)
        {
            // True while this method owns the transaction. It is cleared as soon as a
            // caller-supplied transaction is seen, and both the commit and rollback paths check
            // it.
            bool IsCommitCompelte = true;
            try
            {
                if (transaction == null)
                {
                    transaction = BeginNewTransaction();
                }
                else
                {
                    IsCommitCompelte = false;
                }


                // With no procedure name given, the most specific installed variant of the base
                // name is chosen. For example, with clientName "A" and dllName "B", it tries
                // OEEInsertEVENTHISTORYAB, then OEEInsertEVENTHISTORYB, and falls back to
                // OEEInsertEVENTHISTORY.
                if (string.IsNullOrEmpty(procedurename))
                {
                    procedurename = "OEEInsertEVENTHISTORY";
                    var procedurenameNew = procedurename + clientName + dllName;
                    // In SQL Server's sysobjects, type 'P' marks stored procedures. The lookups
                    // run on the same transaction as the insert that follows.
                    var sql = "select * from sysobjects where type='P' and name=@name";
                    var _qry = ExecuteQuery(sql, new SqlParameter[] { new SqlParameter("@name", procedurenameNew) }, transaction);
                    // A failed lookup query counts the same as a name that is not found, so errors
                    // here only move the choice to the next fallback.
                    if (!_qry.IsSuccess || _qry.Table.Rows.Count == 0)
                    {
                        procedurenameNew = procedurename + dllName;
                        _qry = ExecuteQuery(sql, new SqlParameter[] { new SqlParameter("@name", procedurenameNew) }, transaction);
                        if (!_qry.IsSuccess || _qry.Table.Rows.Count == 0)
                        {
                            procedurenameNew = procedurename;
                        }
                    }
                    procedurename = procedurenameNew;
                }
                // The procedure is run as CommandType.StoredProcedure, so these names must match
                // the procedure's own parameter names. Every value goes through IsNull before it
                // is bound.
                SqlParameter[] parameters =
                 {
                   new SqlParameter("@PlantId",IsNull(PlantId)),
                   new SqlParameter("@OrderType",IsNull(OrderType)),
                   new SqlParameter("@OrderId",IsNull(OrderId)),
                   new SqlParameter("@OrderIdSplit",IsNull(OrderIdSplit)),
                   new SqlParameter("@Linid",IsNull(Linid)),
                   new SqlParameter("@MacGrp",IsNull(MacGrp)),
                   new SqlParameter("@MacId",IsNull(MacId)),
                   new SqlParameter("@Matid",IsNull(Matid)),
                   new SqlParameter("@Prodid",IsNull(Prodid)),
                   new SqlParameter("@ArcEvent",IsNull(ArcEvent)),
                   new SqlParameter("@DateEvent",IsNull(DateEvent)),
                   new SqlParameter("@EVID",IsNull(EVID)),
                   new SqlParameter("@ATTRIDQtyGood",IsNull(ATTRIDQtyGood)),
                   new SqlParameter("@ATTRIDQtyReject",IsNull(ATTRIDQtyReject)),
                   new SqlParameter("@QtyGood",IsNull(QtyGood)),
                   new SqlParameter("@QtyReject",IsNull(QtyReject)),
                   new SqlParameter("@ATTRIDOperator",IsNull(ATTRIDOperator)),
                   new SqlParameter("@Operator",IsNull(Operator)),
                 };
                var myProcesDal = ExecuteNonQuery(procedurename, parameters, transaction, System.Data.CommandType.StoredProcedure, 600);
                // A failed call raises ArcException with the short error message. The catch below
                // still rolls back an owned transaction and rethrows.
                if (myProcesDal == null || !myProcesDal.IsSuccess)
                    throw new ArcException(myProcesDal.ErrorMessageMini);
                // Only a transaction this method opened is committed. A caller's transaction stays
                // open for further work.
                if (transaction != null && IsCommitCompelte)
                    transaction.Commit(); //提交事務
            }
            catch (Exception ex)
            {
                // Rollback follows the same ownership rule as commit. The rethrown ArcException
                // carries only the message text of whatever failed.
                if (transaction != null && IsCommitCompelte)
                    transaction.Rollback();//回滾
                throw new ArcException(ex.Message);
            }
        }
        #endregion
        #region Company
        /// <summary>
        /// Loads the company list through the GetSUBCOMPANY query with "MAH-SALER" as its second
        /// argument. It maps COMPANY and PARAM1 to PARAM7 onto each entry. A failed query throws,
        /// and no rows gives an empty list.
        /// </summary>
        public List<CompanyMahSaler> GetCompanyMahSalerList(SqlManager mSQL, string pntID)
        {
            SqlParam sqlParamSubMS = GetSUBCOMPANY(pntID, "MAH-SALER");
            List<CompanyMahSaler> mahSalerList = new List<CompanyMahSaler>();
            SqlQueryResult sqlQueryResult = mSQL.ExecuteQuery(sqlParamSubMS.SqlString, sqlParamSubMS.GetSqlCustParameter());
            if (!sqlQueryResult.IsSuccess)
                throw new Exception("GetSUBCOMPANY Error : MAH-SALER " + sqlQueryResult.ErrorMessageMini);
            if (sqlQueryResult.Table.Rows.Count > 0)
            {
                for (int rowNum = 0; rowNum < sqlQueryResult.Table.Rows.Count; rowNum++)
                {
                    CompanyMahSaler company = new CompanyMahSaler();
                    // Columns.IndexOf returns -1 for a missing column, and indexing ItemArray with
                    // it throws. Each named column must be present in the result, and the same
                    // holds in every mapping loop below.
                    company.ID = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("COMPANY")].ToString().Trim();
                    // Name, taken from PARAM1, is the value GetWDCBOMHDTM matches against when it
                    // resolves MAH and wholesaler names. Trimming here and there keeps both sides
                    // comparable.
                    company.Name = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARAM1")].ToString().Trim();
                    company.Street = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARAM2")].ToString().Trim();
                    company.Street2 = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARAM3")].ToString().Trim();
                    company.City = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARAM4")].ToString().Trim();
                    company.Postcode = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARAM5")].ToString().Trim();
                    company.CountryCode = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARAM6")].ToString().Trim();
                    company.MWType = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARAM7")].ToString().Trim();
                    mahSalerList.Add(company);
                }
            }
            sqlQueryResult = null;
            return mahSalerList;
        }
        #endregion

        #region WDCBOM
        /// <summary>
        /// Maps each detail row from the GetWDCBOMDTEx query into a WDCBOMDT. A failed query
        /// throws, and no rows returns an empty list.
        /// </summary>
        public List<WDCBOMDT> GetWDCBOMDT(SqlManager mSQL, string pntID, string matID, string prodID)
        {
            List<WDCBOMDT> details = new List<WDCBOMDT>();
            // The ids are passed in product-then-material order, the reverse of this method's own
            // parameter order.
            SqlParam sqlParamDT = GetWDCBOMDTEx(pntID, prodID, matID);
            SqlQueryResult sqlQueryResult = mSQL.ExecuteQuery(sqlParamDT.SqlString, sqlParamDT.GetSqlCustParameter());
            if (!sqlQueryResult.IsSuccess)
                throw new Exception("GetWDCBOMDTEx Error " + sqlQueryResult.ErrorMessageMini);
            if (sqlQueryResult.Table.Rows.Count > 0)
            {
                for (int rowNum = 0; rowNum < sqlQueryResult.Table.Rows.Count; rowNum++)
                {
                    WDCBOMDT dt = new WDCBOMDT();
                    dt.PntID = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PNTID")].ToString().Trim();
                    dt.MatID = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("MATID")].ToString().Trim();
                    dt.ProdID = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PRODID")].ToString().Trim();
                    dt.QtyUOM = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("QTYUOM")].ToString().Trim();
                    dt.Serialized = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("SERIALIZED")].ToString().Trim();
                    decimal packQty = 0;
                    // PACKQTY is parsed with NumberStyles.Number and the invariant culture, so
                    // "1,000.5" gives 1000.5. A NULL column becomes empty text, the parse fails,
                    // and PackQty keeps its default instead of throwing.
                    var cvConvert = decimal.TryParse(sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PACKQTY")].ToString().Trim(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out packQty);
                    if (cvConvert)
                        dt.PackQty = packQty;
                    dt.CNRescode = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CNRESCODE")].ToString().Trim();
                    dt.CNCodeLevel = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CNCODELEVEL")].ToString().Trim();
                    dt.CNCascade = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CNCASCADE")].ToString().Trim();
                    dt.CNCodeVersion = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CNCODEVERSION")].ToString().Trim();
                    dt.KeyVal = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("KEYVAL")].ToString().Trim();
                    dt.LabelType = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("LABELTYPE")].ToString().Trim();
                    dt.Company = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("COMPANY")].ToString().Trim();
                    dt.FilterVal = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("FILTERVAL")].ToString().Trim();
                    dt.PartKeyVal = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARTKEYVAL")].ToString().Trim();
                    dt.PartItem = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PARTITEM")].ToString().Trim();
                    dt.ReusedSN = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("REUSEDSN")].ToString().Trim();
                    dt.AllFreeSN = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("ALLFREESN")].ToString().Trim();
                    dt.PPCM = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PPCM")].ToString().Trim();
                    decimal nbrSku = 0;
                    // NBRSKU follows the same tolerant parse as PACKQTY: unparsable or empty text
                    // leaves the property at its default.
                    var nbrSkuConvert = decimal.TryParse(sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("NBRSKU")].ToString().Trim(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out nbrSku);
                    if (nbrSkuConvert)
                        dt.NBRSKU = nbrSku;
                    details.Add(dt);
                }
            }
            sqlQueryResult = null;
            return details;
        }

        /// <summary>
        /// Loads the target-market rows for a product and links them to companies. The company list
        /// is fetched first so each row's MAH and WHOLESALER names can be resolved to
        /// CompanyMahSaler objects. A failure in either query throws.
        /// </summary>
        public List<WDCBOMHDTM> GetWDCBOMHDTM(SqlManager mSQL, string pntID, string matID, string prodID)
        {
            List<WDCBOMHDTM> tmTargetMarket = new List<WDCBOMHDTM>();
            List<CompanyMahSaler> mahSalerList = GetCompanyMahSalerList(mSQL, pntID);
            // As with the detail query, product is passed before material.
            SqlParam sqlParamTM = GetWDCBOMHDTM(pntID, prodID, matID);
            SqlQueryResult sqlQueryResult = mSQL.ExecuteQuery(sqlParamTM.SqlString, sqlParamTM.GetSqlCustParameter());
            if (!sqlQueryResult.IsSuccess)
                throw new Exception("GetWDCBOMHDTM Error " + sqlQueryResult.ErrorMessageMini);
            if (sqlQueryResult.Table.Rows.Count > 0)
            {
                for (int rowNum = 0; rowNum < sqlQueryResult.Table.Rows.Count; rowNum++)
                {
                    WDCBOMHDTM tm = new WDCBOMHDTM();
                    tm.Market = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("MARKET")].ToString().Trim();
                    tm.SerializationFlag = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("SERIALIZATIONFLAG")].ToString().Trim();
                    tm.NationalCode = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("NATIONALCODE")].ToString().Trim();
                    string strMah = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("MAH")].ToString().Trim();
                    // An exact, case-sensitive match on the trimmed company name. When several
                    // companies share a name, the first one in the list wins.
                    CompanyMahSaler mah = mahSalerList.FirstOrDefault(s => s.Name == strMah);
                    if (mah != null)
                        tm.MAH = mah;
                    else
                        tm.MAH = new CompanyMahSaler();
                    tm.Article57Code = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("ARTICLE57CODE")].ToString().Trim();
                    tm.WholeSaler = new List<CompanyMahSaler>();
                    string strWholeSaler = sqlQueryResult.Table.Rows[rowNum].ItemArray[sqlQueryResult.Table.Columns.IndexOf("WHOLESALER")].ToString().Trim();
                    // WHOLESALER holds names separated by semicolons. For example, "X; Y;;Z" is
                    // split into "X", " Y", "" and "Z", and each piece is trimmed before lookup.
                    var wsArray = strWholeSaler.Split(';');
                    foreach (string strWS in wsArray)
                    {
                        // Names with no matching company are dropped silently. The objects added
                        // are the same instances held in mahSalerList, so markets that name the
                        // same wholesaler share one object.
                        CompanyMahSaler ws = mahSalerList.FirstOrDefault(s => s.Name == strWS.Trim());
                        if (ws != null)
                            tm.WholeSaler.Add(ws);
                    }
                    tmTargetMarket.Add(tm);
                }
            }
            sqlQueryResult = null;
            return tmTargetMarket;
        }

        /// <summary>
        /// Builds a full header from the first row returned by the GetWDCBOMHDEx query, then
        /// attaches its target markets and details. If no row is found, it returns a new WDCBOMHD
        /// without setting any of these fields.
        /// </summary>
        public WDCBOMHD GetWDCBOMHD(SqlManager mSQL, string pntID, string matID, string prodID)
        {
            WDCBOMHD hd = new WDCBOMHD();
            SqlParam sqlParamHD = GetWDCBOMHDEx(pntID, prodID, matID);
            SqlQueryResult sqlQueryResult = mSQL.ExecuteQuery(sqlParamHD.SqlString, sqlParamHD.GetSqlCustParameter());
            if (!sqlQueryResult.IsSuccess)
                throw new Exception("GetWDCBOMHDEx Error " + sqlQueryResult.ErrorMessageMini);
            if (sqlQueryResult.Table.Rows.Count > 0)
            {
                // Only Rows[0] is read, so any further matching rows are ignored. That happens
                // when the filters do not narrow the result to one row.
                hd.PntID = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PNTID")].ToString().Trim();
                hd.ProdID = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PRODID")].ToString().Trim();
                hd.ExterID = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("EXTERID")].ToString().Trim();
                hd.MatID = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("MATID")].ToString().Trim();
                hd.Matnam = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("MATNAM")].ToString().Trim();
                hd.Company = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("COMPANY")].ToString().Trim();
                hd.QtyInShrink = BaseRoutine.ConvertToInt(sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("QTYINSHRINK")].ToString().Trim());
                hd.QtyInCase = BaseRoutine.ConvertToInt(sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("QTYINCASE")].ToString().Trim());
                hd.QtyInPallet = BaseRoutine.ConvertToInt(sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("QTYINPALLET")].ToString().Trim());
                hd.CS = BaseRoutine.ConvertToInt(sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CS")].ToString().Trim());
                hd.CB = BaseRoutine.ConvertToInt(sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CB")].ToString().Trim());
                hd.SB = BaseRoutine.ConvertToInt(sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("SB")].ToString().Trim());
                hd.CnPackageSpec = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CNPACKAGESPEC")].ToString().Trim();
                hd.ExterIDType = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("EXTERIDTYPE")].ToString().Trim();
                hd.OwnerGLN = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("OWNERGLN")].ToString().Trim();
                hd.ProducerGLN = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PRODUCERGLN")].ToString().Trim();
                hd.VendorGLN = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("VENDORGLN")].ToString().Trim();
                hd.Recipe = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("RECIPE")].ToString().Trim();
                hd.Exp2DForm = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("EXP2DFORM")].ToString().Trim();
                hd.TLItemCode = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("TLITEMCODE")].ToString().Trim();
                hd.NTIN = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("NTIN")].ToString().Trim();
                hd.NHRN = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("NHRN")].ToString().Trim();
                hd.AggrNoChild = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("AGGRNOCHILD")].ToString().Trim();
                hd.CommonName = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("COMMONNAME")].ToString().Trim();
                hd.Form = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("FORM")].ToString().Trim();
                hd.Strength = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("STRENGTH")].ToString().Trim();
                // Unlike the counts above, PACKSIZE goes through int.Parse. Empty text (a NULL
                // column) or a value such as "10.5" throws FormatException and aborts the whole
                // header load.
                hd.PackSize = int.Parse(sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PACKSIZE")].ToString().Trim());
                hd.PackType = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("PACKTYPE")].ToString().Trim();
                hd.MDConfirmationSystem = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("MDCONFIRMATIONSYSTEM")].ToString().Trim();
                hd.MDConfirmationStatus = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("MDCONFIRMATIONSTATUS")].ToString().Trim();
                hd.IsValid = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("ISVALID")].ToString().Trim();
                hd.FEACC = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("FEACC")].ToString().Trim();
                hd.CustomerName = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CUSTNAME")].ToString().Trim();
                hd.CustomerReference = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("CUSTREF")].ToString().Trim();
                hd.SiteLocationMD = sqlQueryResult.Table.Rows[0].ItemArray[sqlQueryResult.Table.Columns.IndexOf("SITELOCATIONMD")].ToString().Trim();
                hd.TargetMarket = new List<WDCBOMHDTM>();
                // Target markets are looked up with the ids read from the header row rather than
                // the method's arguments, so they follow the row actually found.
                List<WDCBOMHDTM> tmList = GetWDCBOMHDTM(mSQL, hd.PntID, hd.MatID, hd.ProdID);
                if (tmList.Count > 0)
                    hd.TargetMarket.AddRange(tmList);
                // Details are requested with an empty product id rather than hd.ProdID, unlike the
                // target-market call just above.
                hd.Details = GetWDCBOMDT(mSQL, hd.PntID, hd.MatID, string.Empty);
            }
            sqlQueryResult = null;
            return hd;
        }

        /// <summary>
        /// Finds a header from a detail: it loads the detail rows for the given ids and, only when
        /// exactly one matches, loads the header by that detail's plant and material. With zero or
        /// several matches, it returns an empty WDCBOMHD without raising an error.
        /// </summary>
        public WDCBOMHD GetWDCBOMHDByDetail(SqlManager mSQL, string pntIDDetail, string matIDDetail, string prodIDDetail)
        {
            WDCBOMHD hd = new WDCBOMHD();
            List<WDCBOMDT> DTList = mSQL.GetWDCBOMDT(mSQL, pntIDDetail, matIDDetail, prodIDDetail);
            if (DTList.Count == 1)
            {
                // The header is fetched with an empty product id, so only plant and material
                // filter it, and GetWDCBOMHD then uses the first row found.
                hd = mSQL.GetWDCBOMHD(mSQL, DTList[0].PntID, DTList[0].MatID, string.Empty);
            }
            return hd;
        }
        #endregion

        #region "Static"
        public static SqlParam GetWDCBOMHDEx(string parPntid, string parProdid, string parMatid)
        {
            SqlParam param = new SqlParam();
            List<SqlParameter> mySqlParameterlist = new List<SqlParameter>();
            string strSql = "SELECT * FROM WDCBOMHD WHERE PNTID = @parPntid";
            mySqlParameterlist.Add(new SqlParameter()
            {
                ParameterName = "@parPntid",
                SqlDbType = SqlDbType.VarChar,
                Size = 6,
                Value = parPntid
            });
            // Each optional clause and its parameter are added together, so every placeholder in
            // the text has exactly one matching parameter.
            if (!string.IsNullOrEmpty(parProdid))
            {
                strSql += " AND PRODID = @parProdid";
                mySqlParameterlist.Add(new SqlParameter()
                {
                    ParameterName = "@parProdid",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 20,
                    Value = parProdid
                });
            }
            if (!string.IsNullOrEmpty(parMatid))
            {
                strSql += " AND MATID = @parMatid ";
                mySqlParameterlist.Add(new SqlParameter()
                {
                    ParameterName = "@parMatid",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 40,
                    Value = parMatid
                });
            }
            param.SqlString = strSql;
            param.SetSqlCustParameter(mySqlParameterlist.ToArray());
            return param;
        }
        #endregion
    }
}
