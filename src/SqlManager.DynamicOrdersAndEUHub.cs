/*
 * Loads work-order detail rows and EU hub report rows into model lists and builds the
 * parameterized SELECT, INSERT and UPDATE statements those reads and writes run. It also creates
 * orders from a detail record in three steps. First, field definitions from GetFDCWORFLD get their
 * FIELDTEXTVALUE filled from the record by reflection. Next, CreateDynamicQuerySQLParameters turns
 * those definitions into SQL text for a temp table. Then a check procedure runs before a create
 * procedure, both inside the caller's transaction. Readers pair with static builders returning
 * SqlParam, and disposal releases the instance's connection and cached commands.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using EVTAVAN.ARC.Engine.BusinessObjects;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;
using EVTAVAN.ARC.Engine.Models;

namespace EVTAVAN.ARC.Engine
{
    #region SqlManager

    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Runs the GetFDCWORDTEx query through the passed mSQL, not this instance, and maps each
        /// row into a new FDCWORDT. A failed query throws with the short error text, and no rows
        /// gives an empty list. Each column is found by name with IndexOf, so every column read
        /// below must be in the result set; a missing one gives index -1 and ItemArray throws.
        /// </summary>
        public List<EVTAVAN.ARC.Engine.Models.FDCWORDT> GetFDCWORDTList(SqlManager mSQL, string parPntID, string parOrdID, string parOrdTyp, SqlTransaction transaction)
        {
            List<EVTAVAN.ARC.Engine.Models.FDCWORDT> _rec = new List<EVTAVAN.ARC.Engine.Models.FDCWORDT>();

            SqlParam _SqlStatment = GetFDCWORDTEx(parPntID, parOrdID, parOrdTyp);
            // The query runs inside the caller's transaction, so it shares that transaction's
            // connection and locks.
            SqlQueryResult _sqlResultDataSet = mSQL.ExecuteQuery(_SqlStatment.SqlString, _SqlStatment.GetSqlCustParameter(), transaction);
            if (!_sqlResultDataSet.IsSuccess)
                throw new Exception("GetFDCWORDTEx Error " + _sqlResultDataSet.ErrorMessageMini);

            //逐行解析数据，放入FDCWORDT列表
            if (_sqlResultDataSet.Table.Rows.Count > 0)
            {
                for (int i = 0; i < _sqlResultDataSet.Table.Rows.Count; i++)
                {
                    EVTAVAN.ARC.Engine.Models.FDCWORDT _recItem = new EVTAVAN.ARC.Engine.Models.FDCWORDT();
                    // A database NULL comes back as DBNull, whose ToString is an empty string, so
                    // null text columns become "" after Trim.
                    _recItem.PNTID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PNTID")].ToString().Trim();
                    _recItem.ORDTYP = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("ORDTYP")].ToString().Trim();
                    _recItem.ORDID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("ORDID")].ToString().Trim();
                    _recItem.LINID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("LINID")].ToString().Trim();
                    _recItem.MATID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("MATID")].ToString().Trim();
                    _recItem.MATTYP = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("MATTYP")].ToString().Trim();
                    _recItem.MATNAM = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("MATNAM")].ToString().Trim();
                    _recItem.OPNAM = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("OPNAM")].ToString().Trim();
                    _recItem.CONFNO = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("CONFNO")].ToString().Trim();
                    // Quantity and other numeric columns go through ConvertToDecimal on their
                    // trimmed text.
                    _recItem.QTYORD = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("QTYORD")].ToString().Trim());
                    _recItem.QTYSTR = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("QTYSTR")].ToString().Trim());
                    _recItem.QTYCMP = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("QTYCMP")].ToString().Trim());
                    _recItem.QTYSCR = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("QTYSCR")].ToString().Trim());
                    _recItem.QTYSAM = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("QTYSAM")].ToString().Trim());
                    _recItem.QTYUOM = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("QTYUOM")].ToString().Trim();
                    _recItem.MACID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("MACID")].ToString().Trim();
                    _recItem.MACGRP = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("MACGRP")].ToString().Trim();
                    _recItem.PRODID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PRODID")].ToString().Trim();
                    _recItem.LOTNO = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("LOTNO")].ToString().Trim();
                    // Date columns are passed to ConvertToDateTime as untrimmed text.
                    _recItem.EXPDAT = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDateTime(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("EXPDAT")].ToString());
                    _recItem.COMPANY = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("COMPANY")].ToString().Trim();
                    _recItem.PRODSCH = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PRODSCH")].ToString().Trim();
                    _recItem.TERPID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("TERPID")].ToString().Trim();
                    _recItem.PRODDAT = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDateTime(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PRODDAT")].ToString());
                    _recItem.KEYVAL = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("KEYVAL")].ToString().Trim();
                    _recItem.LSTFLG = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("LSTFLG")].ToString().Trim();
                    _recItem.NXTWORID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("NXTWORID")].ToString().Trim();
                    _recItem.NXTOPID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("NXTOPID")].ToString().Trim();
                    _recItem.DURDAY = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("DURDAY")].ToString().Trim());
                    _recItem.DURTIM = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("DURTIM")].ToString().Trim();
                    _recItem.STAID = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("STAID")].ToString().Trim();
                    _recItem.CREDAT = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDateTime(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("CREDAT")].ToString());
                    _recItem.UPDDAT = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDateTime(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("UPDDAT")].ToString());
                    _recItem.UPDLOG = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("UPDLOG")].ToString().Trim();
                    _recItem.USERFLG1 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLG1")].ToString().Trim();
                    _recItem.USERFLG2 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLG2")].ToString().Trim();
                    _recItem.USERFLG3 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLG3")].ToString().Trim();
                    _recItem.USERFLG4 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLG4")].ToString().Trim();
                    _recItem.USERFLD1 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLD1")].ToString().Trim();
                    _recItem.USERFLD2 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLD2")].ToString().Trim();
                    _recItem.USERFLD3 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLD3")].ToString().Trim();
                    _recItem.USERFLD4 = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("USERFLD4")].ToString().Trim();
                    _recItem.NBREMP = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("NBREMP")].ToString().Trim());
                    _recItem.CNTSPLIT = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("CNTSPLIT")].ToString().Trim());
                    _recItem.PACKUOM = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PACKUOM")].ToString().Trim();
                    _recItem.PACKQTY = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PACKQTY")].ToString());
                    _recItem.UPDUSER = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("UPDUSER")].ToString().Trim();
                    _recItem.PARTKEYVAL = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PARTKEYVAL")].ToString().Trim();
                    _recItem.PARTITEM = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PARTITEM")].ToString().Trim();
                    _recItem.PARTQTY = EVTAVAN.ARC.Engine.BaseRoutine.ConvertToDecimal(_sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("PARTQTY")].ToString());
                    _recItem.SITELOCATIONPO = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("SITELOCATIONPO")].ToString().Trim();
                    _recItem.ORIGIN = _sqlResultDataSet.Table.Rows[i].ItemArray[_sqlResultDataSet.Table.Columns.IndexOf("ORIGIN")].ToString().Trim();

                    // Rows are added in the order the query returned them; the SELECT has no ORDER
                    // BY.
                    _rec.Add(_recItem);
                }
            }

            _sqlResultDataSet = null;
            return _rec;
        }

        //取得响应SQL语句
        public static SqlParam GetFDCWORHDEx(string parPntid, string parOrdID, string parOrdTyp)
        {
            // Builds a header-table SELECT filtered on plant, order id and order type. All three
            // values are bound as VarChar parameters with sizes 6, 20 and 40 rather than placed in
            // the SQL text.
            SqlParam _sqlparam = new SqlParam();
            List<SqlParameter> _parameters = new List<SqlParameter>();

            String _PlantBomSQL = "SELECT * FROM FDCWORHD WHERE PNTID = @parPntid";
            _parameters.Add(new SqlParameter() { ParameterName = "@parPntid", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPntid });

            _PlantBomSQL += " AND ORDID = @parOrdID";
            _parameters.Add(new SqlParameter() { ParameterName = "@parOrdID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdID });

            _PlantBomSQL += " AND ORDTYP = @parOrdTyp ";
            _parameters.Add(new SqlParameter() { ParameterName = "@parOrdTyp", SqlDbType = SqlDbType.VarChar, Size = 40, Value = parOrdTyp });

            _sqlparam.SqlString = _PlantBomSQL;
            _sqlparam.SetSqlCustParameter(_parameters.ToArray());

            return _sqlparam;
        }

        //取得响应SQL语句
        public static SqlParam GetFDCWORDTEx(string parPntid, string parOrdID, string parOrdTyp)
        {
            // Same three-key filter as the header builder, but on the detail table;
            // GetFDCWORDTList runs this statement.
            SqlParam _sqlparam = new SqlParam();
            List<SqlParameter> _parameters = new List<SqlParameter>();

            String _PlantBomSQL = "SELECT * FROM FDCWORDT WHERE PNTID = @parPntid";
            _parameters.Add(new SqlParameter() { ParameterName = "@parPntid", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPntid });

            _PlantBomSQL += " AND ORDID = @parOrdID";
            _parameters.Add(new SqlParameter() { ParameterName = "@parOrdID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdID });

            _PlantBomSQL += " AND ORDTYP = @parOrdTyp ";
            _parameters.Add(new SqlParameter() { ParameterName = "@parOrdTyp", SqlDbType = SqlDbType.VarChar, Size = 40, Value = parOrdTyp });

            _sqlparam.SqlString = _PlantBomSQL;
            _sqlparam.SetSqlCustParameter(_parameters.ToArray());

            return _sqlparam;
        }

        /// <summary>
        /// Creates an order from one detail record. It fills the field definitions for the record's
        /// plant and order type from the record's own values. It then passes the generated
        /// temp-table SQL first to the check procedure and, only if that succeeds, to the create
        /// procedure. Both calls use the caller's transaction, so rolling back undoes both.
        /// </summary>
        public void CreateOrderByDynamicTable(EVTAVAN.ARC.Engine.Models.FDCWORDT fDCWORDT, SqlManager _mSQL, string clientName, SqlTransaction transaction)
        {
            // These definition objects are changed in place by the loop below, and the same list
            // then drives the SQL built for both procedures.
            List<EVTAVAN.ARC.Engine.Models.FDCWORFLD> fDCWORFLDList = _mSQL.GetFDCWORFLD(_mSQL, fDCWORDT.PNTID, fDCWORDT.ORDTYP, transaction);
            //prepare data to update
            var fieldsOfFDCWORDT = BaseRoutine.GetAllFields(typeof(EVTAVAN.ARC.Engine.Models.FDCWORDT)).ToList();
            // Only mappings of the form "FDCWORDT.NAME" are filled: no comma, exactly one dot,
            // table part FDCWORDT. Any other definition keeps the FIELDTEXTVALUE it was loaded
            // with. TABLE_MAPPING must be non-null, because Split is called on it directly.
            foreach (var field in fDCWORFLDList)
            {
                String[] listMapping = field.TABLE_MAPPING.Split(',');
                if (listMapping.Length == 1)
                {
                    String[] expression = listMapping[0].Split('.');
                    if (expression.Length == 2)
                    {
                        if (expression[0] == "FDCWORDT")
                        {
                            var FieldName = expression[1];

                            // Finds the record's field whose name contains the mapped name in
                            // angle brackets, compared in lower case. For example, mapping LOTNO
                            // looks for "<lotno>". The first match wins.
                            var currentField = fieldsOfFDCWORDT.FirstOrDefault(x => x.Name.ToLowerInvariant().Contains("<" + FieldName.ToLowerInvariant() + ">"));
                            // A mapped name with no matching field is skipped silently, leaving
                            // that definition's value unchanged.
                            if (currentField == null)
                                continue;

                            var currentValue = currentField.GetValue(fDCWORDT);
                            // A null value, such as an unset string, is also skipped rather than
                            // written as empty.
                            if (currentValue == null)
                                continue;

                            // FIELDTYPE picks the text format. CreateDynamicQuerySQLParameters
                            // later parses the text back using the same type names.
                            switch (field.FIELDTYPE)
                            {
                                case "datetime":
                                    // A direct cast, so a "datetime" definition must map to a
                                    // DateTime field. DateTime.MinValue is treated as unset and
                                    // leaves the value as it was; any other date is written as
                                    // eight digits in year, month, day order.
                                    var currentDateTime = (DateTime)currentField.GetValue(fDCWORDT);
                                    if (currentDateTime != DateTime.MinValue)
                                        field.FIELDTEXTVALUE = currentDateTime.ToString("yyyyMMdd");
                                    break;
                                case "int":
                                    // Convert.ToInt32 rounds a decimal to the nearest integer,
                                    // with ties going to the even one, so 2.5 gives "2" and 3.5
                                    // gives "4". Values outside int range throw OverflowException.
                                    var currentInt = Convert.ToInt32(currentField.GetValue(fDCWORDT), CultureInfo.InvariantCulture);
                                    field.FIELDTEXTVALUE = currentInt.ToString(CultureInfo.InvariantCulture);
                                    break;
                                case "decimal":
                                    // Invariant culture keeps '.' as the decimal point, and
                                    // decimal keeps its scale, so 12.50 is written as "12.50".
                                    var currentDecimal = Convert.ToDecimal(currentField.GetValue(fDCWORDT), CultureInfo.InvariantCulture);
                                    field.FIELDTEXTVALUE = currentDecimal.ToString(CultureInfo.InvariantCulture);
                                    break;
                                default:
                                    // Any other type uses plain ToString, so non-string fields
                                    // under this branch take the current culture's format.
                                    field.FIELDTEXTVALUE = currentField.GetValue(fDCWORDT).ToString();
                                    break;
                            }
                        }
                    }
                }
            }

            // The check procedure runs first. A non-empty clientName swaps in the client-specific
            // name returned by GetProcedureNameByClient.
            string procedureName = "ProcCheckMESCreatePOv2";
            if (!string.IsNullOrEmpty(clientName))
                procedureName = _mSQL.GetProcedureNameByClient(procedureName, clientName);

            // Both SQL strings are built from the list just filled, so the fill loop must finish
            // before this call.
            var sQLParameters = _mSQL.CreateDynamicQuerySQLParameters(fDCWORFLDList, fDCWORDT.PNTID, fDCWORDT.ORDTYP);

            var ErrMsg = "";
            // Runs as a stored procedure in the caller's transaction. A failure is turned into
            // text through ArcException and GetStringCheck, then thrown below, so the create
            // procedure never runs after a failed check.
            SqlNonQueryResult result = _mSQL.ExecuteNonQuery(procedureName, sQLParameters, transaction, CommandType.StoredProcedure);
            if (!result.IsSuccess)
                ErrMsg = BaseRoutine.GetStringCheck(new ArcException(result.ErrorMessageMini));

            result = null;

            if (!string.IsNullOrEmpty(ErrMsg))
                throw new Exception(ErrMsg);


            //create order
            procedureName = "ProcMESCreatePOv2";
            // The create procedure's name is resolved for the client the same way as the check
            // procedure's.
            if (!string.IsNullOrEmpty(clientName))
                procedureName = _mSQL.GetProcedureNameByClient(procedureName, clientName);

            // Parameters are rebuilt rather than reused, because a SqlParameter can belong to only
            // one command's parameter collection at a time.
            sQLParameters = _mSQL.CreateDynamicQuerySQLParameters(fDCWORFLDList, fDCWORDT.PNTID, fDCWORDT.ORDTYP);

            // Runs the create procedure with the same temp-table SQL. Any failure throws at once
            // with the converted error text.
            result = _mSQL.ExecuteNonQuery(procedureName, sQLParameters, transaction, CommandType.StoredProcedure);
            if (!result.IsSuccess)
                throw new Exception(BaseRoutine.GetStringCheck(new ArcException(result.ErrorMessageMini)));

            result = null;
        }

        /// <summary>
        /// Turns the definitions into two SQL strings passed as parameters. One creates the global
        /// temp table ##tmpOrderCreate with PNTID, ORDTYP and one column per definition. The other
        /// inserts a single row of literal values into that table. Only the FIELDTYPE values
        /// datetime, int, decimal and string produce columns; any other type is left out of both
        /// the table and the row. Columns appear in list order.
        /// </summary>
        public SqlParameter[] CreateDynamicQuerySQLParameters(List<EVTAVAN.ARC.Engine.Models.FDCWORFLD> prm_fDCWORFLDLists, string prm_Plant, string prm_OrdType)
        {
            string QryRead = "";
            string InsertFields = "";
            string InsertValues = "";
            QryRead = "CREATE TABLE ##tmpOrderCreate ( PNTID  VARCHAR(6),  ORDTYP VARCHAR(6)";
            InsertFields = "(PNTID,ORDTYP";
            // Plant and order type become quoted literals with single quotes doubled, and null
            // becomes empty. For example, O'K is written as 'O''K'.
            InsertValues = string.Format("('{0}','{1}'", (prm_Plant ?? "").Replace("'", "''"), (prm_OrdType ?? "").Replace("'", "''"));
            foreach (EVTAVAN.ARC.Engine.Models.FDCWORFLD item in prm_fDCWORFLDLists)
            {
                string tmpFieldValue = item.FIELDTEXTVALUE;
                if (item.FIELDTYPE == "datetime")
                {

                    // Dates start at the code's 1900 default, so empty text always inserts that
                    // default, even for a field whose ORDERING_NUMBER is above -1.
                    DateTime validDt = new DateTime(1900, 01, 01);
                    if (!String.IsNullOrEmpty(tmpFieldValue))
                    {
                        // Text must match yyyyMMdd exactly. When ORDERING_NUMBER is above -1,
                        // unparsable text throws "<FIELDNAME> is not valid"; when it is -1 or
                        // lower, the 1900 default is used instead.
                        if (!DateTime.TryParseExact(tmpFieldValue, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out validDt))
                        {
                            if (item.ORDERING_NUMBER > -1)
                                throw new Exception(item.FIELDNAME + " is not valid");
                            validDt = new DateTime(1900, 01, 01);
                        }
                    }

                    // COLUMNNAME is placed into the SQL text as given, in both the column list and
                    // the CREATE TABLE.
                    InsertFields += string.Format(",{0}", item.COLUMNNAME);
                    // The date goes in as a quoted unseparated yyyyMMdd string, which SQL Server
                    // reads as a date whatever its language setting.
                    InsertValues += string.Format(", '{0}'", validDt.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                    QryRead += string.Format(", {0} datetime", item.COLUMNNAME);
                }
                else if (item.FIELDTYPE == "int")
                {
                    // Empty text inserts 0. For "12a", a definition whose ORDERING_NUMBER is -1 or
                    // lower inserts 0, while any other throws "<FIELDNAME> 12a is not numeric".
                    // Only FormatException is caught, so an out-of-range number such as
                    // "99999999999" raises OverflowException.
                    int tmpFieldValueInt = 0;
                    try
                    {
                        if (!String.IsNullOrEmpty(tmpFieldValue))
                            tmpFieldValueInt = Convert.ToInt32(tmpFieldValue, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        if (item.ORDERING_NUMBER > -1)
                            throw new Exception(item.FIELDNAME + " " + tmpFieldValue + " is not numeric");
                    }

                    InsertFields += string.Format(",{0}", item.COLUMNNAME);
                    // Numeric values are written without quotes.
                    InsertValues += string.Format(", {0}", tmpFieldValueInt);
                    QryRead += string.Format(", {0} int", item.COLUMNNAME);
                }
                else if (item.FIELDTYPE == "decimal")
                {
                    // Parsed with the same rules as int, using invariant culture, so "1.5" inserts
                    // 1.5 and empty text inserts 0.
                    decimal tmpFieldValueDecimal =
                        0;
                    try
                    {
                        if (!String.IsNullOrEmpty(tmpFieldValue))
                            tmpFieldValueDecimal = Convert.ToDecimal(tmpFieldValue, CultureInfo.InvariantCulture);
                    }
                    catch (FormatException)
                    {
                        if (item.ORDERING_NUMBER > -1)
                            throw new Exception(item.FIELDNAME + " " + tmpFieldValue + " is not numeric");
                    }
                    InsertFields += string.Format(",{0}", item.COLUMNNAME);
                    InsertValues += string.Format(", {0}", tmpFieldValueDecimal.ToString(CultureInfo.InvariantCulture));
                    // FIELDLENGTH is placed inside decimal( ) exactly as stored on the definition.
                    QryRead += string.Format(", {0} decimal({1})", item.COLUMNNAME, item.FIELDLENGTH);
                }
                else if (item.FIELDTYPE == "string")
                {
                    InsertFields += string.Format(",{0}", item.COLUMNNAME);
                    // String values are quoted with single quotes doubled, and null becomes ''.
                    // The column width comes from FIELDLENGTH.
                    InsertValues += string.Format(", '{0}'", (tmpFieldValue ?? "").Replace("'", "''"));
                    QryRead += string.Format(", {0} varchar({1})", item.COLUMNNAME, item.FIELDLENGTH);
                }
            }
            // The three parts close together, so the column list and value list stay the same
            // length as the table definition.
            QryRead += ")";
            InsertFields += ")";
            InsertValues += ")";
            // Drops any existing ##tmpOrderCreate before creating it again. A global temp table is
            // shared across sessions, so a leftover copy would otherwise make CREATE TABLE fail.
            string TmpTableCreateQuery = string.Format("IF OBJECT_ID('tempdb..##tmpOrderCreate') IS NOT NULL DROP TABLE ##tmpOrderCreate; {0}", QryRead);
            string TmpTableInsertQuery = string.Format("INSERT INTO ##tmpOrderCreate {0} VALUES {1}", InsertFields, InsertValues);


            // Neither parameter sets a type, so SqlClient infers one from the string value. The
            // procedures receive SQL text here, not data values.
            SqlParameter parameter = new SqlParameter();
            parameter.ParameterName = "@TmpTableCreateQuery";
            parameter.Value = TmpTableCreateQuery;

            SqlParameter parameter1 = new SqlParameter();
            parameter1.ParameterName = "@TmpTableInsertQuery";
            parameter1.Value = TmpTableInsertQuery;

            SqlParameter[] PARAMS =
            {
                parameter,
                             parameter1
                         };

            // The order is create query first, insert query second, but the procedures match them
            // by parameter name.
            return PARAMS;
        }

        //取得响应SQL语句
        public static SqlParam InsertUpdateEUHubReport(EVTAVAN.ARC.Engine.Models.EUHUB_REPORTS objItem)
        {
            // An ID of 0 selects INSERT, whose OUTPUT clause returns the new ID. Any other ID
            // selects UPDATE followed by SELECT @ID. Either way the statement yields the row's ID
            // as a single value. The insert stamps CREDAT and the update stamps UPDDAT, both with
            // GETDATE. The update leaves PNTID and CREDAT unchanged.
            SqlParam _sqlparam = new SqlParam();
            List<SqlParameter> _parameters = new List<SqlParameter>();

            if (objItem.ID == 0)
            {
                _sqlparam.SqlString = "INSERT INTO EUHUB_REPORTS (PNTID, REQUEST_TRANSACTIONID, REPORT_TRANSACTIONID, REPORT_TYPES, REPORT_PARAMS, REPORT_ID, REPORT_VALUE, REPORT_MIMETYPE, REPORT_STATUS, CREDAT, RESULTERR)  output INSERTED.ID " +
                                        "VALUES(@PNTID, @REQUEST_TRANSACTIONID, @REPORT_TRANSACTIONID, @REPORT_TYPES, @REPORT_PARAMS, @REPORT_ID, @REPORT_VALUE, @REPORT_MIMETYPE, @REPORT_STATUS, getdate(), @RESULTERR); ";
            }
            else
            {
                _sqlparam.SqlString = "UPDATE EUHUB_REPORTS " +
                                       "SET REQUEST_TRANSACTIONID =@REQUEST_TRANSACTIONID," +
                                           "REPORT_TRANSACTIONID =@REPORT_TRANSACTIONID, " +
                                           "REPORT_TYPES = @REPORT_TYPES," +
                                           "REPORT_PARAMS = @REPORT_PARAMS," +
                                           "REPORT_ID = @REPORT_ID," +
                                           "REPORT_VALUE = @REPORT_VALUE, " +
                                           "REPORT_MIMETYPE = @REPORT_MIMETYPE," +
                                           "REPORT_STATUS = @REPORT_STATUS," +
                                           "UPDDAT = GETDATE(), " +
                                           "RESULTERR=@RESULTERR " +
                                        " WHERE ID = @ID ; SELECT @ID";

                // @ID is added only for the update branch, because the insert lets the database
                // assign the ID.
                _parameters.Add(BaseRoutine.CreateSQLParam("@ID", SqlDbType.BigInt, 18, objItem.ID));

            }
            _parameters.Add(BaseRoutine.CreateSQLParam("@PNTID", SqlDbType.VarChar, 6, objItem.PNTID));
            _parameters.Add(BaseRoutine.CreateSQLParam("@REQUEST_TRANSACTIONID", SqlDbType.VarChar, 50, objItem.REQUEST_TRANSACTIONID));
            _parameters.Add(BaseRoutine.CreateSQLParam("@REPORT_TRANSACTIONID", SqlDbType.VarChar, 50, objItem.REPORT_TRANSACTIONID));
            _parameters.Add(BaseRoutine.CreateSQLParam("@REPORT_TYPES", SqlDbType.VarChar, 50, objItem.REPORT_TYPES));
            _parameters.Add(BaseRoutine.CreateSQLParam("@REPORT_PARAMS", SqlDbType.VarChar, 500, objItem.REPORT_PARAMS));
            _parameters.Add(BaseRoutine.CreateSQLParam("@REPORT_ID", SqlDbType.VarChar, 150, objItem.REPORT_ID));
            // Report content and error text use Int32.MaxValue as their size, so their length is
            // not capped at a fixed width.
            _parameters.Add(BaseRoutine.CreateSQLParam("@REPORT_VALUE", SqlDbType.VarChar, Int32.MaxValue, objItem.REPORT_VALUE));
            _parameters.Add(BaseRoutine.CreateSQLParam("@REPORT_MIMETYPE", SqlDbType.VarChar, 20, objItem.REPORT_MIMETYPE));
            _parameters.Add(BaseRoutine.CreateSQLParam("@REPORT_STATUS", SqlDbType.Int, 2, objItem.REPORT_STATUS));
            _parameters.Add(BaseRoutine.CreateSQLParam("@RESULTERR", SqlDbType.VarChar, Int32.MaxValue, objItem.RESULTERR));
            _sqlparam.SetSqlCustParameter(_parameters.ToArray());

            return _sqlparam;
        }

        /// <summary>
        /// Reads reports for a plant, optionally narrowed by request transaction id and status,
        /// newest ID first. It runs with a null transaction, so it is not tied to any open
        /// transaction on mSQL. A failed query throws, and no match returns an empty list.
        /// </summary>
        public List<EVTAVAN.ARC.Engine.Models.EUHUB_REPORTS> GetEUHubReportsByParam(SqlManager mSQL, string parPntID, string parRequestTransactionId, int? parReportStatus)
        {
            List<EVTAVAN.ARC.Engine.Models.EUHUB_REPORTS> _rec = new List<EVTAVAN.ARC.Engine.Models.EUHUB_REPORTS>();

            SqlParam SqlStatment = GetEUHUB_REPORTEx(parPntID, parRequestTransactionId, parReportStatus);
            SqlQueryResult SqlResultDataSet = mSQL.ExecuteQuery(SqlStatment.SqlString, SqlStatment.GetSqlCustParameter(), null);
            if (!SqlResultDataSet.IsSuccess)
                throw new Exception("GetEUHUB_REPORTEx Error " + SqlResultDataSet.ErrorMessageMini);
            //逐行解析数据，放入EUHUB_REPORTS列表
            if (SqlResultDataSet.Table.Rows.Count > 0)
            {
                for (int i = 0; i < SqlResultDataSet.Table.Rows.Count; i++)
                {
                    EVTAVAN.ARC.Engine.Models.EUHUB_REPORTS _recItem = new EVTAVAN.ARC.Engine.Models.EUHUB_REPORTS();
                    // If ConvertToLong returns null, GetValueOrDefault turns ID into 0; the same
                    // applies to REPORT_STATUS below.
                    _recItem.ID = BaseRoutine.ConvertToLong(SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("ID")].ToString().Trim()).GetValueOrDefault();
                    _recItem.PNTID = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("PNTID")].ToString().Trim();
                    _recItem.REQUEST_TRANSACTIONID = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REQUEST_TRANSACTIONID")].ToString().Trim();
                    _recItem.REPORT_TRANSACTIONID = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REPORT_TRANSACTIONID")].ToString().Trim();
                    _recItem.REPORT_TYPES = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REPORT_TYPES")].ToString().Trim();
                    _recItem.REPORT_PARAMS = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REPORT_PARAMS")].ToString().Trim();
                    _recItem.REPORT_ID = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REPORT_ID")].ToString().Trim();
                    _recItem.REPORT_VALUE = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REPORT_VALUE")].ToString().Trim();
                    _recItem.REPORT_MIMETYPE = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REPORT_MIMETYPE")].ToString().Trim();
                    _recItem.REPORT_STATUS = BaseRoutine.ConvertToInt(SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("REPORT_STATUS")].ToString().Trim()).GetValueOrDefault();
                    _recItem.RESULTERR = SqlResultDataSet.Table.Rows[i].ItemArray[SqlResultDataSet.Table.Columns.IndexOf("RESULTERR")].ToString().Trim();
                    _rec.Add(_recItem);
                }
            }

            SqlResultDataSet = null;
            return _rec;
        }

        //取得响应SQL语句
        public static SqlParam GetEUHUB_REPORTEx(string parPntid, string parRequestTransactionId, int? parReportStatus)
        {
            // Each optional filter is added only when supplied: a null or empty transaction id and
            // a null status add nothing. For example, ("P1", "", 2) gives "… WHERE PNTID =
            // @parPntid AND REPORT_STATUS = @REPORT_STATUS ORDER BY ID DESC".
            SqlParam _sqlparam = new SqlParam();
            List<SqlParameter> _parameters = new List<SqlParameter>();

            String _PlantBomSQL = "SELECT * FROM EUHUB_REPORTS WHERE PNTID = @parPntid";
            _parameters.Add(new SqlParameter() { ParameterName = "@parPntid", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPntid });

            if (!string.IsNullOrEmpty(parRequestTransactionId))
            {
                _PlantBomSQL += " AND REQUEST_TRANSACTIONID = @REQUEST_TRANSACTIONID";
                _parameters.Add(new SqlParameter() { ParameterName = "@REQUEST_TRANSACTIONID", SqlDbType = SqlDbType.VarChar, Size = 50, Value = parRequestTransactionId });

            }

            if (parReportStatus.HasValue)
            {
                _PlantBomSQL += " AND REPORT_STATUS = @REPORT_STATUS";
                _parameters.Add(new SqlParameter() { ParameterName = "@REPORT_STATUS", SqlDbType = SqlDbType.Int, Size = 5, Value = parReportStatus });
            }
            // ORDER BY ID DESC puts the newest report first in the list GetEUHubReportsByParam
            // returns.
            _PlantBomSQL += " ORDER BY ID DESC";

            _sqlparam.SqlString = _PlantBomSQL;
            _sqlparam.SetSqlCustParameter(_parameters.ToArray());

            return _sqlparam;
        }

        /// <summary>
        /// Closes the shared instance connection only when it exists and is not already closed, so
        /// calling this twice is harmless.
        /// </summary>
        public void CloseConnection()
        {
            if (_sqlConnection != null && _sqlConnection.State != ConnectionState.Closed)
                _sqlConnection.Close();
        }

        /// <summary>
        /// The _disposed flag makes repeat calls skip the release steps. The connection is closed
        /// before it is disposed, and then both cached insert commands are disposed if present.
        /// GC.SuppressFinalize runs on every call and stops the runtime from finalizing this
        /// object.
        /// </summary>
        public void Dispose()
        {
            if (!this._disposed)
            {
                CloseConnection();

                if (_sqlConnection != null)
                    _sqlConnection.Dispose();

                if (_cmdInsAWMSTUTR != null)
                    _cmdInsAWMSTUTR.Dispose();

                if (_cmdInsMESITEMSERNO != null)
                    _cmdInsMESITEMSERNO.Dispose();

                _disposed = true;
            }
            GC.SuppressFinalize(this);
        } //IDisposable
    }
    #endregion
}
