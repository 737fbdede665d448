/*
 * Hands out next numbers kept in database rows and queues print jobs, as methods of the partial
 * SqlManager class. Most methods read a stored counter or status, compute the next value in code,
 * then write it back with a second statement, returning the old or new value as a string.
 * GetNextCount is the shared counter engine: it locks its ADCCOUNT row with UPDLOCK and creates
 * the row on first use. SendtoPrint2 calls it inside its own transaction before inserting the
 * ADCPRINT row that InsertADCPRINT builds. Depending on the method, errors come back as the string
 * "KO", as message text, as an empty result or as a thrown exception, so each caller must check
 * the way its method reports.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        #region Routines

        /// <summary>
        /// Queues one print job in a single ReadCommitted transaction: a new PRINTER counter value
        /// and the ADCPRINT row either both persist or neither does. Returns "OK" after commit, or
        /// "KO" after rollback when the counter, the insert or anything else fails.
        /// </summary>
        public string SendtoPrint2(string XMLToPrint, string parLabelID, int parNumlab, string parPrinter, string parStaid, string parPlant)
        {
            string returnString = "KO";
            string Prnid = string.Empty;
            SqlParam sqlPar = new SqlParam();
            SqlNonQueryResult execSqlMiniResult = null;
            SqlTransaction sqlTransaction = null;
            try
            {
                // The transaction is passed to GetNextCount, so its UPDLOCK on the counter row is
                // held until Commit or Rollback. Two concurrent jobs therefore cannot get the same
                // printer id.
                sqlTransaction = BeginNewTransaction(IsolationLevel.ReadCommitted);
                // Uses the short overload: CNTVAL "0", no prefix, length 8. A fresh counter yields
                // ids like "00000001", which InsertADCPRINT parses back to the decimal 1.
                Prnid = GetNextCount(parPlant, "PRINTER", sqlTransaction);
                if (Prnid == "KO")
                {
                    // Throwing rather than returning sends control to the catch below, which rolls
                    // back the transaction opened above.
                    throw new ArcException("KO");
                }
                sqlPar = InsertADCPRINT(parPlant, Prnid, parLabelID, parStaid, parNumlab, XMLToPrint, parPrinter);
                // Runs on the same transaction; an unsuccessful result also ends in a rollback,
                // through the throw below.
                execSqlMiniResult = ExecuteNonQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter(), sqlTransaction);
                if (execSqlMiniResult.IsSuccess)
                {
                    returnString = "OK";
                }
                else
                {
                    throw new ArcException("KO");
                }
                // Commit happens only after both the counter step and the insert have succeeded.
                if(sqlTransaction!=null)
                    sqlTransaction.Commit();
                execSqlMiniResult = null;
                return returnString;
            }
            catch (Exception)
            {
                returnString = "KO";
                // Any exception lands here, including a non-numeric Prnid failing
                // Convert.ToDecimal in InsertADCPRINT. The rollback undoes the counter increment
                // together with the insert.
                if (sqlTransaction != null)
                    sqlTransaction.Rollback();
                return returnString;
            }
        }

        /// <summary>
        /// Builds a parameterized INSERT for one ADCPRINT row but does not run it; the caller
        /// executes it. parPlant, parPrnID, parLabelID, parStaid and parPrinter are trimmed, so
        /// they must be non-null, while XMLToPrint is stored untrimmed.
        /// </summary>
        public static SqlParam InsertADCPRINT(string parPlant, string parPrnID, string parLabelID, string parStaid, int parNumlab, string XMLToPrint, string parPrinter)
        {
            SqlParam sqlPar = new SqlParam();
            sqlPar.SqlString = "INSERT INTO ADCPRINT (PNTID,PRNID,LBLID,STAID,NUMLAB,STRXML,CREDAT,PRNNAM) VALUES (@PNTID,@PRNID,@LBLID,@STAID,@NUMLAB,@STRXML,@CREDAT,@PRNNAM)";
            // Size caps the text length sent for the VarChar and NVarChar parameters: 6 for plant,
            // 50 for label, 3 for status, 4000 for the XML and 100 for the printer name.
            SqlParameter[] SqlCustParameter = new SqlParameter[8];
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@PNTID";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 6;
            SqlCustParameter[0].Value = parPlant.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@PRNID";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.Decimal;
            // Parsed with the invariant culture, so a zero-padded counter string such as
            // "00000042" becomes 42. Text that is not a number throws FormatException.
            SqlCustParameter[1].Value = Convert.ToDecimal(parPrnID.Trim(), System.Globalization.CultureInfo.InvariantCulture);
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@LBLID";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 50;
            SqlCustParameter[2].Value = parLabelID.Trim();
            SqlCustParameter[3] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[3].ParameterName = "@STAID";
            SqlCustParameter[3].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[3].Size = 3;
            SqlCustParameter[3].Value = parStaid.Trim();
            SqlCustParameter[4] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[4].ParameterName = "@NUMLAB";
            SqlCustParameter[4].SqlDbType = System.Data.SqlDbType.Decimal;
            // The int label count is sent as a Decimal parameter.
            SqlCustParameter[4].Value = parNumlab;
            SqlCustParameter[5] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[5].ParameterName = "@STRXML";
            SqlCustParameter[5].SqlDbType = System.Data.SqlDbType.NVarChar;
            SqlCustParameter[5].Size = 4000;
            SqlCustParameter[5].Value = XMLToPrint;
            SqlCustParameter[6] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[6].ParameterName = "@CREDAT";
            SqlCustParameter[6].SqlDbType = System.Data.SqlDbType.DateTime;
            // The creation time comes from the local clock of the machine running this code, not
            // from the database server.
            SqlCustParameter[6].Value = System.DateTime.Now;
            SqlCustParameter[7] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[7].ParameterName = "@PRNNAM";
            SqlCustParameter[7].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[7].Size = 100;
            SqlCustParameter[7].Value = parPrinter.Trim();
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            return sqlPar;
        }
        /// <summary>
        /// Get Company Code
        /// </summary>
        public string GetCompanyCode(string plantId, ref string companyNumber)
        {
            // Resolves the company for a plant through a mapping kept in ADCCOMPANY, using PARAM1
            // first. When no row exists, it picks the plant's "ME" sub-company, or else the
            // incoming companyNumber, and inserts that mapping so later calls are answered by the
            // first query. On success it returns "OK" and overwrites companyNumber; otherwise it
            // returns error text and leaves companyNumber unchanged.
            string ret = "OK";
            string xcompanyNumber = string.Empty;
            bool retGeneric = true;
            SqlQueryResult execSqlResult = null;
            SqlQueryResult execSqlResult2 = null;
            SqlParam sqlPar = null;
            try
            {
                //get the data from DB
                sqlPar = GetADCCOMPANY(plantId, companyNumber, "COMPANY");
                // No transaction is passed, so this lookup and the insert further down run as
                // separate statements.
                execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter());
                //manage Database result
                if (execSqlResult.IsSuccess) //Request was correctly done
                {
                    if (execSqlResult.Table.Rows.Count > 0)
                    {//we have a result - return it
                        // If several rows match, only the first row's PARAM1 is used.
                        xcompanyNumber = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("PARAM1")].ToString().Trim();
                    }
                    else
                    {//create the result
                     //try to find a generic company 
                        xcompanyNumber = "";
                        // With no mapping row, the plant's sub-company of kind "ME" is tried next.
                        sqlPar = GetSUBCOMPANY(plantId, "ME");
                        execSqlResult2 = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter());
                        if (execSqlResult2.IsSuccess) //Request was correctly done
                        {
                            if (execSqlResult2.Table.Rows.Count > 0)
                            {//we have a result - return it
                                xcompanyNumber = execSqlResult2.Table.Rows[0].ItemArray[execSqlResult2.Table.Columns.IndexOf("COMPANY")].ToString().Trim();
                            }
                        }
                        execSqlResult2 = null;
                        //if no special Companys found - taken the internal company
                        if (string.IsNullOrEmpty(xcompanyNumber)) xcompanyNumber = companyNumber;
                        // The inserted mapping is keyed on the incoming companyNumber, with the
                        // resolved company as its value.
                        retGeneric = InsertADCCOMPANY(plantId, companyNumber, "COMPANY", xcompanyNumber, "", "", "", "");
                        if (!retGeneric) //Error
                        {
                            return "ERROR in InsertADCCOMPANY";
                        }
                    }
                }
                else //Error
                {
                    // xcompanyNumber stays empty on this path, so the check below replaces this
                    // text with the unknown-company message.
                    ret = "SQL Error GetCompanyCode: " + execSqlResult.ErrorMessage;
                }
                execSqlResult = null;
                if (string.IsNullOrEmpty(xcompanyNumber))
                {
                    ret = "Unknown company code " + companyNumber + " in table ADCCOMPANY";
                }
                else
                    companyNumber = xcompanyNumber;
            }
            catch (Exception error)
            {
                // Exceptions are turned into message text and never rethrown.
                ret = "ERROR IN GetCompanyCode: " + error.Message;
            }
            return ret;
        }

        /// <summary>
        /// Reads WRKNAM for a plant and machine group, narrowed by machine id when one is given,
        /// and splits it at the first '/'. The part before the slash is returned as the line and
        /// the part after goes out through valRank. Example: "L12/3" returns "L12" with valRank
        /// "3"; "L12" returns "L12" with valRank ""; no row or a failed query returns "" with
        /// valRank "".
        /// </summary>
        public string GetFDCMCMSTLinegroupe(string parPntid, string parMacgrp, string parMacid, ref string valRank, SqlTransaction sqlTransaction)
        {
            string valLineGroupe = string.Empty;
            string valLigne = string.Empty;
            string valRang = string.Empty;
            SqlQueryResult execSqlResult = null;
            SqlParam sqlPar = new SqlParam();
            SqlParameter[] SqlCustParameter = new SqlParameter[3];
            string tmpSql = "SELECT WRKNAM FROM FDCMCMST";
            tmpSql += " WHERE PNTID = @parPntid";
            tmpSql += " AND MACGRP = @parMacgrp";
            // The @parMacid parameter is always added below but is referenced in the SQL only when
            // parMacid is non-empty. parMacid.Trim() runs in either case, so parMacid must be
            // non-null.
            if (!string.IsNullOrEmpty(parMacid)) tmpSql += " AND MACID = @parMacid";
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@parPntid";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 6;
            SqlCustParameter[0].Value = parPntid.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@parMacgrp";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[1].Size = 20;
            SqlCustParameter[1].Value = parMacgrp.Trim();
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@parMacid";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 20;
            SqlCustParameter[2].Value = parMacid.Trim();
            sqlPar.SqlString = tmpSql;
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter(), sqlTransaction);
            //manage Database result
            if (execSqlResult.IsSuccess) //Request was correctly done
            {
                if (execSqlResult.Table.Rows.Count > 0)
                {
                    //we have a result - return it
                    valLineGroupe = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("WRKNAM")].ToString().Trim();
                }
            }
            execSqlResult = null;
            if (!string.IsNullOrEmpty(valLineGroupe))
            {
                // IndexOf > 0 excludes a slash at position 0, so "/3" goes to the else branch and
                // is returned whole as the line.
                if (valLineGroupe.IndexOf("/") > 0)
                {
                    valLigne = valLineGroupe.Substring(0, valLineGroupe.IndexOf("/"));
                    valRang = valLineGroupe.Substring(valLineGroupe.IndexOf("/") + 1);
                }
                else
                {
                    valLigne = valLineGroupe;
                    valRang = "";
                }
            }
            // valRank is always overwritten, with "" when nothing is found.
            valRank = valRang;
            return valLigne;
        }

        /// <summary>
        /// Passes a null transaction, so the read and the update run outside any transaction.
        /// </summary>
        public string GetNextLabelNbr(string parPntid, string parOrdType, string parOrdId, string parOperation)
        {
            return GetNextLabelNbr(parPntid, parOrdType, parOrdId, parOperation, null);
        }

        /// <summary>
        /// Reads the order's SLCID counter and writes back a value one higher for "+" or one lower
        /// for any other operation, never below 1. It returns the value as it was before the
        /// change. Example: SLCID "5" with "+" stores "6" and returns "5"; SLCID "1" with "-"
        /// computes 0, stores "1" and returns "1".
        /// </summary>
        public string GetNextLabelNbr(string parPntid, string parOrdType, string parOrdId, string parOperation, SqlTransaction sqlTransaction)
        {
            string newLabel_Nbr = string.Empty;
            string oldLabel_Nbr = string.Empty;
            SqlQueryResult execSqlResult;
            SqlParam sqlPar = new SqlParam();
            SqlParameter[] SqlCustParameter = new SqlParameter[3];
            string tmpSql = "SELECT SLCID FROM FDCWORHD";
            tmpSql += " WHERE PNTID = @parPntid";
            tmpSql += " AND ORDTYP = @parOrdType";
            tmpSql += " AND ORDID = @parOrdId";
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@parPntid";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 6;
            SqlCustParameter[0].Value = parPntid.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@parOrdType";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[1].Size = 6;
            SqlCustParameter[1].Value = parOrdType.Trim();
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@parOrdId";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 20;
            SqlCustParameter[2].Value = parOrdId.Trim();
            sqlPar.SqlString = tmpSql;
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter(), sqlTransaction);
            //manage Database result
            if (execSqlResult.IsSuccess) //Request was correctly done
            {
                // With no matching order row, oldLabel_Nbr stays empty.
                if (execSqlResult.Table.Rows.Count > 0)
                {
                    //we have a result - return it
                    oldLabel_Nbr = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("SLCID")].ToString().Trim();
                }
            }

            execSqlResult = null;

            try
            {
                // The conversion only tests the value. An empty or non-numeric SLCID, including
                // the missing-row case, throws FormatException and is replaced by "1", so a new
                // order starts at 1.
                Convert.ToInt32(oldLabel_Nbr, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (System.FormatException)//Error - take 1 as value
            {
                oldLabel_Nbr = "1";
            }
            // Only the exact string "+" increments; every other value, including null, decrements.
            if (parOperation == "+")
                newLabel_Nbr = Convert.ToString(Convert.ToInt32(oldLabel_Nbr, System.Globalization.CultureInfo.InvariantCulture) + 1, System.Globalization.CultureInfo.InvariantCulture);
            else
                newLabel_Nbr = Convert.ToString(Convert.ToInt32(oldLabel_Nbr, System.Globalization.CultureInfo.InvariantCulture) - 1, System.Globalization.CultureInfo.InvariantCulture);

            // Clamps the result at 1, so decrementing never produces zero or a negative number.
            if (Convert.ToInt32(newLabel_Nbr, System.Globalization.CultureInfo.InvariantCulture) < 1) newLabel_Nbr = "1";

            sqlPar = new SqlParam();
            // The update matches the same three keys as the read. When no row exists it changes
            // nothing, and "1" is still returned.
            sqlPar.SqlString = "UPDATE  FDCWORHD SET SLCID = @SLCID, UPDDAT = @UPDDAT";
            sqlPar.SqlString += " WHERE  pntid = @parPntid  and ORDTYP = @parOrdType and ORDID = @parOrdId";

            SqlCustParameter = new SqlParameter[5];
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@parPntid";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 6;
            SqlCustParameter[0].Value = parPntid.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@parOrdType";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[1].Size = 6;
            SqlCustParameter[1].Value = parOrdType.Trim();
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@parOrdId";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 20;
            SqlCustParameter[2].Value = parOrdId.Trim();
            SqlCustParameter[3] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[3].ParameterName = "@SLCID";
            SqlCustParameter[3].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[3].Size = 6;
            // Stored as text, matching how SLCID is read back above.
            SqlCustParameter[3].Value = newLabel_Nbr;
            SqlCustParameter[4] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[4].ParameterName = "@UPDDAT";
            SqlCustParameter[4].SqlDbType = System.Data.SqlDbType.DateTime;
            SqlCustParameter[4].Value = System.DateTime.Now;
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            // The update's result is not examined, so the returned number does not show whether
            // the write succeeded.
            ExecuteNonQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter(), sqlTransaction);

            return oldLabel_Nbr;
        }

        /// <summary>
        /// Claims one free serial number from MESSNLIST. It selects one SNID with STAID '0' for the
        /// order and pack type (and item type when given), sets that row's STAID to '1' and returns
        /// the SNID. Returns "" when no free row exists or the query fails. Neither statement runs
        /// in a transaction or uses a lock hint.
        /// </summary>
        public string GetNextSNListNbr(string parOrdId, string parPacktyp, string parItemType)
        {
            string newSNList_Nbr = string.Empty;
            SqlQueryResult execSqlResult = null;
            SqlParam sqlPar = new SqlParam();
            SqlParameter[] SqlCustParameter = new SqlParameter[3];
            // TOP(1) without ORDER BY takes whichever matching row the server returns first.
            string tmpSql = "SELECT TOP(1) SNID FROM MESSNLIST";
            tmpSql += " WHERE ORDID = @parOrdId";
            tmpSql += " AND PACKTYP = @parPacktyp";
            if (!string.IsNullOrEmpty(parItemType)) tmpSql += " AND ITEMTYP = @parItemType";
            tmpSql += " AND STAID = '0'";
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@parOrdId";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 30;
            SqlCustParameter[0].Value = parOrdId.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@parPacktyp";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[1].Size = 10;
            SqlCustParameter[1].Value = parPacktyp.Trim();
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@parItemType";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 10;
            // parItemType.Trim() runs even when the item type filter is left out of the SQL, so
            // parItemType must be non-null.
            SqlCustParameter[2].Value = parItemType.Trim();
            sqlPar.SqlString = tmpSql;
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter());
            //manage Database result
            if (execSqlResult.IsSuccess) //Request was correctly done
            {
                if (execSqlResult.Table.Rows.Count > 0)
                {
                    //we have a result - return it
                    newSNList_Nbr = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("SNID")].ToString().Trim();
                }
            }

            execSqlResult = null;

            sqlPar = new SqlParam();
            // The update filters on order, pack type and SNID only; the item type used to choose
            // the row is not part of it.
            sqlPar.SqlString = "UPDATE  MESSNLIST SET STAID = '1'";
            sqlPar.SqlString += " WHERE ORDID = @parOrdId";
            sqlPar.SqlString += " AND PACKTYP = @parPacktyp";
            sqlPar.SqlString += " AND SNID = @newSNList_Nbr";
            SqlCustParameter = new SqlParameter[3];
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@parOrdId";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 30;
            SqlCustParameter[0].Value = parOrdId.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@parPacktyp";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[1].Size = 10;
            SqlCustParameter[1].Value = parPacktyp.Trim();
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@newSNList_Nbr";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 50;
            SqlCustParameter[2].Value = newSNList_Nbr.Trim();
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            // The result is not examined. When no SNID was found, the update runs with an empty
            // SNID value.
            ExecuteNonQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter());

            return newSNList_Nbr;
        }

        /// <summary>
        /// Increments the order's CNTSPLIT counter and returns the new value, zero-padded to at
        /// least two digits. Example: CNTSPLIT 4 stores 5 and returns "05"; 12 stores 13 and
        /// returns "13"; a missing row or non-numeric value counts as 0 and returns "01". Unlike
        /// GetNextLabelNbr it returns the new value, and it uses no transaction.
        /// </summary>
        public string GetNextSplitNbr(string parPntid, string parOrdType, string parOrdId)
        {
            string newSplit_Nbr = string.Empty;
            string oldSplit_Nbr = string.Empty;
            SqlQueryResult execSqlResult = null;
            SqlParam sqlPar = new SqlParam();
            SqlParameter[] SqlCustParameter = new SqlParameter[3];
            string tmpSql = "SELECT CNTSPLIT FROM FDCWORHD";
            tmpSql += " WHERE PNTID = @parPntid";
            tmpSql += " AND ORDTYP = @parOrdType";
            tmpSql += " AND ORDID = @parOrdId";
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@parPntid";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 6;
            SqlCustParameter[0].Value = parPntid.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@parOrdType";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[1].Size = 6;
            SqlCustParameter[1].Value = parOrdType.Trim();
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@parOrdId";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 20;
            SqlCustParameter[2].Value = parOrdId.Trim();
            sqlPar.SqlString = tmpSql;
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter());
            //manage Database result
            if (execSqlResult.IsSuccess) //Request was correctly done
            {
                if (execSqlResult.Table.Rows.Count > 0)
                {
                    //we have a result - return it
                    oldSplit_Nbr = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("CNTSPLIT")].ToString().Trim();
                }
            }

            execSqlResult = null;

            try
            {
                // The bare catch covers every conversion failure, including overflow, not only
                // FormatException.
                Convert.ToInt32(oldSplit_Nbr, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch //Error - take 0 as value
            {
                oldSplit_Nbr = "0";
            }
            // The increment is done in int, so a stored value near Int32.MaxValue would overflow
            // here outside the try.
            newSplit_Nbr = Convert.ToString(Convert.ToInt32(oldSplit_Nbr, System.Globalization.CultureInfo.InvariantCulture) + 1, System.Globalization.CultureInfo.InvariantCulture);

            sqlPar = new SqlParam();
            sqlPar.SqlString = "UPDATE  FDCWORHD SET CNTSPLIT = @CNTSPLIT, UPDDAT = @UPDDAT";
            sqlPar.SqlString += " WHERE  pntid = @parPntid  and ORDTYP = @parOrdType and ORDID = @parOrdId";
            SqlCustParameter = new SqlParameter[5];
            SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[0].ParameterName = "@parPntid";
            SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[0].Size = 6;
            SqlCustParameter[0].Value = parPntid.Trim();
            SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[1].ParameterName = "@parOrdType";
            SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[1].Size = 6;
            SqlCustParameter[1].Value = parOrdType.Trim();
            SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[2].ParameterName = "@parOrdId";
            SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
            SqlCustParameter[2].Size = 20;
            SqlCustParameter[2].Value = parOrdId.Trim();
            SqlCustParameter[3] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[3].ParameterName = "@CNTSPLIT";
            SqlCustParameter[3].SqlDbType = System.Data.SqlDbType.Int;
            // CNTSPLIT is written as an Int parameter, while the returned value is text.
            SqlCustParameter[3].Value = Convert.ToInt32(newSplit_Nbr, System.Globalization.CultureInfo.InvariantCulture);
            SqlCustParameter[4] = new System.Data.SqlClient.SqlParameter();
            SqlCustParameter[4].ParameterName = "@UPDDAT";
            SqlCustParameter[4].SqlDbType = System.Data.SqlDbType.DateTime;
            SqlCustParameter[4].Value = System.DateTime.Now;
            sqlPar.SetSqlCustParameter(SqlCustParameter);
            // The update result is not examined; with no matching row nothing is stored, and "01"
            // is still returned.
            ExecuteNonQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter());

            // Zero-pad to two digits
            newSplit_Nbr = newSplit_Nbr.PadLeft(2, '0');

            // PadLeft never shortens, so values of three or more digits, such as "100", are
            // returned unchanged.
            return newSplit_Nbr;
        }

        /// <summary>
        /// CNTVAL "0" means no CNTVAL filter; these arguments also give no prefix and a counter
        /// length of 8.
        /// </summary>
        public string GetNextCount(string parPntid, string parType, SqlTransaction transaction)
        {
            return GetNextCount(parPntid, parType, "0", "", "8", transaction);
        }

        /// <summary>
        /// Same defaults as above, without a transaction.
        /// </summary>
        public string GetNextCount(string parPntid, string parType)
        {
            return GetNextCount(parPntid, parType, "0", "", "8");
        }

        /// <summary>
        /// Forwards with a null transaction, so the read, the insert and the update each run on
        /// their own.
        /// </summary>
        public string GetNextCount(string parPntid, string parType, string parCntVal, string parPrefix, string parCntlen)
        {
            return GetNextCount(parPntid, parType, parCntVal, parPrefix, parCntlen, null);
        }

        /// <summary>
        /// Returns the current value of the ADCCOUNT counter for a plant and type (and CNTVAL
        /// unless it is "0"), formatted with prefix and zero padding, and stores the next value.
        /// Returns "KO" on any failure. Example with length "8" and no prefix on a new row: the
        /// call returns "00000001" and stores 2; the next call returns "00000002" and stores 3.
        /// </summary>
        public string GetNextCount(string parPntid, string parType, string parCntVal, string parPrefix, string parCntlen, SqlTransaction Sqltransaction)
        {
            string outCount = string.Empty;
            string outLen = string.Empty;
            string outCountKey = string.Empty;
            string xCNTID = string.Empty;
            string xStartP = string.Empty;
            string xStopP = string.Empty;
            try
            {
                //GET  the row from the database - eventually create a new key
                string tmpSql = " SELECT CNTID,PREFIX,CNTLEN,STRPOS,STPPOS FROM ADCCOUNT  WITH (UPDLOCK, INDEX(PK_ADCCOUNT))";
                // UPDLOCK on the primary-key index takes an update lock on the matched row. When a
                // transaction is passed, the lock lasts until commit or rollback, so concurrent
                // callers wait instead of reading the same CNTID. Without a transaction, the lock
                // ends with the SELECT.
                tmpSql = tmpSql + " where PNTID=@parPntid";
                tmpSql = tmpSql + " and CNTTYP=@parType";
                // For CNTVAL "0" the filter is left out and any row of the plant and type matches;
                // the update further down applies the same rule.
                if (parCntVal != "0") { tmpSql = tmpSql + " and CNTVAL=@parCntVal"; }
                SqlParameter[] SqlCustParameter = new SqlParameter[3];
                SqlCustParameter[0] = new System.Data.SqlClient.SqlParameter();
                SqlCustParameter[0].ParameterName = "@parPntid";
                SqlCustParameter[0].SqlDbType = System.Data.SqlDbType.VarChar;
                SqlCustParameter[0].Value = parPntid ?? string.Empty;
                SqlCustParameter[1] = new System.Data.SqlClient.SqlParameter();
                SqlCustParameter[1].ParameterName = "@parType";
                SqlCustParameter[1].SqlDbType = System.Data.SqlDbType.VarChar;
                SqlCustParameter[1].Value = parType ?? string.Empty;
                SqlCustParameter[2] = new System.Data.SqlClient.SqlParameter();
                SqlCustParameter[2].ParameterName = "@parCntVal";
                SqlCustParameter[2].SqlDbType = System.Data.SqlDbType.VarChar;
                SqlCustParameter[2].Value = parCntVal ?? string.Empty;
                SqlParam sqlPar = new SqlParam();
                sqlPar.SqlString = tmpSql;
                sqlPar.SetSqlCustParameter(SqlCustParameter);

                SqlQueryResult execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter(), Sqltransaction);
                //evaluate the result
                if (execSqlResult.IsSuccess) //Request was correctly done
                {
                    if (execSqlResult.Table.Rows.Count == 0) //the row is not existent
                    {
                        // create now the serial code counter row
                        DateTime ret_CUSCRE;
                        ret_CUSCRE = new DateTime();
                        xStartP = "1";
                        xStopP = "9";
                        // The upper bound is all nines, filling the digits left after the prefix.
                        // Example: length "8" with prefix "AB" gives "999999", and without a
                        // prefix "99999999". A non-numeric parCntlen throws here and ends in "KO".
                        if (!string.IsNullOrEmpty(parPrefix)) xStopP = xStopP.PadLeft(Convert.ToInt32(parCntlen, System.Globalization.CultureInfo.InvariantCulture)-parPrefix.Length, '9');
                        else xStopP = xStopP.PadLeft(Convert.ToInt32(parCntlen, System.Globalization.CultureInfo.InvariantCulture), '9');
                        // The new row starts at "1"; if the insert fails, "KO" is returned before
                        // any update.
                        if (!InsertADCCOUNT(parPntid, parCntVal, parType, "02", "0", "1", xStartP, xStopP, "0", ret_CUSCRE, parCntlen, parPrefix, Sqltransaction))
                        {
                            outCountKey = "KO";
                            return outCountKey;
                        }
                        // For a new row, the prefix and length come from the arguments.
                        // outCountKey stays empty and is set to the start value below.
                        outLen = parCntlen;
                        outCount = parPrefix;
                    }
                    else
                    {
                        // For an existing row, CNTID holds the value handed out by this call;
                        // prefix, bounds and length come from the same row.
                        outCount = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("PREFIX")].ToString();
                        outCountKey = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("CNTID")].ToString();
                        xStartP = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("STRPOS")].ToString();
                        xStopP = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("STPPOS")].ToString();
                        outLen = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("CNTLEN")].ToString();
                    }
                }
                else //Error
                    return "KO";
                execSqlResult = null;

                // An empty start becomes "1", and an empty key (new row or empty CNTID) takes the
                // start value, so the first number handed out equals the start.
                if (string.IsNullOrEmpty(xStartP)) xStartP = "1";
                if (string.IsNullOrEmpty(outCountKey)) outCountKey = xStartP;

                //add one to get the next serial number return the actualise value
                xCNTID = Convert.ToString(Convert.ToDecimal(outCountKey, System.Globalization.CultureInfo.InvariantCulture) + 1, System.Globalization.CultureInfo.InvariantCulture);
                // When the incremented value reaches or passes the stop value, the stored next
                // value goes back to the start. Example: with start 1 and stop 99999999, a current
                // value of 99999998 is returned and 1 is stored, so the highest number handed out
                // is one below the stop.
                if (Convert.ToDecimal(xCNTID, System.Globalization.CultureInfo.InvariantCulture) >= Convert.ToDecimal(xStopP, System.Globalization.CultureInfo.InvariantCulture))
                {
                    //reset to inital value
                    xCNTID = xStartP;
                }
                if (string.IsNullOrEmpty(outLen)) outLen = "0";
                // An empty or zero length leaves the number unpadded. Otherwise the padding fills
                // the length minus the prefix length, and a longer number is left as is. A prefix
                // longer than the length gives a negative width; PadLeft then throws and the outer
                // catch returns "KO".
                if (Convert.ToInt32(outLen, System.Globalization.CultureInfo.InvariantCulture) > 0)
                {
                    if (!string.IsNullOrEmpty(outCount)) outCountKey = outCountKey.PadLeft(Convert.ToInt32(outLen, System.Globalization.CultureInfo.InvariantCulture)-outCount.Length, '0');
                    else  outCountKey = outCountKey.PadLeft(Convert.ToInt32(outLen, System.Globalization.CultureInfo.InvariantCulture), '0');
                }
                // Example: prefix "AB" with length 8 turns "1" into "000001" and then "AB000001".
                if (!string.IsNullOrEmpty(outCount)) outCountKey = outCount + outCountKey;
 
                //update the count number in database
                try
                {
                    SqlCommand sqlCmd = null;
                    // The update is keyed like the read above: on plant and type, and on CNTVAL
                    // unless it is "0".
                    sqlCmd = new SqlCommand(" UPDATE ADCCOUNT set CNTID=@CNTID where PNTID=@parPntid and CNTTYP=@parType" + (parCntVal != "0" ? " and CNTVAL=@parCntVal" : ""));
                    // CNTID is written as text, and the next call parses it with Convert.ToDecimal
                    // above.
                    sqlCmd.Parameters.Add("@CNTID", SqlDbType.VarChar).Value = xCNTID;
                    sqlCmd.Parameters.Add("@parPntid", SqlDbType.VarChar).Value = parPntid ?? string.Empty;
                    sqlCmd.Parameters.Add("@parType", SqlDbType.VarChar).Value = parType ?? string.Empty;
                    sqlCmd.Parameters.Add("@parCntVal", SqlDbType.VarChar).Value = parCntVal ?? string.Empty;
                    // Runs directly on _sqlConnection rather than through ExecuteNonQuery.
                    // CheckConnection is called first, and the command joins Sqltransaction when
                    // one is given so the write stays under the row lock taken by the SELECT.
                    CheckConnection();
                    sqlCmd.Connection = _sqlConnection;
                    if (Sqltransaction != null)
                    {
                        sqlCmd.Transaction = Sqltransaction;
                    }
                    // The number of affected rows is not checked.
                    sqlCmd.ExecuteNonQuery();
                }
                catch
                {
                    // A failed update turns the already formatted number into "KO", so a value
                    // whose successor was not stored is not handed out.
                    outCountKey = "KO";
                }

            }
            catch 
            {
                // Catches conversion failures, negative padding widths and any other exception
                // from the read or insert, and reports them all as "KO".
                outCountKey = "KO";
            }
            return outCountKey;
        }

        /// <summary>
        /// Works out the key for a package. It uses a product id from the bill-of-material data
        /// when one exists for the material and pack level. Otherwise it builds a key from the
        /// PACKDEC row of ADCCONFIG: an SSCC base (one digit plus company) or a check-digited GTIN.
        /// Returns "" when neither path yields a value; forbidden packaging, inconsistent master
        /// data and SQL errors throw.
        /// </summary>
        public string GetCompleteProdidSscc(string parPlant, string parPorW, string parMatid, string parCompany, string parPackUom, string parKeyval, bool parHomogeneous, bool parComplete, SqlTransaction transaction)
        {
            SqlParam sqlPar = null;
            SqlQueryResult execSqlResult = null;
            bool retBomQuantityUom = false;
            string outVge = string.Empty;
            string outKeyval = string.Empty;
            string outCompan = string.Empty;
            string outEAN = string.Empty;
            string outPack = string.Empty;
            string outComplete = string.Empty;
            string outCheckyPack = string.Empty;
            string outCheckyComplete = string.Empty;
            string xPackComplete = string.Empty;
            string xCheckyPackComplete = string.Empty; ;
            string xPackCode = string.Empty;
            string xCheckyCode = string.Empty;
            string xSecKey = string.Empty;
            // The bill-of-material lookup happens only when both material and pack unit are given;
            // otherwise retBomQuantityUom stays false and the ADCCONFIG path runs.
            if (!string.IsNullOrEmpty(parMatid) && !string.IsNullOrEmpty(parPackUom))
            {
                //Try to find prodid en FDCBOMDT
                retBomQuantityUom = true;
                sqlPar = GetWDCBOMDT(parPlant, "", parMatid, parPackUom);
                execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter(), transaction);
                if (!execSqlResult.IsSuccess) throw new Exception("FDCBOMDT Error : MATID:"+parMatid+ " Level:"+ parPackUom+" " + execSqlResult.ErrorMessageMini);

                if (execSqlResult.Table.Rows.Count > 0)
                {
                    outCompan = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("HDCOMPANY")].ToString();
                    // A non-empty HDCOMPANY replaces the caller's company for the rest of this
                    // method.
                    if (!string.IsNullOrEmpty(outCompan)) parCompany = outCompan;
                    outVge = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("DTPRODID")].ToString();
                    outKeyval = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("DTKEYVAL")].ToString();
                    // An empty DTKEYVAL takes the order's parKeyval. A non-empty DTKEYVAL that
                    // differs from a non-empty parKeyval throws.
                    if (string.IsNullOrEmpty(outKeyval) && !string.IsNullOrEmpty(parKeyval)) outKeyval = parKeyval;
                    if (!string.IsNullOrEmpty(outKeyval))
                    {
                        if (!string.IsNullOrEmpty(parKeyval) && outKeyval != parKeyval) throw new ArcException("Inconsistency between order and master data: " + parKeyval + " / " + outKeyval);
                    }
                    // A non-empty product id becomes the result and skips the configuration path;
                    // an empty one sends control to it.
                    if (!string.IsNullOrEmpty(outVge))
                    {
                        xSecKey = outVge;
                    }
                    else
                    {
                        retBomQuantityUom = false;
                    }
                }
                else
                {
                    // Without a bill-of-material row, the configuration path runs only for key
                    // type "SSCC"; for any other key type the method returns "". outVge is always
                    // empty at this point.
                    if (string.IsNullOrEmpty(outVge) && parKeyval == "SSCC")
                    {
                        retBomQuantityUom = false;
                    }
                }
                execSqlResult = null;
            }

            if (!retBomQuantityUom)
            {
                //Read from ADCCONFIG the format of Prodid - SSCC
                sqlPar = GetADCCONFIG(parPlant, "PACKDEC", parPorW, parPackUom);
                execSqlResult = ExecuteQuery(sqlPar.SqlString, sqlPar.GetSqlCustParameter(), transaction);
                if (!execSqlResult.IsSuccess) throw new Exception("SQL error when GetADCCONFIG " + execSqlResult.ErrorMessage);
                // A configuration row is required; without one the method throws rather than
                // returning "".
                if (execSqlResult.Table.Rows.Count == 0) throw new ArcException("Table ADCCONFIG is empty " + execSqlResult.ErrorMessage);
                outPack = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("USERFLD1")].ToString();
                outComplete = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("USERFLD2")].ToString();
                outCheckyPack = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("USERFLD3")].ToString();
                outCheckyComplete = execSqlResult.Table.Rows[0].ItemArray[execSqlResult.Table.Columns.IndexOf("USERFLD4")].ToString();
                execSqlResult = null;

                // Homogeneous packaging reads the check code from USERFLD3, otherwise from
                // USERFLD4.
                if (parHomogeneous) { xCheckyPackComplete = outCheckyPack; } else { xCheckyPackComplete = outCheckyComplete; };
                xCheckyCode = xCheckyPackComplete;
                // A three-character value holds a two-character code plus one digit, used below as
                // the key's leading digit. Values of other lengths are compared whole, so "N" and
                // "D" match as single letters.
                if (xCheckyPackComplete.Length == 3) xCheckyCode = xCheckyPackComplete.Substring(0, 2);

                // Complete packaging reads the pack code from USERFLD1, otherwise from USERFLD2.
                if (parComplete) { xPackComplete = outPack; } else { xPackComplete = outComplete; };
                xPackCode = xPackComplete;
                if (xPackComplete.Length == 3) xPackCode = xPackComplete.Substring(0, 2);

                // Code "N" rejects the packaging, "D" defers to the pack code, "00" builds an SSCC
                // base and "01" builds a GTIN. Any other code leaves xSecKey unchanged, which is
                // "" on this path.
                switch (xCheckyCode)
                {
                    case "N":
                        throw new ArcException("Homogene packaging for Level " + parPackUom + " is not allowed: " + xCheckyPackComplete);
                    case "D":
                        switch (xPackCode)
                        {
                            case "N":
                                throw new ArcException("Not Complete packaging for Level " + parPackUom + " is not allowed: " + xPackComplete);
                            case "D":
                                throw new ArcException("Not Complete packaging for Level " + parPackUom + " is not allowed: " + xPackComplete);
                            case "00":
                                // Example: pack value "003" with company "1234567" gives
                                // "31234567".
                                xSecKey = xPackComplete.Substring(2, 1) + parCompany;
                                outKeyval = "SSCC";
                                break;
                            case "01":
                                if (string.IsNullOrEmpty(outVge))
                                    throw new ArcException("GTIN is undefined when trying to create SGTIN number");
                                // The GTIN's first character is replaced by the configured digit,
                                // its last character is dropped, and the rest goes to
                                // BaseRoutine.AddGS1CheckDigit. Example: digit "5" and outVge
                                // "1234" give outEAN "5234", and "523" is passed on.
                                outEAN = xPackComplete.Substring(2, 1) + outVge.Substring(1);
                                xSecKey = BaseRoutine.AddGS1CheckDigit(outEAN.Substring(0, outEAN.Length - 1));
                                outKeyval = "GTIN-96";
                                break;
                        }
                        // An unknown pack code under "D" leaves xSecKey empty.
                        break;
                    case "00":
                        // Same SSCC construction as under "D", taking the digit from the check
                        // value instead of the pack value.
                        xSecKey = xCheckyPackComplete.Substring(2, 1) + parCompany;
                        outKeyval = "SSCC";
                        break;
                    case "01":
                        if (string.IsNullOrEmpty(outVge))
                            throw new ArcException("GTIN is undefined when trying to create SGTIN number");
                        // Same GTIN construction as under "D", taking the digit from the check
                        // value.
                        outEAN = xCheckyPackComplete.Substring(2, 1) + outVge.Substring(1);
                        xSecKey = BaseRoutine.AddGS1CheckDigit(outEAN.Substring(0, outEAN.Length - 1));
                        outKeyval = "GTIN-96";
                        break;
                }
            }

            // outKeyval is set on several paths, but only xSecKey is returned.
            return xSecKey;
        }

        /// <summary>
        /// Forwards every argument unchanged to the fuller GetNextSerialNo_v3 overload and passes
        /// "" as its extra last argument.
        /// </summary>
        public string GetNextSerialNo_v3(string parPlant, string parOrdtyp, string parOrdid, string parOrdlinid, string parOrdsplit, string parLotno,
                                 string parProdid, string parMatid, string parKeyval, string parCompany, string parMacgrp,
                                 string parPorW, string parPackUom, bool parHomogeneous, bool parComplete,
                                 string parSNTyp, string parSerialRandom, string parPrefix, string parPrefix1, string parPrefix2, string parFormat,
                                 ref string packGTIN, ref string packSerialNumber,
                                 SqlTransaction transaction)
        {
            return GetNextSerialNo_v3(parPlant, parOrdtyp, parOrdid, parOrdlinid, parOrdsplit, parLotno, 
                                      parProdid, parMatid, parKeyval, parCompany, parMacgrp, parPorW, parPackUom, 
                                      parHomogeneous, parComplete, parSNTyp, parSerialRandom, parPrefix, parPrefix1, parPrefix2, parFormat, 
                                      ref packGTIN, ref packSerialNumber, 
                                      transaction,"");
        }
        #endregion
    }
}
