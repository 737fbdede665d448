/*
 * Builds and runs a one-row lookup query and builds a parameterized INSERT for table FDCWORDT, as
 * part of the partial SqlManager class. GetFileRequest puts together a "select top 1" statement
 * from a table name, an optional plant filter, up to six key columns with operator-prefixed values
 * and up to three output columns. It runs the statement through ExecuteQuery on the caller's
 * transaction and packs the three column values into one pipe-separated string, using "$" for
 * anything absent. GetTokenAt reads that format back: it returns one pipe-separated token and
 * turns a "$" token into an empty string. The InsertFDCWORDT overloads fill in defaults and all
 * end in the widest overload, which builds the statement and its 38 named parameters and returns
 * them as a SqlParam without executing anything.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;  

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager:IDisposable
    {
        #region - GetFileRequest  
        /// <summary>
        /// Get FileRequest
        /// </summary>
        /// <param name="parFileName"></param>
        /// <param name="parPlantID"></param>
        /// <param name="parClef1"></param>
        /// <param name="valClef1"></param>
        /// <param name="parClef2"></param>
        /// <param name="valClef2"></param>
        /// <param name="parClef3"></param>
        /// <param name="valClef3"></param>
        /// <param name="parClef4"></param>
        /// <param name="valClef4"></param>
        /// <param name="parClef5"></param>
        /// <param name="valClef5"></param>
        /// <param name="parClef6"></param>
        /// <param name="valClef6"></param>
        /// <param name="varSel1"></param>
        /// <param name="varSel2"></param>
        /// <param name="varSel3"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public string GetFileRequest(string parFileName, string parPlantID, string parClef1, string valClef1, string parClef2, string valClef2, string parClef3, string valClef3, string parClef4, string valClef4, string parClef5, string valClef5, string parClef6, string valClef6, string varSel1, string varSel2, string varSel3, SqlTransaction transaction)
        {
            // RsqlSel collects the select list, RsqlParamText the key conditions, RsqlCommandText
            // the full statement and RsqlSsample the pipe-joined answer. RsqlResultTest holds each
            // column value while it is checked for emptiness.
            string RsqlCommandText = string.Empty;
            string RsqlParamText = string.Empty;
            string RsqlSel = string.Empty;
            string RsqlResultTest = string.Empty;
            string RsqlSsample = string.Empty;
            try 
            {            
                // Quotes   //
                valClef1 = EscapeSqlValue(valClef1);
                // The six key values and the plant ID pass through EscapeSqlValue before they are
                // placed between single quotes below. The table name, the key column names and the
                // three select expressions are concatenated exactly as given.
                valClef2 = EscapeSqlValue(valClef2);
                valClef3 = EscapeSqlValue(valClef3);
                valClef4 = EscapeSqlValue(valClef4);
                valClef5 = EscapeSqlValue(valClef5);
                valClef6 = EscapeSqlValue(valClef6);
                parPlantID = EscapeSqlValue(parPlantID);
                // Select   //
                RsqlSel = "*";
                // An output column counts as requested only when it is neither "$" nor null/empty.
                // If column 1 is not requested but column 2 or 3 is, a literal null takes its
                // place, so each requested value always lands at the same index (0, 1 or 2) in the
                // result row. Example: varSel1 "$", varSel2 "A", varSel3 "$" gives "null,A".
                if ((varSel1 != "$") && (string.IsNullOrEmpty(varSel1) == false))  RsqlSel = varSel1;
                else if (((varSel2 != "$") && (string.IsNullOrEmpty(varSel2) == false)) || ((varSel3 != "$") && (string.IsNullOrEmpty(varSel3) == false))) RsqlSel = "null";
                // Same rule for slot 2: a null placeholder is added when only column 3 follows.
                // Example: varSel1 "X", varSel2 "$", varSel3 "Y" gives "X" here, then "X,null",
                // then "X,null,Y" on the next line. With none of the three requested the list
                // stays "*", and no column is read back later.
                if ((varSel2 != "$") && (string.IsNullOrEmpty(varSel2) == false)) RsqlSel = RsqlSel + "," + varSel2;
                else if ((varSel3 != "$") && (string.IsNullOrEmpty(varSel3) == false)) RsqlSel = RsqlSel + ",null";
                // Column 3 is appended last. The earlier placeholders keep it at index 2 of the
                // row, which the reading code below relies on.
                if ((varSel3 != "$") && (string.IsNullOrEmpty(varSel3) == false)) RsqlSel = RsqlSel + "," + varSel3;
                // Where Clef   //
                RsqlParamText = " ";
                // Clef 1   //
                if ((parClef1 != "$") && (string.IsNullOrEmpty(parClef1) == false))
                {
                    // An empty value still adds a condition: it matches the column against an
                    // empty string, so a key is skipped only through its column name ("$" or
                    // empty), never through its value.
                    if (valClef1.Length > 0)
                    {
                        // The first character of the value selects the operator: "!" gives <>, "<"
                        // gives <, ">" gives >, and that character is removed from the compared
                        // text. Any other first character gives = with the whole value. Example:
                        // parClef1 "QTY", valClef1 ">100" gives (QTY>'100'). Every comparison is
                        // against a quoted literal.
                        switch (valClef1.Substring(0, 1))
                        {
                            case "!":
                                // Key 1 is written without a leading "and", because it is always
                                // the first condition when present.
                                RsqlParamText = RsqlParamText + " (" + parClef1 + "<>'" + valClef1.Substring(1) + "')";
                                break;
                            case "<":
                                RsqlParamText = RsqlParamText + " (" + parClef1 + "<'" + valClef1.Substring(1) + "')";
                                break;
                            case ">":
                                RsqlParamText = RsqlParamText + " (" + parClef1 + ">'" + valClef1.Substring(1) + "')";
                                break;
                            default:
                                RsqlParamText = RsqlParamText + " (" + parClef1 + "='" + valClef1 + "')";
                                break;
                        }
                    }
                    else
                        RsqlParamText = RsqlParamText + " (" + parClef1 + "='')";
                }
                // Clef 2   //
                if ((parClef2 != "$") && (string.IsNullOrEmpty(parClef2) == false))
                {
                    // From key 2 on, each condition is written with a leading "and". When key 1 is
                    // skipped, that leading "and" is stripped after all keys are processed.
                    if (valClef2.Length > 0)
                    {
                        switch (valClef2.Substring(0, 1))
                        {
                            case "!":
                                RsqlParamText = RsqlParamText + " and (" + parClef2 + "<>'" + valClef2.Substring(1) + "')";
                                break;
                            case "<":
                                RsqlParamText = RsqlParamText + " and (" + parClef2 + "<'" + valClef2.Substring(1) + "')";
                                break;
                            case ">":
                                RsqlParamText = RsqlParamText + " and(" + parClef2 + ">'" + valClef2.Substring(1) + "')";
                                break;
                            default:
                                RsqlParamText = RsqlParamText + " and (" + parClef2 + "='" + valClef2 + "')";
                                break;
                        }
                    }
                    else
                        RsqlParamText = RsqlParamText + " and (" + parClef2 + "='')";
                }
                // Clef 3   //
                if ((parClef3 != "$") && (string.IsNullOrEmpty(parClef3)==false))
                {
                    // Keys 3 to 6 repeat the same prefix rules. Because each key is tested
                    // separately, gaps are allowed: for example, key 4 can be set while key 3 is
                    // skipped.
                    if (valClef3.Length > 0)
                    {
                        switch (valClef3.Substring(0, 1))
                        {
                            case "!":
                                RsqlParamText = RsqlParamText + " and (" + parClef3 + "<>'" + valClef3.Substring(1) + "')";
                                break;
                            case "<":
                                RsqlParamText = RsqlParamText + " and (" + parClef3 + "<'" + valClef3.Substring(1) + "')";
                                break;
                            case ">":
                                RsqlParamText = RsqlParamText + " and (" + parClef3 + ">'" + valClef3.Substring(1) + "')";
                                break;
                            default:
                                RsqlParamText = RsqlParamText + " and (" + parClef3 + "='" + valClef3 + "')";
                                break;
                        }
                    }
                    else
                        RsqlParamText = RsqlParamText + " and (" + parClef3 + "='')";
                }
                // Clef 4   //
                if ((parClef4 != "$") && (string.IsNullOrEmpty(parClef4) == false))
                {
                    if (valClef4.Length > 0)
                    {
                        switch (valClef4.Substring(0, 1))
                        {
                            case "!":
                                RsqlParamText = RsqlParamText + " and (" + parClef4 + "<>'" + valClef4.Substring(1) + "')";
                                break;
                            case "<":
                                RsqlParamText = RsqlParamText + " and (" + parClef4 + "<'" + valClef4.Substring(1) + "')";
                                break;
                            case ">":
                                RsqlParamText = RsqlParamText + " and (" + parClef4 + ">'" + valClef4.Substring(1) + "')";
                                break;
                            default:
                                RsqlParamText = RsqlParamText + " and (" + parClef4 + "='" + valClef4 + "')";
                                break;
                        }
                    }
                    else
                        RsqlParamText = RsqlParamText + " and (" + parClef4 + "='')";
                }
                // Clef 5   //
                if ((parClef5 != "$") && (string.IsNullOrEmpty(parClef5) == false))
                {
                    if (valClef5.Length > 0)
                    {
                        switch (valClef5.Substring(0, 1))
                        {
                            case "!":
                                RsqlParamText = RsqlParamText + " and (" + parClef5 + "<>'" + valClef5.Substring(1) + "')";
                                break;
                            case "<":
                                RsqlParamText = RsqlParamText + " and (" + parClef5 + "<'" + valClef5.Substring(1) + "')";
                                break;
                            case ">":
                                RsqlParamText = RsqlParamText + " and (" + parClef5 + ">'" + valClef5.Substring(1) + "')";
                                break;
                            default:
                                RsqlParamText = RsqlParamText + " and (" + parClef5 + "='" + valClef5 + "')";
                                break;
                        }
                    }
                    else
                        RsqlParamText = RsqlParamText + " and (" + parClef5 + "='')";
                }
                // Clef 6  // 
                if ((parClef6 != "$") && (string.IsNullOrEmpty(parClef6) == false))
                {
                    if (valClef6.Length > 0)
                    {
                        switch (valClef6.Substring(0, 1))
                        {
                            case "!":
                                RsqlParamText = RsqlParamText + " and (" + parClef6 + "<>'" + valClef6.Substring(1) + "')";
                                break;
                            case "<":
                                RsqlParamText = RsqlParamText + " and (" + parClef6 + "<'" + valClef6.Substring(1) + "')";
                                break;
                            case ">":
                                RsqlParamText = RsqlParamText + " and (" + parClef6 + ">'" + valClef6.Substring(1) + "')";
                                break;
                            default:
                                RsqlParamText = RsqlParamText + " and (" + parClef6 + "='" + valClef6 + "')";
                                break;
                        }
                    }
                    else
                        RsqlParamText = RsqlParamText + " and (" + parClef6 + "='')";
                }
                // RsqlParamText starts as a single space, so with no keys it becomes empty here
                // and no key condition is added. Example: key 1 skipped and key 2 "B" = "x" gives
                // " and (B='x')", which is trimmed to "and (B='x')" and then reduced to "(B='x')".
                RsqlParamText = RsqlParamText.Trim();
                if (RsqlParamText.StartsWith("and", StringComparison.Ordinal)) RsqlParamText = RsqlParamText.Substring(3).Trim();
                // Sql Script   //
                if (string.IsNullOrEmpty(parPlantID) == false)
                {
                    // With a plant ID, the plant condition always comes first and the key
                    // conditions are joined after it with "and". Example: table "T", plant "P1",
                    // key "A" with "!x" gives "select top 1 * from T where (pntid='P1') and
                    // (A<>'x')".
                    RsqlCommandText = "select top 1 " + RsqlSel + " from " + parFileName;
                    RsqlCommandText = RsqlCommandText + " where (pntid='" + parPlantID + "')";
                    if (RsqlParamText.Length > 0) RsqlCommandText = RsqlCommandText + " and " + RsqlParamText;
                }
                else
                {
                    // Without a plant ID, the where clause comes only from the keys. If no key is
                    // set either, the statement returns the first row of the whole table.
                    RsqlCommandText = "select top 1 " + RsqlSel + " from " + parFileName;
                    if (RsqlParamText.Length > 0) RsqlCommandText = RsqlCommandText + " where " + RsqlParamText;
                }
                // The query runs on the caller's transaction. A failed result is not thrown back
                // to the caller: it falls to the "$|$|$" branch below.
                SqlQueryResult Rresult = ExecuteQuery(RsqlCommandText, transaction);
                if (Rresult.IsSuccess == true)
                {
                    // Only the first row is read. The statement has no ORDER BY, so the server
                    // decides which matching row comes back; no matching row gives "$|$|$".
                    if (Rresult.Table.Rows.Count > 0)
                    {
                        // Index 0 holds column 1 when it was requested. A database null converts
                        // to an empty string, which is stored as "$" just like an unrequested
                        // column.
                        if ((varSel1 != "$") && (string.IsNullOrEmpty(varSel1) == false)) 
                        {
                            RsqlResultTest = Rresult.Table.Rows[0].ItemArray[0].ToString();
                            if (string.IsNullOrEmpty(RsqlResultTest) == false) RsqlSsample = RsqlResultTest;
                            else RsqlSsample = "$";
                        }
                        else
                        RsqlSsample = "$";
                        // Test 2   //            
                        // Select 2
                        if ((varSel2 != "$") && (string.IsNullOrEmpty(varSel2) == false)) 
                        {
                            // Index 1 is column 2 even when column 1 was not requested, because of
                            // the null placeholder put in the select list. Each later token is
                            // appended after a "|" separator.
                            RsqlResultTest = Rresult.Table.Rows[0].ItemArray[1].ToString();
                            if (string.IsNullOrEmpty(RsqlResultTest) == false) RsqlSsample = RsqlSsample + "|" + RsqlResultTest;
                            else RsqlSsample = RsqlSsample + "|$";
                        }
                        else
                        RsqlSsample = RsqlSsample + "|$";
                        // Test 3   //
                        //Select 3
                        if ((varSel3 != "$") && (string.IsNullOrEmpty(varSel3) == false)) 
                        {
                            // Index 2 is column 3. The result always has exactly three tokens, for
                            // example "ABC|$|12" when column 2 came back empty.
                            RsqlResultTest = Rresult.Table.Rows[0].ItemArray[2].ToString();
                            if (string.IsNullOrEmpty(RsqlResultTest) == false) RsqlSsample = RsqlSsample + "|" + RsqlResultTest;
                            else RsqlSsample = RsqlSsample + "|$";
                        }
                        else
                            RsqlSsample = RsqlSsample + "|$";
                    }
                    else
                        RsqlSsample = "$|$|$";
                }
                else
                    RsqlSsample = "$|$|$";
                // sample format     
		        // ITEM01|ITEM02|ITEM03           
                Rresult = null;

            }
            catch
            {
                // Any exception in the whole method, including while building the statement or
                // reading the row, gives the same "$|$|$" as no row, so callers cannot tell an
                // error from an empty result.
                RsqlSsample="$|$|$";
            }
            // Tokens are in the order column 1, column 2, column 3. GetTokenAt with positions 1 to
            // 3 reads them back and turns "$" into an empty string.
            return RsqlSsample;
        } 

        #endregion   

        /// <summary>
        /// Get Token a la position specife dans une chaine
        /// </summary>
        /// <param name="DataStr">Chainne d'entree</param>
        /// <param name="nItem">Position</param>
        /// <returns>Token </returns>
        public static string GetTokenAt(string DataStr, int nItem)
        {
            // The result stays empty whenever the requested position does not exist.
            string Result = String.Empty;
            int nTokenCount, nStart, nEnd, nLenStr;
            // The separator is fixed to a single pipe, matching the strings GetFileRequest
            // returns.
            string Sep = "|";
            nTokenCount = 0;
            nStart = 0;
            // A null DataStr throws here. The do-while loop runs at least once, so an empty string
            // still yields a single empty token at position 1.
            nLenStr = DataStr.Length;
            do
            {
                // Positions count from 1. A position of zero or below never matches, and the loop
                // ends through the missing-separator branch with an empty result.
                nTokenCount = nTokenCount + 1;
                // IndexOf accepts a start index equal to the string length and returns -1 there,
                // so a trailing empty token after a final "|" is reached without an exception.
                nEnd = DataStr.IndexOf(Sep, nStart, StringComparison.InvariantCultureIgnoreCase);
                if (nEnd < 0)
                {
                    // When no separator is left and the current token is not the one requested,
                    // the string has fewer tokens than nItem. Example: "A|B" with nItem 3 returns
                    // "".
                    if (nTokenCount != nItem)
                    {
                        Result = "";
                        break;
                    }
                    // The last token runs to the end of the string.
                    nEnd = nLenStr;
                }
                if (nTokenCount == nItem)
                {
                    // The token is cut between the current start and the separator. Only a token
                    // that is exactly "$" becomes empty; because the check comes before Trim, a
                    // token such as " $ " is returned as "$".
                    Result = DataStr.Substring(nStart, nEnd - nStart);
                    //comportement bizarre des blancs dans xml 
                    if (Result == "$")
                    {
                        Result = "";
                    }
                    break;
                }
                // Moves past the one-character separator to the start of the next token.
                nStart = nEnd + 1;
            }
            while (nStart <= nLenStr);
            // Trace for "A|$|C": position 1 gives "A", position 2 gives "$" and so returns "",
            // position 3 runs to the end and gives "C", and position 4 gives "".
            return Result.Trim();
        }

        #region  - InsertFDCWORDT  
        /// <summary>
        /// Insert data in FDCWORDT
        /// </summary>
        /// <param name="parPlantId"></param>
        /// <param name="parOrdId"></param>
        /// <param name="parOrdTyp"></param>
        /// <param name="parOrdLine"></param>
        /// <param name="parMatid"></param>
        /// <param name="parMatnam"></param>
        /// <param name="parMatTyp"></param>
        /// <param name="parEpcTyp"></param>
        /// <param name="parMacGrp"></param>
        /// <param name="parMacId"></param>
        /// <param name="parProdId"></param>
        /// <param name="parLotNo"></param>
        /// <param name="parOrdQty"></param>
        /// <param name="parQtyStr"></param>
        /// <param name="parQtyUom"></param>
        /// <param name="parExpDate"></param>
        /// <param name="parNbrEmp"></param>
        /// <param name="parTerpId"></param>
        /// <param name="parProdSch"></param>
        /// <param name="parCompany"></param>
        /// <param name="parProdDate"></param>
        /// <param name="parOrigine"></param>
        /// <param name="parR3OrderType"></param>
        /// <param name="parR3Uom"></param>
        /// <param name="parQtyCmp"></param>
        /// <param name="parQtyScr"></param>
        /// <param name="parCntSplit"></param>
        /// <param name="parPackQty"></param>
        /// <param name="parPackUom"></param>
        /// <returns></returns>
        public static SqlParam InsertFDCWORDT(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parMatid, string parMatnam, string parMatTyp, string parEpcTyp, string parMacGrp, string parMacId, string parProdId, string parLotNo, string parOrdQty, string parQtyStr, string parQtyUom, DateTime parExpDate, string parNbrEmp, string parTerpId, string parProdSch, string parCompany, DateTime parProdDate, string parOrigine, string parR3OrderType, string parR3Uom, string parQtyCmp, string parQtyScr, string parCntSplit, string parPackQty, string parPackUom)
        {
            // Valority to STA,Creation Date, Update Date  
            return InsertFDCWORDT(parPlantId, parOrdId, parOrdTyp, parOrdLine, parMatid, parMatnam, parMatTyp, parEpcTyp, parMacGrp, parMacId, parProdId, parLotNo, parOrdQty, parQtyStr, parQtyUom, parExpDate, parNbrEmp, parTerpId, parProdSch, parCompany, parProdDate, parOrigine, parR3OrderType, parR3Uom, parQtyCmp, parQtyScr, parCntSplit, parPackQty, parPackUom, "0", "AVA", System.DateTime.Now, System.DateTime.Now, "", "", "", "", "0");
        }

        /// <summary>
        /// Insert data in FDCWORDT
        /// </summary>
        /// <param name="parPlantId"></param>
        /// <param name="parOrdId"></param>
        /// <param name="parOrdTyp"></param>
        /// <param name="parOrdLine"></param>
        /// <param name="parMatid"></param>
        /// <param name="parMatnam"></param>
        /// <param name="parMatTyp"></param>
        /// <param name="parEpcTyp"></param>
        /// <param name="parMacGrp"></param>
        /// <param name="parMacId"></param>
        /// <param name="parProdId"></param>
        /// <param name="parLotNo"></param>
        /// <param name="parOrdQty"></param>
        /// <param name="parQtyStr"></param>
        /// <param name="parQtyUom"></param>
        /// <param name="parExpDate"></param>
        /// <param name="parNbrEmp"></param>
        /// <param name="parTerpId"></param>
        /// <param name="parProdSch"></param>
        /// <param name="parCompany"></param>
        /// <param name="parProdDate"></param>
        /// <param name="parOrigine"></param>
        /// <param name="parR3OrderType"></param>
        /// <param name="parR3Uom"></param>
        /// <param name="parQtyCmp"></param>
        /// <param name="parQtyScr"></param>
        /// <param name="parCntSplit"></param>
        /// <param name="parPackQty"></param>
        /// <param name="parPackUom"></param>
        /// <param name="parLineFormat"></param>
        /// <returns></returns>
        public static SqlParam InsertFDCWORDT(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parMatid, string parMatnam, string parMatTyp, string parEpcTyp, string parMacGrp, string parMacId, string parProdId, string parLotNo, string parOrdQty, string parQtyStr, string parQtyUom, DateTime parExpDate, string parNbrEmp, string parTerpId, string parProdSch, string parCompany, DateTime parProdDate, string parOrigine, string parR3OrderType, string parR3Uom, string parQtyCmp, string parQtyScr, string parCntSplit, string parPackQty, string parPackUom, string parLineFormat)
        {
            // Valority to STA,Creation Date, Update Date  
            return InsertFDCWORDT(parPlantId, parOrdId, parOrdTyp, parOrdLine, parMatid, parMatnam, parMatTyp, parEpcTyp, parMacGrp, parMacId, parProdId, parLotNo, parOrdQty, parQtyStr, parQtyUom, parExpDate, parNbrEmp, parTerpId, parProdSch, parCompany, parProdDate, parOrigine, parR3OrderType, parR3Uom, parQtyCmp, parQtyScr, parCntSplit, parPackQty, parPackUom, "0", "AVA", System.DateTime.Now, System.DateTime.Now, parLineFormat, "", "", "", "0");
        }

        /// <summary>
        /// Insert data in FDCWORDT
        /// </summary>
        /// <param name="parPlantId"></param>
        /// <param name="parOrdId"></param>
        /// <param name="parOrdTyp"></param>
        /// <param name="parOrdLine"></param>
        /// <param name="parMatid"></param>
        /// <param name="parMatnam"></param>
        /// <param name="parMatTyp"></param>
        /// <param name="parEpcTyp"></param>
        /// <param name="parMacGrp"></param>
        /// <param name="parMacId"></param>
        /// <param name="parProdId"></param>
        /// <param name="parLotNo"></param>
        /// <param name="parOrdQty"></param>
        /// <param name="parQtyStr"></param>
        /// <param name="parQtyUom"></param>
        /// <param name="parExpDate"></param>
        /// <param name="parNbrEmp"></param>
        /// <param name="parTerpId"></param>
        /// <param name="parProdSch"></param>
        /// <param name="parCompany"></param>
        /// <param name="parProdDate"></param>
        /// <param name="parOrigine"></param>
        /// <param name="parR3OrderType"></param>
        /// <param name="parR3Uom"></param>
        /// <param name="parQtyCmp"></param>
        /// <param name="parQtyScr"></param>
        /// <param name="parCntSplit"></param>
        /// <param name="parPackQty"></param>
        /// <param name="parPackUom"></param>
        /// <param name="parQtySam"> </param>
        /// <param name="parStaid"></param>
        /// <param name="parCredat"></param>
        /// <param name="parUpddat"></param>
        /// <param name="parLineFormat"></param>
        /// <param name="par2DExpdateFormat"></param>
        /// <returns></returns>
        public static SqlParam InsertFDCWORDT(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parMatid, string parMatnam, string parMatTyp, string parEpcTyp, string parMacGrp, string parMacId, string parProdId, string parLotNo, string parOrdQty, string parQtyStr, string parQtyUom, DateTime parExpDate, string parNbrEmp, string parTerpId, string parProdSch, string parCompany, DateTime parProdDate, string parOrigine, string parR3OrderType, string parR3Uom, string parQtyCmp, string parQtyScr, string parCntSplit, string parPackQty, string parPackUom, string parQtySam, string parStaid, DateTime parCredat, DateTime parUpddat, string parLineFormat, string par2DExpdateFormat)
        {
            // Fills the three part fields with empty PARTKEYVAL and PARTITEM and "0" for PARTQTY.
            // The two shorter overloads above call the 38-argument version directly with quantity
            // sample "0", status "AVA", both dates set to DateTime.Now and empty format fields.
            return InsertFDCWORDT(parPlantId, parOrdId, parOrdTyp, parOrdLine, parMatid, parMatnam, parMatTyp, parEpcTyp, parMacGrp, parMacId, parProdId, parLotNo, parOrdQty, parQtyStr, parQtyUom, parExpDate, parNbrEmp, parTerpId, parProdSch, parCompany, parProdDate, parOrigine, parR3OrderType, parR3Uom, parQtyCmp, parQtyScr, parCntSplit, parPackQty, parPackUom, parQtySam, parStaid, parCredat, parUpddat, parLineFormat, par2DExpdateFormat, "", "", "0");
        }


        /// <summary>
        /// Insert data in FDCWORDT
        /// </summary>
        /// <param name="parPlantId"></param>
        /// <param name="parOrdId"></param>
        /// <param name="parOrdTyp"></param>
        /// <param name="parOrdLine"></param>
        /// <param name="parMatid"></param>
        /// <param name="parMatnam"></param>
        /// <param name="parMatTyp"></param>
        /// <param name="parEpcTyp"></param>
        /// <param name="parMacGrp"></param>
        /// <param name="parMacId"></param>
        /// <param name="parProdId"></param>
        /// <param name="parLotNo"></param>
        /// <param name="parOrdQty"></param>
        /// <param name="parQtyStr"></param>
        /// <param name="parQtyUom"></param>
        /// <param name="parExpDate"></param>
        /// <param name="parNbrEmp"></param>
        /// <param name="parTerpId"></param>
        /// <param name="parProdSch"></param>
        /// <param name="parCompany"></param>
        /// <param name="parProdDate"></param>
        /// <param name="parOrigine"></param>
        /// <param name="parR3OrderType"></param>
        /// <param name="parR3Uom"></param>
        /// <param name="parQtyCmp"></param>
        /// <param name="parQtyScr"></param>
        /// <param name="parCntSplit"></param>
        /// <param name="parPackQty"></param>
        /// <param name="parPackUom"></param>
        /// <param name="parQtySam"></param>
        /// <param name="parStaid"></param>
        /// <param name="parCredat"></param>
        /// <param name="parUpddat"></param>
        /// <param name="parLineFormat"></param>
        /// <param name="par2DExpdateFormat"></param>
        /// <param name="parPartKeyval"></param>
        /// <param name="parPartItem"></param>
        /// <param name="parPartQty"></param>
        /// <returns></returns>
        public static SqlParam InsertFDCWORDT(string parPlantId, string parOrdId, string parOrdTyp, string parOrdLine, string parMatid, string parMatnam, string parMatTyp, string parEpcTyp, string parMacGrp, string parMacId, string parProdId, string parLotNo, string parOrdQty, string parQtyStr, string parQtyUom, DateTime parExpDate, string parNbrEmp, string parTerpId, string parProdSch, string parCompany, DateTime parProdDate, string parOrigine, string parR3OrderType, string parR3Uom, string parQtyCmp, string parQtyScr, string parCntSplit, string parPackQty, string parPackUom, string parQtySam, string parStaid, DateTime parCredat, DateTime parUpddat, string parLineFormat, string par2DExpdateFormat, string parPartKeyval, string parPartItem, string parPartQty)
        {

            // Only builds the statement and its parameters. Nothing is sent to the database here;
            // running the returned SqlParam is left to the caller.
            SqlParam Rsp = new SqlParam();

            // Lists 38 columns. Adding a column means changing this list, the VALUES list, the
            // array size and one new array slot together.
            Rsp.SqlString = "INSERT INTO FDCWORDT (PNTID,ORDTYP,ORDID,LINID,MATID,MATNAM,MATTYP,KEYVAL,MACGRP,MACID,PRODID,";
            Rsp.SqlString += " LOTNO,QTYORD,QTYSTR,QTYUOM,EXPDAT,STAID,CREDAT,UPDDAT,NBREMP,TERPID,PRODSCH,COMPANY,PRODDAT,";
            Rsp.SqlString += " UPDLOG,OPNAM,USERFLD1,QTYCMP,QTYSCR,CNTSPLIT,PACKQTY,PACKUOM,QTYSAM,USERFLD2,USERFLD4,";
            Rsp.SqlString += " PARTKEYVAL,PARTITEM,PARTQTY)";
            // Placeholders follow the column order above. The parameter array below uses a
            // different order (KEYVAL is slot 17, for example); this works because parameters bind
            // by name, not position.
            Rsp.SqlString += " VALUES (@PNTID,@ORDTYP,@ORDID,@LINID,@MATID,@MATNAM,@MATTYP,@KEYVAL,@MACGRP,@MACID,@PRODID,";
            Rsp.SqlString += " @LOTNO,@QTYORD,@QTYSTR,@QTYUOM,@EXPDAT,@STAID,@CREDAT,@UPDDAT,@NBREMP,@TERPID,@PRODSCH,@COMPANY,@PRODDAT,";
            Rsp.SqlString += " @UPDLOG,@OPNAM,@USERFLD1,@QTYCMP,@QTYSCR,@CNTSPLIT,@PACKQTY,@PACKUOM,@QTYSAM,@USERFLD2,@USERFLD4,";
            Rsp.SqlString += " @PARTKEYVAL,@PARTITEM,@PARTQTY)";

            // Every slot from 0 to 37 is filled exactly once below. A slot left unfilled would
            // stay null in the array handed to SqlParam.
            SqlParameter[] Rspap = new SqlParameter[38];
            // PNTID // 
            Rspap[0] = new SqlParameter();
            Rspap[0].ParameterName = "@PNTID";
            Rspap[0].SqlDbType = SqlDbType.VarChar;
            Rspap[0].Size = 6;
            // Every string argument except parStaid is trimmed before use, so passing null for any
            // of them throws NullReferenceException. Size sets the declared length of each VarChar
            // parameter.
            Rspap[0].Value = parPlantId.Trim();
            // ORDTYP // 
            Rspap[1] = new SqlParameter();
            Rspap[1].ParameterName = "@ORDTYP";
            Rspap[1].SqlDbType = SqlDbType.VarChar;
            Rspap[1].Size = 6;
            Rspap[1].Value = parOrdTyp.Trim();
            // ORDID // 
            Rspap[2] = new SqlParameter();
            Rspap[2].ParameterName = "@ORDID";
            Rspap[2].SqlDbType = SqlDbType.VarChar;
            Rspap[2].Size = 20;
            Rspap[2].Value = parOrdId.Trim();
            // LINID // 
            Rspap[3] = new SqlParameter();
            Rspap[3].ParameterName = "@LINID";
            Rspap[3].SqlDbType = SqlDbType.VarChar;
            Rspap[3].Size = 6;
            Rspap[3].Value = parOrdLine.Trim();
            // MATID // 
            Rspap[4] = new SqlParameter();
            Rspap[4].ParameterName = "@MATID";
            Rspap[4].SqlDbType = SqlDbType.VarChar;
            Rspap[4].Size = 20;
            Rspap[4].Value = parMatid.Trim();
            //MATNAM // 
            Rspap[5] = new SqlParameter();
            Rspap[5].ParameterName = "@MATNAM";
            // MATNAM is the only Unicode (NVarChar) parameter; every other text parameter is
            // declared VarChar.
            Rspap[5].SqlDbType = SqlDbType.NVarChar;
            Rspap[5].Size = 40;
            Rspap[5].Value = parMatnam.Trim();
            // MATTYP // 
            Rspap[6] = new SqlParameter();
            Rspap[6].ParameterName = "@MATTYP";
            Rspap[6].SqlDbType = SqlDbType.VarChar;
            Rspap[6].Size = 10;
            Rspap[6].Value = parMatTyp.Trim();
            // MACGRP // 
            Rspap[7] = new SqlParameter();
            Rspap[7].ParameterName = "@MACGRP";
            Rspap[7].SqlDbType = SqlDbType.VarChar;
            Rspap[7].Size = 20;
            Rspap[7].Value = parMacGrp.Trim();
            // MACID // 
            Rspap[8] = new SqlParameter();
            Rspap[8].ParameterName = "@MACID";
            Rspap[8].SqlDbType = SqlDbType.VarChar;
            Rspap[8].Size = 20;
            Rspap[8].Value = parMacId.Trim();
            // PRODID // 
            Rspap[9] = new SqlParameter();
            Rspap[9].ParameterName = "@PRODID";
            Rspap[9].SqlDbType = SqlDbType.VarChar;
            Rspap[9].Size = 20;
            Rspap[9].Value = parProdId.Trim();
            // LOTNO // 
            Rspap[10] = new SqlParameter();
            Rspap[10].ParameterName = "@LOTNO";
            Rspap[10].SqlDbType = SqlDbType.VarChar;
            Rspap[10].Size = 20;
            Rspap[10].Value = parLotNo.Trim();
            // QTYORD // 
            Rspap[11] = new SqlParameter();
            Rspap[11].ParameterName = "@QTYORD";
            Rspap[11].SqlDbType = SqlDbType.Decimal;
            // Quantity strings are parsed with the invariant culture, so "12.5" becomes 12.5. An
            // empty or non-numeric string throws FormatException, and nothing here catches it, so
            // the exception reaches the caller. No precision or scale is set on the decimal
            // parameters.
            Rspap[11].Value = Convert.ToDecimal(parOrdQty.Trim(), CultureInfo.InvariantCulture);
            // QTYUOM // 
            Rspap[12] = new SqlParameter();
            Rspap[12].ParameterName = "@QTYUOM";
            Rspap[12].SqlDbType = SqlDbType.VarChar;
            Rspap[12].Size = 6;
            Rspap[12].Value = parQtyUom.Trim();
            // EXPDAT // 
            Rspap[13] = new SqlParameter();
            Rspap[13].ParameterName = "@EXPDAT";
            Rspap[13].SqlDbType = SqlDbType.DateTime;
            // Dates are passed unchanged. Because they are typed as SQL Server datetime, a value
            // before the year 1753 (DateTime.MinValue, for example) is rejected when the statement
            // runs.
            Rspap[13].Value = parExpDate;
            // STAID // 
            Rspap[14] = new SqlParameter();
            Rspap[14].ParameterName = "@STAID";
            Rspap[14].SqlDbType = SqlDbType.VarChar;
            Rspap[14].Size = 10;
            // The status value is the only string that is not trimmed. The shorter overloads pass
            // "AVA".
            Rspap[14].Value = parStaid;
            // CREDAT // 
            Rspap[15] = new SqlParameter();
            Rspap[15].ParameterName = "@CREDAT";
            Rspap[15].SqlDbType = SqlDbType.DateTime;
            // Creation and update dates come from the caller. The shorter overloads pass
            // DateTime.Now for both, read separately, so they can differ slightly.
            Rspap[15].Value = parCredat;
            // UPDDAT // 
            Rspap[16] = new SqlParameter();
            Rspap[16].ParameterName = "@UPDDAT";
            Rspap[16].SqlDbType = SqlDbType.DateTime;
            Rspap[16].Value = parUpddat;
            // KEYVAL // 
            Rspap[17] = new SqlParameter();
            Rspap[17].ParameterName = "@KEYVAL";
            Rspap[17].SqlDbType = SqlDbType.VarChar;
            Rspap[17].Size = 10;
            // KEYVAL is filled from parEpcTyp, not from a parameter named after the column.
            Rspap[17].Value = parEpcTyp.Trim();
            // NBREMP //
            Rspap[18] = new SqlParameter();
            Rspap[18].ParameterName = "@NBREMP";
            Rspap[18].SqlDbType = SqlDbType.Decimal;
            // The employee count goes through the same decimal parse as the quantities and has the
            // same empty-string failure.
            Rspap[18].Value = Convert.ToDecimal(parNbrEmp.Trim(), CultureInfo.InvariantCulture);
            // QTYSTR // 
            Rspap[19] = new SqlParameter();
            Rspap[19].ParameterName = "@QTYSTR";
            Rspap[19].SqlDbType = SqlDbType.Decimal;
            Rspap[19].Value = Convert.ToDecimal(parQtyStr.Trim(), CultureInfo.InvariantCulture);
            // TERPID // 
            Rspap[20] = new SqlParameter();
            Rspap[20].ParameterName = "@TERPID";
            Rspap[20].SqlDbType = SqlDbType.VarChar;
            Rspap[20].Size = 20;
            Rspap[20].Value = parTerpId.Trim();
            // PRODSCH // 
            Rspap[21] = new SqlParameter();
            Rspap[21].ParameterName = "@PRODSCH";
            Rspap[21].SqlDbType = SqlDbType.VarChar;
            Rspap[21].Size = 20;
            Rspap[21].Value = parProdSch.Trim();
            // PRODDAT // 
            Rspap[22] = new SqlParameter();
            Rspap[22].ParameterName = "@PRODDAT";
            Rspap[22].SqlDbType = SqlDbType.DateTime;
            Rspap[22].Value = parProdDate;
            // COMPANY // 
            Rspap[23] = new SqlParameter();
            Rspap[23].ParameterName = "@COMPANY";
            Rspap[23].SqlDbType = SqlDbType.VarChar;
            Rspap[23].Size = 10;
            Rspap[23].Value = parCompany.Trim();
            // UPDLOG // 
            Rspap[24] = new SqlParameter();
            Rspap[24].ParameterName = "@UPDLOG";
            Rspap[24].SqlDbType = SqlDbType.VarChar;
            Rspap[24].Size = 20;
            // UPDLOG takes parOrigine, OPNAM takes parR3OrderType and USERFLD1 takes parR3Uom. The
            // column names do not match the argument names, so check this mapping before
            // reordering arguments.
            Rspap[24].Value = parOrigine.Trim();
            // OPNAM // 
            Rspap[25] = new SqlParameter();
            Rspap[25].ParameterName = "@OPNAM";
            Rspap[25].SqlDbType = SqlDbType.VarChar;
            Rspap[25].Size = 40;
            Rspap[25].Value = parR3OrderType.Trim();
            // USERFLD1 // 
            Rspap[26] = new SqlParameter();
            Rspap[26].ParameterName = "@USERFLD1";
            Rspap[26].SqlDbType = SqlDbType.VarChar;
            Rspap[26].Size = 20;
            Rspap[26].Value = parR3Uom.Trim();
            // QTYCMP // 
            Rspap[27] = new SqlParameter();
            Rspap[27].ParameterName = "@QTYCMP";
            Rspap[27].SqlDbType = SqlDbType.Decimal;
            Rspap[27].Value = Convert.ToDecimal(parQtyCmp.Trim(), CultureInfo.InvariantCulture);
            // QTYSCR // 
            Rspap[28] = new SqlParameter();
            Rspap[28].ParameterName = "@QTYSCR";
            Rspap[28].SqlDbType = SqlDbType.Decimal;
            Rspap[28].Value = Convert.ToDecimal(parQtyScr.Trim(), CultureInfo.InvariantCulture);
            // CNTSPLIT // 
            Rspap[29] = new SqlParameter();
            Rspap[29].ParameterName = "@CNTSPLIT";
            Rspap[29].SqlDbType = SqlDbType.Decimal;
            Rspap[29].Value = Convert.ToDecimal(parCntSplit.Trim(), CultureInfo.InvariantCulture);
            // PACKQTY // 
            Rspap[30] = new SqlParameter();
            Rspap[30].ParameterName = "@PACKQTY";
            Rspap[30].SqlDbType = SqlDbType.Decimal;
            Rspap[30].Value = Convert.ToDecimal(parPackQty.Trim(), CultureInfo.InvariantCulture);
            // PACKUOM // 
            Rspap[31] = new SqlParameter();
            Rspap[31].ParameterName = "@PACKUOM";
            Rspap[31].SqlDbType = SqlDbType.VarChar;
            Rspap[31].Size = 6;
            Rspap[31].Value = parPackUom.Trim();
            // QTYSAM // 
            Rspap[32] = new SqlParameter();
            Rspap[32].ParameterName = "@QTYSAM";
            Rspap[32].SqlDbType = SqlDbType.Decimal;
            // The sample quantity arrives as "0" from the shorter overloads. A caller of the wider
            // overloads must pass a parseable number, not an empty string.
            Rspap[32].Value = Convert.ToDecimal(parQtySam.Trim(), CultureInfo.InvariantCulture);
            // USERFLD2 // 
            Rspap[33] = new SqlParameter();
            Rspap[33].ParameterName = "@USERFLD2";
            Rspap[33].SqlDbType = SqlDbType.VarChar;
            Rspap[33].Size = 20;
            // USERFLD2 holds the line format, which is empty unless the overload that takes
            // parLineFormat or a wider one is used.
            Rspap[33].Value = parLineFormat.Trim();
            // USERFLD4 // 
            Rspap[34] = new SqlParameter();
            Rspap[34].ParameterName = "@USERFLD4";
            Rspap[34].SqlDbType = SqlDbType.VarChar;
            Rspap[34].Size = 20;
            // USERFLD4 holds par2DExpdateFormat, which only the two widest overloads accept; the
            // others pass an empty string.
            Rspap[34].Value = par2DExpdateFormat.Trim();
            // PARTKEYVAL // 
            Rspap[35] = new SqlParameter();
            Rspap[35].ParameterName = "@PARTKEYVAL";
            Rspap[35].SqlDbType = SqlDbType.VarChar;
            Rspap[35].Size = 10;
            // The three part fields are set only by callers of this widest overload; every shorter
            // overload sends empty text and a quantity of 0.
            Rspap[35].Value = parPartKeyval.Trim();
            // PARTITEM // 
            Rspap[36] = new SqlParameter();
            Rspap[36].ParameterName = "@PARTITEM";
            Rspap[36].SqlDbType = SqlDbType.VarChar;
            Rspap[36].Size = 20;
            Rspap[36].Value = parPartItem.Trim();
            // PARTQTY // 
            Rspap[37] = new SqlParameter();
            Rspap[37].ParameterName = "@PARTQTY";
            Rspap[37].SqlDbType = SqlDbType.Decimal;
            // The default "0" parses to zero. An empty string passed here would throw
            // FormatException, just like the other quantities.
            Rspap[37].Value = Convert.ToDecimal(parPartQty.Trim(), CultureInfo.InvariantCulture);

            // Attaches the 38 parameters to the SqlParam that already holds the statement text, so
            // the two travel together to whatever code executes them.
            Rsp.SetSqlCustParameter(Rspap);
            return Rsp;
        }
        #endregion    
    }
}
