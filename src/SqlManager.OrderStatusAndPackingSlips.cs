/*
 * Builds SQL text for serial-number and packing tables and for FDCMACTR order lines, runs a few
 * single-row lookups, and calls one stored procedure through the shared SqlManager connection. The
 * three Set methods each turn up to six column/value pairs and up to three key pairs into an
 * UPDATE statement string. They return the string without running it, and every statement they
 * build also sets updttms to getdate() and filters by plant. The GetFDCMACTR methods likewise only
 * return SELECT text with optional filters, while GetNMRCODE, GetError and
 * GetProcedureNameByClient run their query through ExecuteQuery and fold failures into fixed
 * fallback values. ProcDeleteOrder runs dbo.ProcDeleteOrder under a lock on the instance, inside
 * either a caller-supplied transaction or one it opens and finishes itself. In the Set methods and
 * GetNMRCODE, "$" or an empty string marks an argument as not used.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
namespace EVTAVAN.ARC.Engine
{
    #region SqlManagerClass
    #region Public Class SqlManager
    /// <summary>
    /// Classe utilitaire SQL, gestion des accès aux données
    /// </summary>
    public partial class SqlManager : IDisposable
    {
        #region Private Methods

        #region Set Methods

        #region Public Methods
        /// <summary>
        /// Returns, without executing it, an UPDATE for FMSERNO. Each of the six parUpd/valUpd
        /// pairs adds one assignment after the fixed updttms = getdate(), and each of the three
        /// parClef/valClef pairs adds one equality test after the plant filter. A pair is used only
        /// when both halves are non-empty and differ from "$". Values go through EscapeLiteral
        /// before being placed in quotes, while the column names in parUpd and parClef are
        /// concatenated exactly as passed.
        /// </summary>
        public static string SetFMSERNO(string parPlantID, string parClef1, string valClef1, string parClef2, string valClef2, string parClef3, string valClef3, string parUpd1, string valUpd1, string parUpd2, string valUpd2, string parUpd3, string valUpd3, string parUpd4, string valUpd4, string parUpd5, string valUpd5, string parUpd6, string valUpd6)
        {
            // Escaping is done first, so every later "$" and emptiness check, and the
            // NULL/getdate() test, looks at the escaped value rather than the raw argument.
            parPlantID = EscapeLiteral(parPlantID);
            valClef1 = EscapeLiteral(valClef1);
            valClef2 = EscapeLiteral(valClef2);
            valClef3 = EscapeLiteral(valClef3);
            valUpd1 = EscapeLiteral(valUpd1);
            valUpd2 = EscapeLiteral(valUpd2);
            valUpd3 = EscapeLiteral(valUpd3);
            valUpd4 = EscapeLiteral(valUpd4);
            valUpd5 = EscapeLiteral(valUpd5);
            valUpd6 = EscapeLiteral(valUpd6);

            // Variables
            string varSQL = string.Empty;
            // Collects the WHERE tail built from the key pairs.
            string varSQL1 = string.Empty;
            // Collects the SET list. It always starts with the updttms assignment, so every
            // optional assignment can simply be prefixed with a comma and no leading-comma case
            // has to be handled.
            string varSQL2 = string.Empty;

            // SET
            varSQL2 = "updttms = getdate()";
            // The pair is skipped unless the column and the value are both non-empty and neither
            // is the "$" marker. The emptiness test also means the Substring(0, 1) calls below
            // never see an empty column name.
            if ((parUpd1 != "$") && (!string.IsNullOrEmpty(parUpd1)) && (valUpd1 != "$") && (!string.IsNullOrEmpty(valUpd1)))
            {
                // The words NULL and getdate() are matched case-insensitively through invariant
                // upper/lower casing and written unquoted, so the column receives a SQL null or
                // the server time instead of text. Example: valUpd1 "null" appends ",COLA=null",
                // keeping the caller's casing.
                if(valUpd1.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd1.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd1 + "=" + valUpd1;
                }
                else {
                    // A leading "+" on the column name asks for an increment: the sign is stripped
                    // and the column is added to itself with the quoted value. Example: "+COLA"
                    // with "5" appends ",COLA=COLA + '5'", which relies on the server converting
                    // the quoted text.
                    if (parUpd1.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " + '" + valUpd1 + "'";
                    }
                    else
                    {
                        // A leading "-" works the same way as a decrement. Example: "-COLA" with
                        // "2" appends ",COLA=COLA - '2'".
                        if (parUpd1.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " - '" + valUpd1 + "'";
                        }
                        else
                        {
                            // Any other column gets a plain quoted assignment. Example: "COLA"
                            // with "ABC" appends ",COLA='ABC'".
                            varSQL2 += "," + parUpd1 + "='" + valUpd1 + "'";
                        }
                    }
                }
            }
            // The second pair follows exactly the same rules as the first. Pairs are appended in
            // order from 1 to 6, so the SET list keeps the argument order.
            if ((parUpd2 != "$") && (!string.IsNullOrEmpty(parUpd2)) && (valUpd2 != "$") && (!string.IsNullOrEmpty(valUpd2)))
            {
                if (valUpd2.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd2.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd2 + "=" + valUpd2;
                }
                else
                {
                    if (parUpd2.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " + '" + valUpd2 + "'";
                    }
                    else
                    {
                        if (parUpd2.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " - '" + valUpd2 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd2 + "='" + valUpd2 + "'";
                        }
                    }
                }
            }
            // Third pair, same rules; a skipped earlier pair leaves no gap or stray comma because
            // each assignment carries its own leading comma.
            if ((parUpd3 != "$") && (!string.IsNullOrEmpty(parUpd3)) && (valUpd3 != "$") && (!string.IsNullOrEmpty(valUpd3)))
            {
                if (valUpd3.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd3.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd3 + "=" + valUpd3;
                }
                else
                {
                    if (parUpd3.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " + '" + valUpd3 + "'";
                    }
                    else
                    {
                        if (parUpd3.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " - '" + valUpd3 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd3 + "='" + valUpd3 + "'";
                        }
                    }
                }
            }
            // Fourth pair, same rules as the first.
            if ((parUpd4 != "$") && (!string.IsNullOrEmpty(parUpd4)) && (valUpd4 != "$") && (!string.IsNullOrEmpty(valUpd4)))
            {
                if (valUpd4.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd4.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd4 + "=" + valUpd4;
                }
                else
                {
                    if (parUpd4.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd4.Substring(1) + "=" + parUpd4.Substring(1) + " + '" + valUpd4 + "'";
                    }
                    else
                    {
                        if (parUpd4.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd4.Substring(1) + "=" + parUpd4.Substring(1) + " - '" + valUpd4 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd4 + "='" + valUpd4 + "'";
                        }
                    }
                }
            }
            // Fifth pair, same rules as the first.
            if ((parUpd5 != "$") && (!string.IsNullOrEmpty(parUpd5)) && (valUpd5 != "$") && (!string.IsNullOrEmpty(valUpd5)))
            {
                if (valUpd5.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd5.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd5 + "=" + valUpd5;
                }
                else
                {
                    if (parUpd5.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd5.Substring(1) + "=" + parUpd5.Substring(1) + " + '" + valUpd5 + "'";
                    }
                    else
                    {
                        if (parUpd5.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd5.Substring(1) + "=" + parUpd5.Substring(1) + " - '" + valUpd5 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd5 + "='" + valUpd5 + "'";
                        }
                    }
                }
            }
            // Sixth and last pair, so at most six assignments besides updttms can be emitted.
            if ((parUpd6 != "$") && (!string.IsNullOrEmpty(parUpd6)) && (valUpd6 != "$") && (!string.IsNullOrEmpty(valUpd6)))
            {
                if (valUpd6.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd6.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd6 + "=" + valUpd6;
                }
                else
                {
                    if (parUpd6.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd6.Substring(1) + "=" + parUpd6.Substring(1) + " + '" + valUpd6 + "'";
                    }
                    else
                    {
                        if (parUpd6.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd6.Substring(1) + "=" + parUpd6.Substring(1) + " - '" + valUpd6 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd6 + "='" + valUpd6 + "'";
                        }
                    }
                }
            }

            // WHERE
            varSQL1 = " ";
            // The first key condition is written without "and". varSQL1 began as a single space,
            // so the tail always starts with whitespace.
            if ((parClef1 != "$") && (!string.IsNullOrEmpty(parClef1)) && (valClef1 != "$") && (!string.IsNullOrEmpty(valClef1)))
            {
                varSQL1 = varSQL1 + " (" + parClef1 + "='" + valClef1 + "')";
            }
            // The second and third keys are joined with "and". A key is applied only when both its
            // name and its value pass the same "$"/empty test as the SET pairs.
            if ((parClef2 != "$") && (!string.IsNullOrEmpty(parClef2)) && (valClef2 != "$") && (!string.IsNullOrEmpty(valClef2)))
            {
                varSQL1 = varSQL1 + " and (" + parClef2 + "='" + valClef2 + "')";
            }
            if ((parClef3 != "$") && (!string.IsNullOrEmpty(parClef3)) && (valClef3 != "$") && (!string.IsNullOrEmpty(valClef3)))
            {
                varSQL1 = varSQL1 + " and (" + parClef3 + "='" + valClef3 + "')";
            }

            // Query SQL
            varSQL = "update FMSERNO set " + varSQL2;
            // The plant filter is always present and always comes first. PLNTNO is compared to the
            // escaped parPlantID in quotes.
            varSQL = varSQL + " where (PLNTNO='" + parPlantID + "')";
            // The key conditions follow after " and ". Example: plant "P1", key SERNO="X" and one
            // update pair "+COLA"/"5" give: update FMSERNO set updttms = getdate(),COLA=COLA + '5'
            // where (PLNTNO='P1') and   (SERNO='X').
            varSQL = varSQL + " and " + varSQL1;

            // Return
            return varSQL;
        }
        /// <summary>
        /// Builds the same kind of UPDATE string as SetFMSERNO but for SMPKHD, with the same
        /// argument layout and the same "$"/empty, NULL/getdate() and sign-prefix rules. Only the
        /// table name and the lower-case plntno in the plant filter differ, and the string is
        /// returned for the caller to execute.
        /// </summary>
        public static string SetSMPKHD(string parPlantID, string parClef1, string valClef1, string parClef2, string valClef2, string parClef3, string valClef3, string parUpd1, string valUpd1, string parUpd2, string valUpd2, string parUpd3, string valUpd3, string parUpd4, string valUpd4, string parUpd5, string valUpd5, string parUpd6, string valUpd6)
        {
            // Only the plant ID and the nine values are escaped, and every check after this point
            // compares the escaped forms.
            parPlantID = EscapeLiteral(parPlantID);
            valClef1 = EscapeLiteral(valClef1);
            valClef2 = EscapeLiteral(valClef2);
            valClef3 = EscapeLiteral(valClef3);
            valUpd1 = EscapeLiteral(valUpd1);
            valUpd2 = EscapeLiteral(valUpd2);
            valUpd3 = EscapeLiteral(valUpd3);
            valUpd4 = EscapeLiteral(valUpd4);
            valUpd5 = EscapeLiteral(valUpd5);
            valUpd6 = EscapeLiteral(valUpd6);

            // Variables
            string varSQL = string.Empty;
            string varSQL1 = string.Empty;
            // The SET list is seeded so that updttms is set to the server time in every statement
            // this method builds, even when no update pair is usable.
            string varSQL2 = string.Empty;

            // SET
            varSQL2 = "updttms = getdate()";
            // Assignment 1: NULL/getdate() go in unquoted, a "+" or "-" prefix becomes an
            // increment or decrement of the named column, and anything else becomes a quoted
            // value.
            if ((parUpd1 != "$") && (!string.IsNullOrEmpty(parUpd1)) && (valUpd1 != "$") && (!string.IsNullOrEmpty(valUpd1)))
            {
                if (valUpd1.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd1.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd1 + "=" + valUpd1;
                }
                else
                {
                    // Substring(0, 1) cannot fail here, because the pair check has already
                    // rejected an empty column name.
                    if (parUpd1.Substring(0, 1) == "+")
                    {
                        varSQL2 = varSQL2 + "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " + '" + valUpd1 + "'";
                    }
                    else
                    {
                        if (parUpd1.Substring(0, 1) == "-")
                        {
                            varSQL2 = varSQL2 + "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " - '" + valUpd1 + "'";
                        }
                        else
                        {
                            varSQL2 = varSQL2 + "," + parUpd1 + "='" + valUpd1 + "'";
                        }
                    }
                }
            }
            // Pairs 2 to 6 repeat pair 1's logic. A pair is switched off by passing "$" or an
            // empty string in either its column or its value.
            if ((parUpd2 != "$") && (!string.IsNullOrEmpty(parUpd2)) && (valUpd2 != "$") && (!string.IsNullOrEmpty(valUpd2)))
            {
                if (valUpd2.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd2.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd2 + "=" + valUpd2;
                }
                else
                {
                    if (parUpd2.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " + '" + valUpd2 + "'";
                    }
                    else
                    {
                        if (parUpd2.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " - '" + valUpd2 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd2 + "='" + valUpd2 + "'";
                        }
                    }
                }
            }
            if ((parUpd3 != "$") && (!string.IsNullOrEmpty(parUpd3)) && (valUpd3 != "$") && (!string.IsNullOrEmpty(valUpd3)))
            {
                if (valUpd3.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd3.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd3 + "=" + valUpd3;
                }
                else
                {
                    if (parUpd3.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " + '" + valUpd3 + "'";
                    }
                    else
                    {
                        if (parUpd3.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " - '" + valUpd3 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd3 + "='" + valUpd3 + "'";
                        }
                    }
                }
            }
            if ((parUpd4 != "$") && (!string.IsNullOrEmpty(parUpd4)) && (valUpd4 != "$") && (!string.IsNullOrEmpty(valUpd4)))
            {
                if (valUpd4.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd4.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd4 + "=" + valUpd4;
                }
                else
                {
                    if (parUpd4.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd4.Substring(1) + "=" + parUpd4.Substring(1) + " + '" + valUpd4 + "'";
                    }
                    else
                    {
                        if (parUpd4.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd4.Substring(1) + "=" + parUpd4.Substring(1) + " - '" + valUpd4 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd4 + "='" + valUpd4 + "'";
                        }
                    }
                }
            }
            if ((parUpd5 != "$") && (!string.IsNullOrEmpty(parUpd5)) && (valUpd5 != "$") && (!string.IsNullOrEmpty(valUpd5)))
            {
                if (valUpd5.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd5.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd5 + "=" + valUpd5;
                }
                else
                {
                    if (parUpd5.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd5.Substring(1) + "=" + parUpd5.Substring(1) + " + '" + valUpd5 + "'";
                    }
                    else
                    {
                        if (parUpd5.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd5.Substring(1) + "=" + parUpd5.Substring(1) + " - '" + valUpd5 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd5 + "='" + valUpd5 + "'";
                        }
                    }
                }
            }
            // Last pair. Its assignment lands at the end of the SET list, after any earlier pairs
            // that were used.
            if ((parUpd6 != "$") && (!string.IsNullOrEmpty(parUpd6)) && (valUpd6 != "$") && (!string.IsNullOrEmpty(valUpd6)))
            {
                if (valUpd6.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd6.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd6 + "=" + valUpd6;
                }
                else
                {
                    if (parUpd6.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd6.Substring(1) + "=" + parUpd6.Substring(1) + " + '" + valUpd6 + "'";
                    }
                    else
                    {
                        if (parUpd6.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd6.Substring(1) + "=" + parUpd6.Substring(1) + " - '" + valUpd6 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd6 + "='" + valUpd6 + "'";
                        }
                    }
                }
            }

            // WHERE
            varSQL1 = " ";
            // Key conditions are combined with AND and appended after the plant filter, so they
            // can only narrow the rows the plant already selects.
            if ((parClef1 != "$") && (!string.IsNullOrEmpty(parClef1)) && (valClef1 != "$") && (!string.IsNullOrEmpty(valClef1)))
            {
                varSQL1 = varSQL1 + " (" + parClef1 + "='" + valClef1 + "')";
            }
            if ((parClef2 != "$") && (!string.IsNullOrEmpty(parClef2)) && (valClef2 != "$") && (!string.IsNullOrEmpty(valClef2)))
            {
                varSQL1 = varSQL1 + " and (" + parClef2 + "='" + valClef2 + "')";
            }
            if ((parClef3 != "$") && (!string.IsNullOrEmpty(parClef3)) && (valClef3 != "$") && (!string.IsNullOrEmpty(valClef3)))
            {
                varSQL1 = varSQL1 + " and (" + parClef3 + "='" + valClef3 + "')";
            }

            // Query SQL
            varSQL = "update SMPKHD set " + varSQL2;
            // The plant filter is mandatory here too. The statement has no row limit, so every
            // SMPKHD row matching the plant and the keys is updated.
            varSQL = varSQL + " where (plntno='" + parPlantID + "')";
            varSQL = varSQL + " and " + varSQL1;

            // Return
            return varSQL;
        }
        /// <summary>
        /// A third version of the same builder, for SMPKDT. Its arguments, "$" markers, sign
        /// prefixes and NULL/getdate() handling match SetSMPKHD, and as there, several rows are
        /// updated whenever the keys do not single one out.
        /// </summary>
        public static string SetSMPKDT(string parPlantID, string parClef1, string valClef1, string parClef2, string valClef2, string parClef3, string valClef3, string parUpd1, string valUpd1, string parUpd2, string valUpd2, string parUpd3, string valUpd3, string parUpd4, string valUpd4, string parUpd5, string valUpd5, string parUpd6, string valUpd6)
        {
            // The values are escaped before the "$" checks run, as in the other two builders.
            parPlantID = EscapeLiteral(parPlantID);
            valClef1 = EscapeLiteral(valClef1);
            valClef2 = EscapeLiteral(valClef2);
            valClef3 = EscapeLiteral(valClef3);
            valUpd1 = EscapeLiteral(valUpd1);
            valUpd2 = EscapeLiteral(valUpd2);
            valUpd3 = EscapeLiteral(valUpd3);
            valUpd4 = EscapeLiteral(valUpd4);
            valUpd5 = EscapeLiteral(valUpd5);
            valUpd6 = EscapeLiteral(valUpd6);

            // Variables
            string varSQL = string.Empty;
            string varSQL1 = string.Empty;
            string varSQL2 = string.Empty;

            // SET
            varSQL2 = "updttms = getdate()";
            // Example for pair 1: "COLB" with "getdate()" appends ",COLB=getdate()" unquoted,
            // while "COLB" with "10" appends ",COLB='10'".
            if ((parUpd1 != "$") && (!string.IsNullOrEmpty(parUpd1)) && (valUpd1 != "$") && (!string.IsNullOrEmpty(valUpd1)))
            {
                if (valUpd1.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd1.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 = varSQL2 + "," + parUpd1 + "=" + valUpd1;
                }
                else
                {
                    // The sign test runs only after the NULL/getdate() test has failed, so a
                    // prefix is interpreted only for quoted values.
                    if (parUpd1.Substring(0, 1) == "+")
                    {
                        varSQL2 = varSQL2 + "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " + '" + valUpd1 + "'";
                    }
                    else
                    {
                        if (parUpd1.Substring(0, 1) == "-")
                        {
                            varSQL2 = varSQL2 + "," + parUpd1.Substring(1) + "=" + parUpd1.Substring(1) + " - '" + valUpd1 + "'";
                        }
                        else
                        {
                            varSQL2 = varSQL2 + "," + parUpd1 + "='" + valUpd1 + "'";
                        }
                    }
                }
            }
            if ((parUpd2 != "$") && (!string.IsNullOrEmpty(parUpd2)) && (valUpd2 != "$") && (!string.IsNullOrEmpty(valUpd2)))
            {
                if (valUpd2.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd2.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd2 + "=" + valUpd2;
                }
                else
                {
                    if (parUpd2.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " + '" + valUpd2 + "'";
                    }
                    else
                    {
                        if (parUpd2.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd2.Substring(1) + "=" + parUpd2.Substring(1) + " - '" + valUpd2 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd2 + "='" + valUpd2 + "'";
                        }
                    }
                }
            }
            if ((parUpd3 != "$") && (!string.IsNullOrEmpty(parUpd3)) && (valUpd3 != "$") && (!string.IsNullOrEmpty(valUpd3)))
            {
                if (valUpd3.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd3.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd3 + "=" + valUpd3;
                }
                else
                {
                    if (parUpd3.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " + '" + valUpd3 + "'";
                    }
                    else
                    {
                        if (parUpd3.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd3.Substring(1) + "=" + parUpd3.Substring(1) + " - '" + valUpd3 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd3 + "='" + valUpd3 + "'";
                        }
                    }
                }
            }
            if ((parUpd4 != "$") && (!string.IsNullOrEmpty(parUpd4)) && (valUpd4 != "$") && (!string.IsNullOrEmpty(valUpd4)))
            {
                if (valUpd4.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd4.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd4 + "=" + valUpd4;
                }
                else
                {
                    if (parUpd4.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd4.Substring(1) + "=" + parUpd4.Substring(1) + " + '" + valUpd4 + "'";
                    }
                    else
                    {
                        if (parUpd4.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd4.Substring(1) + "=" + parUpd4.Substring(1) + " - '" + valUpd4 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd4 + "='" + valUpd4 + "'";
                        }
                    }
                }
            }
            if ((parUpd5 != "$") && (!string.IsNullOrEmpty(parUpd5)) && (valUpd5 != "$") && (!string.IsNullOrEmpty(valUpd5)))
            {
                if (valUpd5.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd5.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd5 + "=" + valUpd5;
                }
                else
                {
                    if (parUpd5.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd5.Substring(1) + "=" + parUpd5.Substring(1) + " + '" + valUpd5 + "'";
                    }
                    else
                    {
                        if (parUpd5.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd5.Substring(1) + "=" + parUpd5.Substring(1) + " - '" + valUpd5 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd5 + "='" + valUpd5 + "'";
                        }
                    }
                }
            }
            // The sixth pair is the last optional assignment in the SET list.
            if ((parUpd6 != "$") && (!string.IsNullOrEmpty(parUpd6)) && (valUpd6 != "$") && (!string.IsNullOrEmpty(valUpd6)))
            {
                if (valUpd6.ToUpper(CultureInfo.InvariantCulture) == "NULL" || valUpd6.ToLower(CultureInfo.InvariantCulture) == "getdate()")
                {
                    varSQL2 += "," + parUpd6 + "=" + valUpd6;
                }
                else
                {
                    if (parUpd6.Substring(0, 1) == "+")
                    {
                        varSQL2 += "," + parUpd6.Substring(1) + "=" + parUpd6.Substring(1) + " + '" + valUpd6 + "'";
                    }
                    else
                    {
                        if (parUpd6.Substring(0, 1) == "-")
                        {
                            varSQL2 += "," + parUpd6.Substring(1) + "=" + parUpd6.Substring(1) + " - '" + valUpd6 + "'";
                        }
                        else
                        {
                            varSQL2 += "," + parUpd6 + "='" + valUpd6 + "'";
                        }
                    }
                }
            }

            // WHERE
            varSQL1 = " ";
            // Up to three equality tests. With all three used, the tail reads "  (K1='a') and
            // (K2='b') and (K3='c')".
            if ((parClef1 != "$") && (!string.IsNullOrEmpty(parClef1)) && (valClef1 != "$") && (!string.IsNullOrEmpty(valClef1)))
            {
                varSQL1 = varSQL1 + " (" + parClef1 + "='" + valClef1 + "')";
            }
            if ((parClef2 != "$") && (!string.IsNullOrEmpty(parClef2)) && (valClef2 != "$") && (!string.IsNullOrEmpty(valClef2)))
            {
                varSQL1 = varSQL1 + " and (" + parClef2 + "='" + valClef2 + "')";
            }
            if ((parClef3 != "$") && (!string.IsNullOrEmpty(parClef3)) && (valClef3 != "$") && (!string.IsNullOrEmpty(valClef3)))
            {
                varSQL1 = varSQL1 + " and (" + parClef3 + "='" + valClef3 + "')";
            }

            // Query SQL
            varSQL = "update SMPKDT set " + varSQL2;
            // Example result when no update pair is usable but one key is: update SMPKDT set
            // updttms = getdate() where (plntno='P1') and   (K1='a').
            varSQL = varSQL + " where (plntno='" + parPlantID + "')";
            varSQL = varSQL + " and " + varSQL1;

            // Return
            return varSQL;
        }

        #endregion

        #region GetCE Methods

        #region NMRCODE
        /// <summary>
        /// Reads up to three columns from one NMRCODE row matching the site, the reason code and
        /// RSNTYP 'C', and returns them as a single "v1|v2|v3" string. A column that was not
        /// requested, or whose value is empty or DB null, appears as "$". No matching row, a failed
        /// query or any exception yields "$|$|$".
        /// </summary>
        public string GetNMRCODE(string parPntid, string parRsncode, string varSel1, string varSel2, string varSel3)
        {
            // Variables
            string varSQL = string.Empty;
            string varSQLSel = string.Empty;
            string varRet = string.Empty;
            string varValue = string.Empty;
            try
            {
                // The select list starts as "*" and is replaced by varSel1 when that is given;
                // varSel2 and varSel3 are appended with commas. Example: "A","B","C" selects
                // "A,B,C", and "A","$","$" selects "A".
                varSQLSel = "*";
                if ((varSel1 != "$") && (!string.IsNullOrEmpty(varSel1))) { varSQLSel = varSel1; }
                if ((varSel2 != "$") && (!string.IsNullOrEmpty(varSel2))) { varSQLSel = varSQLSel + "," + varSel2; }
                if ((varSel3 != "$") && (!string.IsNullOrEmpty(varSel3))) { varSQLSel = varSQLSel + "," + varSel3; }

                // TOP 1 without ORDER BY takes whichever matching row the server returns first.
                varSQL = "select top 1 " + varSQLSel + " from NMRCODE";
                varSQL = varSQL + " where PNTID='" + EscapeLiteral(parPntid) + "'";
                varSQL = varSQL + " and RSNCODE='" + EscapeLiteral(parRsncode) + "'";
                // Only rows whose RSNTYP is 'C' are considered. The site and the reason code are
                // escaped before being quoted.
                varSQL = varSQL + " and RSNTYP='C'";
                SqlQueryResult varSqlQueryRes = ExecuteQuery(varSQL);
                if (varSqlQueryRes.IsSuccess)
                {
                    // A query that succeeds but returns no row gives the same "$|$|$" as a failed
                    // query.
                    if (varSqlQueryRes.Table.Rows.Count > 0)
                    {
                        // Selection 1
                        if ((varSel1 != "$") && (!string.IsNullOrEmpty(varSel1)))
                        {
                            // Selections are read by position 0, 1 and 2 in the row's ItemArray.
                            // DBNull.ToString() returns an empty string, so a null column becomes
                            // "$".
                            varValue = varSqlQueryRes.Table.Rows[0].ItemArray[0].ToString();
                            if (!string.IsNullOrEmpty(varValue)) { varRet = varValue; } else { varRet = "$"; }
                        }
                        else
                        {
                            // An unrequested first column still fills the first slot with "$", so
                            // this path always yields three pipe-separated fields.
                            varRet = "$";
                        }
                        // Selection 2  
                        if ((varSel2 != "$") && (!string.IsNullOrEmpty(varSel2)))
                        {
                            varValue = varSqlQueryRes.Table.Rows[0].ItemArray[1].ToString();
                            // Example: row values "X" and "" for A and B give "X|$" at this point.
                            if (!string.IsNullOrEmpty(varValue)) { varRet += "|" + varValue; } else { varRet += "|$"; }
                        }
                        else
                        {
                            varRet += "|$";
                        }
                        // Selection 3   
                        if ((varSel3 != "$") && (!string.IsNullOrEmpty(varSel3)))
                        {
                            varValue = varSqlQueryRes.Table.Rows[0].ItemArray[2].ToString();
                            // After the third slot the string has exactly three fields, for
                            // example "X|$|Z".
                            if (!string.IsNullOrEmpty(varValue)) { varRet += "|" + varValue; } else { varRet += "|$"; }
                        }
                        else
                        {
                            varRet += "|$";
                        }
                    }
                    else
                    {
                        varRet = "$|$|$";
                    }
                }
                else
                {
                    varRet = "$|$|$";
                }
                varSqlQueryRes = null;
            }
            catch
            {
                // Every exception is collapsed into the same "$|$|$" as an empty result, so a
                // caller cannot tell a failure from no match.
                varRet = "$|$|$";
            }
            return varRet;
        }
        /// <summary>
        /// Looks up one ERROR_MESSAGE by id and language and returns it. It returns an empty string
        /// when there is no row, the message is empty or null, the query fails, or an exception is
        /// thrown.
        /// </summary>
        public string GetError(string errId, string errLang)
        {
            // Variables
            string varSQL = string.Empty;
            string varRet = string.Empty;
            string varValue = string.Empty;
            try
            {
                varSQL = "select top 1 ERROR_MESSAGE from ERROR_MESSAGES";
                varSQL = varSQL + " where ERROR_ID='" + EscapeLiteral(errId) + "'";
                varSQL = varSQL + " and ERROR_LANG='" + EscapeLiteral(errLang) + "'";
                SqlQueryResult varSqlQueryRes = ExecuteQuery(varSQL);
                if (varSqlQueryRes.IsSuccess)
                {
                    // When no row is found, varRet keeps its initial empty string, which matches
                    // the failure paths.
                    if (varSqlQueryRes.Table.Rows.Count > 0)
                    {
                        varValue = varSqlQueryRes.Table.Rows[0].ItemArray[0].ToString();
                        if (!string.IsNullOrEmpty(varValue)) { varRet = varValue; } else { varRet = ""; }
                    }
                }
                else
                {
                    varRet = "";
                }

                varSqlQueryRes = null;
            }
            catch
            {
                varRet = "";
            }
            return varRet;
        }
        #endregion

        #region GetProcedureNameByClient
        /// <summary>
        /// Permet de récupérer le nom de la procédure stockée en fonction du client connecté.
        /// La procédure lancé pourras avoir le nom passé en paramètre + celui du client s'il existe
        /// </summary>
        /// <param name="parProcedureName"></param>
        /// <param name="parClientName"></param>
        /// <returns></returns>
        public string GetProcedureNameByClient(string parProcedureName, string parClientName)
        {
            SqlQueryResult varSqlQueryRes = null;
            try
            {
                // Looks in sysobjects for a stored procedure (type 'P') named after the procedure
                // followed by the client. Example: "ProcX" with "ABC" looks for "ProcXABC". The
                // whole concatenation is escaped as a single literal.
                string varSql = string.Format("select * from sysobjects where type='P' and name='{0}'", EscapeLiteral(parProcedureName + parClientName));
                varSqlQueryRes = ExecuteQuery(varSql);
                // If any row is found, the client-specific procedure exists and its name is
                // returned; otherwise the unchanged parProcedureName is returned. A null or empty
                // client name makes the lookup target the base name itself, so the result is the
                // base name either way.
                if (varSqlQueryRes.IsSuccess && varSqlQueryRes.Table.Rows.Count != 0)
                {
                    parProcedureName = parProcedureName + parClientName;
                }
            }
            catch (Exception)
            {
            }
            varSqlQueryRes = null;
            // The catch block is empty, so an error during the lookup falls through to returning
            // the base name.
            return parProcedureName;
        }
        #endregion

        #region GetFDCMACTRSql
        /// <summary>
        /// Renvoie la requête de sélection des données des ordres.
        /// </summary>
        /// <param name="parPntid">Code site</param>
        /// <param name="parOrdTyp">Type d'ordre</param>
        /// <param name="parOrdId">Ordre</param>
        /// <param name="parLinId">Ligne</param>
        /// <param name="parStaid">Poste</param>
        /// <param name="parTrnsta">Statut de l'ordre</param>
        /// <returns></returns>
        public static string GetFDCMACTR_Order_status(string parPntid,
                                                    string parOrdTyp,
                                                    string parOrdId,
                                                    string parLinId,
                                                    string parStaid,
                                                    string parTrnsta)
        {
            // Returns SELECT text only. QTYORD, QTYSCR, QTYCMP and PACKQTY are cast to int and
            // aliased back to their own names, so readers of the result see integers under the
            // original column names.
            string varSQL = " SELECT ORDTYP,ORDID,LINID,MATTYP,MATID,CAST(QTYORD AS int) AS QTYORD,QTYUOM,LOTNO,EXPDAT,STAID,MACGRP, MACID, NBREMP, CAST(QTYSCR as int) as QTYSCR, PRODID, KEYVAL, CAST(QTYCMP AS int) AS QTYCMP, TRNSTA,ORDSPLIT, CAST(PACKQTY AS int) AS PACKQTY,PACKUOM FROM FDCMACTR ";
            parPntid = EscapeLiteral(parPntid);
            parOrdTyp = EscapeLiteral(parOrdTyp);
            parOrdId = EscapeLiteral(parOrdId);
            parLinId = EscapeLiteral(parLinId);
            parStaid = EscapeLiteral(parStaid);
            parTrnsta = EscapeLiteral(parTrnsta);
            // The site filter is always written, whatever parPntid holds. Each later filter is
            // added only when its escaped value is non-empty, so an empty argument widens the
            // search instead of matching empty columns.
            varSQL = varSQL + " where pntid='" + parPntid + "'";
            if (!string.IsNullOrEmpty(parOrdTyp)) varSQL = varSQL + " and ordtyp ='" + parOrdTyp + "'";
            if (!string.IsNullOrEmpty(parOrdId)) varSQL = varSQL + " and ordid ='" + parOrdId + "'";
            if (!string.IsNullOrEmpty(parLinId)) varSQL = varSQL + " and linid='" + parLinId + "'";
            if (!string.IsNullOrEmpty(parStaid)) varSQL = varSQL + " and staid='" + parStaid + "'";
            // Example: site "S1", type "OF" and every other argument empty end the text with:
            // where pntid='S1' and ordtyp ='OF'.
            if (!string.IsNullOrEmpty(parTrnsta)) varSQL = varSQL + " and trnsta='" + parTrnsta + "'";
            return varSQL;
        }
        /// <summary>
        /// Renvoie la requête de sélection des données de la dernière ligne de l'ordre.
        /// </summary>
        /// <param name="parPntid">Code site</param>
        /// <param name="parOrdTyp">Type d'ordre</param>
        /// <param name="parOrdId">Ordre</param>
        /// <param name="parLinId">Ligne</param>
        /// <returns></returns>
        public static string GetFDCMACTR_Last_Order_Line(string parPntid,
                                                    string parOrdTyp,
                                                    string parOrdId,
                                                    string parLinId)
        {
            // TOP(1) with ORDER BY CREDAT DESC returns the most recently created matching row.
            // Unlike the order-status query, this one includes MATTYP and returns the quantities
            // without a cast.
            string varSQL = " SELECT TOP(1) MACGRP, MACID, ORDSPLIT, LINID, TRNSTA, STAID, QTYUOM, QTYSTR, QTYCMP, QTYSCR, QTYSAM , MATTYP FROM FDCMACTR ";
            parPntid = EscapeLiteral(parPntid);
            parOrdTyp = EscapeLiteral(parOrdTyp);
            parOrdId = EscapeLiteral(parOrdId);
            parLinId = EscapeLiteral(parLinId);
            varSQL = varSQL + " where PNTID='" + parPntid + "'";
            if (!string.IsNullOrEmpty(parOrdTyp)) varSQL = varSQL + " and ORDTYP ='" + parOrdTyp + "'";
            if (!string.IsNullOrEmpty(parOrdId)) varSQL = varSQL + " and ORDID ='" + parOrdId + "'";
            // The line id is matched as a suffix. Example: LIKE '%010' accepts both "010" and
            // "A010", so any row whose LINID ends with the argument qualifies.
            if (!string.IsNullOrEmpty(parLinId)) varSQL = varSQL + " and LINID LIKE '%" + parLinId + "'";
            varSQL = varSQL + " ORDER BY CREDAT DESC";
            return varSQL;
        }
        /// <summary>
        /// Renvoie la requête de sélection d'une ligne en fonction de son unité de conditionnement.
        /// </summary>
        /// <param name="parPntid">Code site</param>
        /// <param name="parOrdTyp">Type d'ordre</param>
        /// <param name="parOrdId">Ordre</param>
        /// <param name="parQtyuom">Unité d'emballage</param>
        /// <returns></returns>
        public static string GetFDCMACTR_Last_Order_Qtyuom(string parPntid,
                                                    string parOrdTyp,
                                                    string parOrdId,
                                                    string parQtyuom)
        {
            // Picks the newest line of an order for a given QTYUOM, ranked by creation date.
            string varSQL = " SELECT TOP(1) MACGRP, MACID, ORDSPLIT, LINID, TRNSTA, STAID, QTYUOM, QTYSTR, QTYCMP, QTYSCR, QTYSAM FROM FDCMACTR ";
            parPntid = EscapeLiteral(parPntid);
            parOrdTyp = EscapeLiteral(parOrdTyp);
            parOrdId = EscapeLiteral(parOrdId);
            parQtyuom = EscapeLiteral(parQtyuom);
            varSQL = varSQL + " where PNTID='" + parPntid + "'";
            if (!string.IsNullOrEmpty(parOrdTyp)) varSQL = varSQL + " and ORDTYP ='" + parOrdTyp + "'";
            if (!string.IsNullOrEmpty(parOrdId)) varSQL = varSQL + " and ORDID ='" + parOrdId + "'";
            if (!string.IsNullOrEmpty(parQtyuom)) varSQL = varSQL + " and QTYUOM ='" + parQtyuom + "'";
            // Rows whose UPDLOG is 'ReworkOrder' are excluded. The IS NULL branch is needed
            // because UPDLOG <> 'ReworkOrder' evaluates to unknown, not true, when UPDLOG is NULL,
            // so those rows would otherwise be dropped as well.
            varSQL = varSQL + " and (UPDLOG IS NULL or UPDLOG <> 'ReworkOrder')";
            varSQL = varSQL + " ORDER BY CREDAT DESC";
            return varSQL;
        }
        /// <summary>
        /// Renvoie la requête de sélection de la dernière ligne de l'ordre correspondant à l'unité de conditionnement la plus basse.
        /// </summary>
        /// <param name="parPntid">Code site</param>
        /// <param name="parOrdTyp">Type d'ordre</param>
        /// <param name="parOrdId">Ordre</param>
        /// <param name="parLinId">Ligne</param>
        /// <returns></returns>
        public static string GetFDCMACTR_Previous_Order_Qtyuom(string parPntid,
                                                    string parOrdTyp,
                                                    string parOrdId,
                                                    string parLinId)
        {
            // Returns the newest row among the lines that rank before parLinId.
            string varSQL = " SELECT TOP(1) MACGRP, MACID, ORDSPLIT, LINID, TRNSTA, STAID, QTYUOM FROM FDCMACTR ";
            parPntid = EscapeLiteral(parPntid);
            parOrdTyp = EscapeLiteral(parOrdTyp);
            parOrdId = EscapeLiteral(parOrdId);
            parLinId = EscapeLiteral(parLinId);
            varSQL = varSQL + " where PNTID='" + parPntid + "'";
            if (!string.IsNullOrEmpty(parOrdTyp)) varSQL = varSQL + " and ORDTYP ='" + parOrdTyp + "'";
            if (!string.IsNullOrEmpty(parOrdId)) varSQL = varSQL + " and ORDID ='" + parOrdId + "'";
            // With a character LINID the comparison is textual, character by character. Example:
            // "0010" < "0020" holds, but "9" < "10" does not, because '9' sorts after '1'.
            if (!string.IsNullOrEmpty(parLinId)) varSQL = varSQL + " and LINID < '" + parLinId + "'";
            // Rows with the same CREDAT are ordered by the highest QTYUOM first.
            varSQL = varSQL + " ORDER BY CREDAT DESC, QTYUOM DESC";
            return varSQL;
        }
        #endregion

        #region ProcDeleteOrder

        public string ProcDeleteOrder(string parPntid, string parOrdtyp, string parOrdid, SqlTransaction sqlTransaction)
        {
            string varRet = "";

            //Appel de la procédure
            SqlCommand sqlCmd = null;
            sqlCmd = new SqlCommand();
            sqlCmd.CommandText = "dbo.ProcDeleteOrder";
            sqlCmd.CommandType = CommandType.StoredProcedure;
            // Parameters are declared before the lock with fixed sizes: 6 characters for @PNTID
            // and @ORDTYP, 20 for @ORDID, and 100 for the @data output.
            sqlCmd.Parameters.Add(new SqlParameter("@RETURN_VALUE", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, ((byte)(10)), ((byte)(0)), null, DataRowVersion.Current, null));
            sqlCmd.Parameters.Add(new SqlParameter("@PNTID", SqlDbType.VarChar, 6, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, null));
            sqlCmd.Parameters.Add(new SqlParameter("@ORDTYP", SqlDbType.VarChar, 6, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, null));
            sqlCmd.Parameters.Add(new SqlParameter("@ORDID", SqlDbType.VarChar, 20, ParameterDirection.Input, false, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, null));
            sqlCmd.Parameters.Add(new SqlParameter("@data", SqlDbType.VarChar, 100, ParameterDirection.Output, false, ((byte)(0)), ((byte)(0)), null, DataRowVersion.Current, null));
            // The instance monitor serialises this command with any other code that locks the same
            // SqlManager. C# lock is reentrant, so the nested lock on the same object below does
            // not block the thread that already holds it.
            lock (this) // only one command allowed
            {
                // Vérifie que la connexion n'est pas ouverte
                CheckConnection();
                // Execution de la requete SQL
                lock (this) // only one command allowed
                {
                    // Transaction fournie ou nouvelle transaction
                    SqlTransaction varTransaction = sqlTransaction ?? BeginNewTransaction();
                    // From here on, every exit path settles an owned transaction: commit or
                    // rollback in the try, rollback in the catch, and dispose in finally.
                    try
                    {
                        // Déclares la transaction.
                        sqlCmd.Transaction = varTransaction;
                        // Ajouts les paramétres.
                        sqlCmd.Parameters["@PNTID"].Value = parPntid;
                        // The values are bound to the named VarChar parameters instead of being
                        // concatenated into text, so no EscapeLiteral call is made here.
                        sqlCmd.Parameters["@ORDTYP"].Value = parOrdtyp;
                        sqlCmd.Parameters["@ORDID"].Value = parOrdid;
                        // Déclare la connexion
                        sqlCmd.Connection = _sqlConnection;
                        // Execute la commande SQL.
                        sqlCmd.ExecuteNonQuery();

                        // @data is read after execution. A DB null output becomes an empty string
                        // through ToString, and that counts as not "OK" below.
                        varRet = sqlCmd.Parameters["@data"].Value.ToString();
                        // Only an owned transaction is finished here. With a caller's transaction,
                        // acting on the @data text is up to the caller, who receives it as the
                        // return value.
                        if (sqlTransaction == null)
                        {
                            // Commit the transaction.
                            if (varRet == "OK")
                            {
                                varTransaction?.Commit();
                            }
                            else
                            {
                                // Any @data other than exactly "OK" (the comparison is
                                // case-sensitive) undoes the procedure's changes in the owned
                                // transaction.
                                varTransaction.Rollback();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        varRet = ex.Message;
                        // The rollback is done only for the owned transaction. throw; then
                        // rethrows the original exception with its stack trace, so the return
                        // below is not reached on this path.
                        if (sqlTransaction == null) varTransaction.Rollback();
                        throw;
                    }
                    finally
                    {
                        // On this path sqlCmd.Transaction is the owned transaction, and it is
                        // disposed once it has been committed or rolled back.
                        if (sqlTransaction == null && sqlCmd != null && sqlCmd.Transaction != null)
                        {
                            sqlCmd.Transaction.Dispose();
                        }
                    }
                }

            }
            // Returns the @data text, for example "OK" when the procedure reports success.
            return varRet;
        }
        #endregion

        #endregion
        #endregion
        #endregion
    }
    #endregion
    #endregion
}
