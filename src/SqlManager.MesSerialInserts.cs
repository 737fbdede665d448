/*
 * Builds and runs SQL statements for MES serial-number, status, message and transport tables. The
 * static builders assemble SQL text plus a typed SqlParameter array into a SqlParam for a caller
 * to execute, so nothing reaches the database inside them and their conversion errors reach the
 * caller. The instance methods write values into shared, reusable SqlCommand fields, bind them to
 * _sqlConnection and execute at once, turning any exception into a false return. Inputs arrive as
 * strings, are trimmed, then converted with the invariant culture. Init_cmdInsAWMSTUTR must run
 * before InsertAWMSTUTR, because only it creates the AWMSTUTR command.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Forms;

namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Builds, without executing, a DELETE that removes every MESITEMSERNO row whose ORDID
        /// equals the given order id; the returned SqlParam must be run by the caller for anything
        /// to happen.
        /// </summary>
        public static SqlParam DelMESITEMSERNO_SIMU(string parOrderId)
        {
            SqlParam result = new SqlParam();

            // T-SQL accepts DELETE without FROM, so "DELETE MESITEMSERNO WHERE ORDID=@parOrderId"
            // is the full statement; there is no other filter, so all lines and serials of that
            // order go.
            String str = "DELETE MESITEMSERNO";
            str += " WHERE ORDID=@parOrderId";


            // The order id is passed as a parameter rather than spliced into the text, and is
            // declared VarChar(30); longer string values are cut to 30 characters when sent, so
            // the WHERE compares against the shortened id.
            SqlParameter[] param =
            {
                new SqlParameter
                {
                    ParameterName = "@parOrderId",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 30,
                    Value = parOrderId
                }
            };

            // The SQL text and its parameter array are stored together in the result so the
            // executing code can attach both to one command.
            result.SqlString = str;
            result.SetSqlCustParameter(param);

            return result;
        }

        /// <summary>
        /// Builds a query that returns only the SNID column of MESSNLIST rows for one order whose
        /// STAID is '0'; the caller runs it and reads the rows.
        /// </summary>
        public static SqlParam GetMESSNLIST_UNUSED(string parOrderId)
        {
            SqlParam result = new SqlParam();

            String str = "SELECT SNID FROM MESSNLIST";
            str += " WHERE ORDID=@parOrderId";
            // The STAID filter is a fixed literal inside the SQL text, so only the order id varies
            // between calls and the same text can be reused with a new parameter value.
            str += " AND STAID='0'";

            SqlParameter[] param =
            {
                new SqlParameter
                {
                    ParameterName = "@parOrderId",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 30,
                    Value = parOrderId
                }
            };

            result.SqlString = str;
            result.SetSqlCustParameter(param);

            return result;
        }

        /// <summary>
        /// Builds a DELETE for all MESSNLIST rows of one order, the same shape as the MESITEMSERNO
        /// delete above but against MESSNLIST; the parentheses around the condition do not change
        /// its meaning.
        /// </summary>
        public static SqlParam DelMESSNLIST(string parOrderId)
        {
            SqlParam result = new SqlParam();

            String str = "DELETE MESSNLIST";
            str += " WHERE (ORDID=@parOrderId)";


            SqlParameter[] param =
            {
                new SqlParameter
                {
                    ParameterName = "@parOrderId",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 30,
                    Value = parOrderId
                }
            };

            result.SqlString = str;
            result.SetSqlCustParameter(param);

            return result;
        }
        /// <summary>
        /// Same delete as DelMESSNLIST, but the target table name is MESSNLIST followed by a
        /// caller-supplied suffix, so one builder can clear the order from several numbered tables
        /// or views.
        /// </summary>
        public static SqlParam DelMESSNLISTx(string parViewNumber, string parOrderId)
        {
            SqlParam result = new SqlParam();

            // A table name cannot be a parameter, so the suffix is spliced into a bracket-quoted
            // identifier; doubling every "]" keeps it inside the brackets, e.g. suffix "2]x" gives
            // [MESSNLIST2]]x], which SQL Server reads as the single name MESSNLIST2]x. A null
            // suffix is treated like an empty one instead of throwing.
            String str = "DELETE [MESSNLIST" + (parViewNumber ?? string.Empty).Replace("]", "]]") + "]";
            // Only the order id stays parameterised; the WHERE clause is identical to the one in
            // DelMESSNLIST.
            str += " WHERE (ORDID=@parOrderId)";


            SqlParameter[] param =
            {
                new SqlParameter
                {
                    ParameterName = "@parOrderId",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 30,
                    Value = parOrderId
                }
            };

            result.SqlString = str;
            result.SetSqlCustParameter(param);

            return result;
        }

        /// <summary>
        /// Builds an INSERT of one row into MESMESSAGE with a timestamp and five text fields; every
        /// text argument is trimmed, so a null argument throws NullReferenceException here, before
        /// any SqlParam is returned.
        /// </summary>
        public static SqlParam InsertMESMESSAGE(string parSender,
                                           string parReceiver,
                                           string parLogin,
                                           string parActionType,
                                           string parMessage)
        {
            SqlParam result = new SqlParam();

            // The column list and the VALUES placeholders are in the same order, and each
            // placeholder name matches one entry in the parameter array below; renaming one side
            // without the other makes the command fail when executed.
            result.SqlString = "INSERT INTO MESMESSAGE (Timestamp, "
                                + "Sender,"
                                + "Receiver,"
                                + "Login,"
                                + "ActionType,"
                                + "Message"
                                + ") VALUES ("
                                + "@Timestamp,"
                                + "@Sender,"
                                + "@Receiver,"
                                + "@Login,"
                                + "@ActionType,"
                                + "@Message"
                                + ")";

            // Sender, Receiver, Login and ActionType are VarChar(50) and Message is VarChar(8000),
            // the largest non-max VarChar size; longer strings are cut to those lengths when sent
            // rather than rejected.
            SqlParameter[] param =
             {
                new SqlParameter
                {
                    // The timestamp is taken from local time when this builder runs, not when the
                    // caller later executes the statement, so any delay between the two is not
                    // reflected in the stored time.
                    ParameterName = "@Timestamp",
                    SqlDbType = SqlDbType.DateTime,
                    Value = DateTime.Now
                },
                new SqlParameter
                {
                    ParameterName = "@Sender",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parSender.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@Receiver",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parReceiver.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@Login",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parLogin.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@ActionType",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parActionType.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@Message",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 8000,
                    Value = parMessage.Trim()
                }
             };

             // Unlike the delete builders, the SQL text was written straight into result.SqlString
             // above, so only the parameters remain to be attached here.
             result.SetSqlCustParameter(param);

            return result;
        }

        

        /// <summary>
        /// Builds an INSERT of one status row into MESSTATUS for an order and line, stamping CREDAT
        /// with the local time at build time; all strings are trimmed, so null arguments throw
        /// here.
        /// </summary>
        public static SqlParam InsertMESSTATUS_small(string parOrdid,
                                            string parLineid,
                                            string parStaid,
                                            string parMessage)
        {
            SqlParam result = new SqlParam();

            // Five columns and five placeholders in matching order; CREDAT is filled by the
            // builder rather than by the caller.
            result.SqlString = "INSERT INTO MESSTATUS (ORDID,LINEID,STAID,STAMES,CREDAT) "
                                + "VALUES ("
                                + "@ORDID,"
                                + "@LINEID,"
                                + "@STAID,"
                                + "@STAMES,"
                                + "@CREDAT"
                                + ")";

             // The status id is parsed with Convert.ToInt16 although the column parameter is
             // declared Int, so it must be whole-number text in the Int16 range: " 12 " becomes
             // 12, "12.5" or "abc" throws FormatException, and "40000" throws OverflowException,
             // all before a SqlParam exists.
             SqlParameter[] param =
             {
                new SqlParameter
                {
                    // ORDID is VarChar(30) and LINEID VarChar(50) here, while STAMES holds at most
                    // 100 characters of the trimmed message when sent.
                    ParameterName = "@ORDID",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 30,
                    Value = parOrdid.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@LINEID",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 50,
                    Value = parLineid.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@STAID",
                    SqlDbType = SqlDbType.Int,
                    Value = Convert.ToInt16(parStaid.Trim(), CultureInfo.InvariantCulture)
                },
                new SqlParameter
                {
                    ParameterName = "@STAMES",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 100,
                    Value = parMessage.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@CREDAT",
                    SqlDbType = SqlDbType.DateTime,
                    Value = DateTime.Now
                }
             };

             // No catch in this builder: parse failures from the status id propagate to the
             // caller, which therefore gets either a complete SqlParam or an exception.
             result.SetSqlCustParameter(param);

            return result;
        }

        /// <summary>
        /// Builds an INSERT of one name/value pair into FDCPARAMDT keyed by plant, order type,
        /// order id and line; the caller executes it, typically once per field.
        /// </summary>
        public static SqlParam InsertFDCPARAMDT(string parPntid,
                                            string parOrdtyp,
                                            string parOrdid,
                                            string parLinid,
                                            string parFieldname,
                                            string parFieldvalue)
        {
            SqlParam result = new SqlParam();

            // Six columns and six placeholders in matching order; unlike the other inserts here,
            // no timestamp column is written.
            result.SqlString = "INSERT INTO FDCPARAMDT (PNTID,ORDTYP,ORDID,LINID,FIELDNAME,FIELDVALUE) "
                                 + "VALUES ("
                                 + "@PNTID,"
                                 + "@ORDTYP,"
                                 + "@ORDID,"
                                 + "@LINID,"
                                 + "@FIELDNAME,"
                                 + "@FIELDVALUE"
                                 + ")";

            // The key columns are narrow VarChar (6, 6, 20 and 6 characters) while FIELDNAME and
            // FIELDVALUE are NVarChar(100), so those two keep non-ASCII text; any value longer
            // than its size is cut to that size when sent.
            SqlParameter[] param =
             {
                new SqlParameter
                {
                    ParameterName = "@PNTID",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 6,
                    Value = parPntid.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@ORDTYP",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 6,
                    Value = parOrdtyp.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@ORDID",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 20,
                    Value = parOrdid.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@LINID",
                    SqlDbType = SqlDbType.VarChar,
                    Size = 6,
                    Value = parLinid.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@FIELDNAME",
                    SqlDbType = SqlDbType.NVarChar,
                    Size = 100,
                    Value = parFieldname.Trim()
                },
                new SqlParameter
                {
                    ParameterName = "@FIELDVALUE",
                    SqlDbType = SqlDbType.NVarChar,
                    Size = 100,
                    Value = parFieldvalue.Trim()
                }
             };

            // All six values are trimmed strings, so the only failure this builder can raise is a
            // NullReferenceException from a null argument.
            result.SetSqlCustParameter(param);

            return result;
        }

        /// <summary>
        /// Fills the shared _cmdInsMESITEMSERNO command with one serial-number row, including the
        /// extra aPSEFLAG value, and executes it immediately; it returns true only when
        /// ExecuteNonQuery completed without an exception.
        /// </summary>
        public bool InsertMESITEMSERNO_SIMU(string parOrdid,
                                      string parLineId,
                                      string parItemId,
                                      string parSerno,
                                      string parItemType,
                                      string parPackType,
                                      string parItemMst,
                                      string parSernoMst,
                                      string parQty,
                                      string parPrinted,
                                      string parVerified,
                                      string parValid,string paraPSEflag)

        {
            // Starts as success and is cleared only by the catch, so a missing parameter name, a
            // null argument, a bad quantity or a database error all surface the same way, as
            // false.
            bool result = true;

            // The command is a shared field, so calls must not overlap: each one overwrites the
            // parameter values of the previous call before executing.
            try
            {
                // Each value is looked up by name in the command's parameter collection; a name
                // the command does not define throws IndexOutOfRangeException, which the catch
                // turns into false.
                _cmdInsMESITEMSERNO.Parameters["@ORDID"].Value =
                    Convert.ToString(parOrdid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@LINEID"].Value =
                    Convert.ToString(parLineId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@ITEM"].Value =
                    Convert.ToString(parItemId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@SERNO"].Value =
                    Convert.ToString(parItemMst.Trim(), CultureInfo.InvariantCulture);

                _cmdInsMESITEMSERNO.Parameters["@SERNO"].Value =
                    Convert.ToString(parSerno.Trim(), CultureInfo.InvariantCulture);

                _cmdInsMESITEMSERNO.Parameters["@ITEMTYP"].Value =
                    Convert.ToString(parItemType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@PACKTYP"].Value =
                    Convert.ToString(parPackType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@ITEMMST"].Value =
                    Convert.ToString(parItemMst.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@SERNOMST"].Value =
                    Convert.ToString(parSernoMst.Trim(), CultureInfo.InvariantCulture);
                // The quantity is the only numeric field and is parsed with the invariant culture,
                // so "2.5" becomes 2.5 while a comma is never read as the decimal separator;
                // unparsable text ends in the catch.
                _cmdInsMESITEMSERNO.Parameters["@QUANTITY"].Value =
                    Convert.ToDecimal(parQty.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@PRINTED"].Value =
                    Convert.ToString(parPrinted.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@VERIFIED"].Value =
                    Convert.ToString(parVerified.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@VALID"].Value =
                    Convert.ToString(parValid.Trim(), CultureInfo.InvariantCulture);
                // This flag parameter is the difference from InsertMESITEMSERNO, so the command
                // used here must define @aPSEFLAG in addition to the columns set there.
                _cmdInsMESITEMSERNO.Parameters["@aPSEFLAG"].Value =
                          Convert.ToString(paraPSEflag.Trim(), CultureInfo.InvariantCulture);

                // The creation time is stamped at execution time from the local clock, not
                // supplied by the caller.
                _cmdInsMESITEMSERNO.Parameters["@CREDAT"].Value = DateTime.Now;

                // The connection is reattached on every call and CheckConnection is not called
                // here, so _sqlConnection must already be open or ExecuteNonQuery throws and the
                // method returns false.
                _cmdInsMESITEMSERNO.Connection = _sqlConnection;
                _cmdInsMESITEMSERNO.ExecuteNonQuery();

                    
            }
            catch
            {
                // The exception itself is discarded; callers only learn that the insert failed,
                // not why.
                result = false;
            }

            return result;
        }

        public bool InsertMESITEMSERNOx(string parOrdid,
                                      string parLineId,
                                      string parItemId,
                                      string parSerno,
                                      string parItemType,
                                      string parPackType,
                                      string parItemMst,
                                      string parSernoMst,
                                      string parQty,
                                      string parPrinted,
                                      string parVerified,
                                      string parValid,string paraPSEflag)
        
        {
            // As in the other MESITEMSERNO inserts, false is the only failure signal and no
            // exception leaves the method.
            bool result = true;
            
            try
            {
                _cmdInsMESITEMSERNO.Parameters["@ORDID"].Value =
                    Convert.ToString(parOrdid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@LINEID"].Value =
                    Convert.ToString(parLineId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@ITEM"].Value =
                    Convert.ToString(parItemId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@SERNO"].Value =
                    Convert.ToString(parItemMst.Trim(), CultureInfo.InvariantCulture);

                    _cmdInsMESITEMSERNO.Parameters["@SERNO"].Value =
                        Convert.ToString(parSerno.Trim(), CultureInfo.InvariantCulture);

                _cmdInsMESITEMSERNO.Parameters["@ITEMTYP"].Value =
                    Convert.ToString(parItemType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@PACKTYP"].Value =
                    Convert.ToString(parPackType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@ITEMMST"].Value =
                    Convert.ToString(parItemMst.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@SERNOMST"].Value =
                    Convert.ToString(parSernoMst.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@QUANTITY"].Value =
                    Convert.ToDecimal(parQty.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@PRINTED"].Value =
                    Convert.ToString(parPrinted.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@VERIFIED"].Value =
                    Convert.ToString(parVerified.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@VALID"].Value =
                    Convert.ToString(parValid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@aPSEFLAG"].Value =
                          Convert.ToString(paraPSEflag.Trim(), CultureInfo.InvariantCulture);

                _cmdInsMESITEMSERNO.Parameters["@CREDAT"].Value = DateTime.Now;

                // No connection check precedes execution, so this method depends on _sqlConnection
                // already being usable.
                _cmdInsMESITEMSERNO.Connection = _sqlConnection;
                _cmdInsMESITEMSERNO.ExecuteNonQuery();
            
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Writes one serial-number row through the shared _cmdInsMESITEMSERNO command without the
        /// flag value, and is the only MESITEMSERNO insert here that calls CheckConnection before
        /// executing.
        /// </summary>
        public bool InsertMESITEMSERNO(string parOrdid,
                                      string parLineId,
                                      string parItemId,
                                      string parSerno,
                                      string parItemType,
                                      string parPackType,
                                      string parItemMst,
                                      string parSernoMst,
                                      string parQty,
                                      string parPrinted,
                                      string parVerified,
                                      string parValid)
        {
            // Success unless the catch below runs; parse errors, missing parameters and SQL errors
            // all yield false.
            bool result = true;
            
            try
            {
                _cmdInsMESITEMSERNO.Parameters["@ORDID"].Value =
                    Convert.ToString(parOrdid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@LINEID"].Value =
                    Convert.ToString(parLineId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@ITEM"].Value =
                    Convert.ToString(parItemId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@SERNO"].Value =
                    Convert.ToString(parItemMst.Trim(), CultureInfo.InvariantCulture);

                    _cmdInsMESITEMSERNO.Parameters["@SERNO"].Value =
                        Convert.ToString(parSerno.Trim(), CultureInfo.InvariantCulture);

                _cmdInsMESITEMSERNO.Parameters["@ITEMTYP"].Value =
                    Convert.ToString(parItemType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@PACKTYP"].Value =
                    Convert.ToString(parPackType.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@ITEMMST"].Value =
                    Convert.ToString(parItemMst.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@SERNOMST"].Value =
                    Convert.ToString(parSernoMst.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@QUANTITY"].Value =
                    Convert.ToDecimal(parQty.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@PRINTED"].Value =
                    Convert.ToString(parPrinted.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@VERIFIED"].Value =
                    Convert.ToString(parVerified.Trim(), CultureInfo.InvariantCulture);
                _cmdInsMESITEMSERNO.Parameters["@VALID"].Value =
                    Convert.ToString(parValid.Trim(), CultureInfo.InvariantCulture);

                _cmdInsMESITEMSERNO.Parameters["@CREDAT"].Value = DateTime.Now;

                // CheckConnection runs after all values are set and before the connection is
                // attached, so the command binds to whatever _sqlConnection holds once the check
                // has finished.
                CheckConnection();
                _cmdInsMESITEMSERNO.Connection = _sqlConnection;
                _cmdInsMESITEMSERNO.ExecuteNonQuery();
            }
            catch
            {
                // Any failure, including one raised inside CheckConnection, is swallowed and
                // reported only as false.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Creates the AWMSTUTR insert command and declares its 17 typed parameters; it sets no
        /// connection and no values, so InsertAWMSTUTR must follow it, and calling it again
        /// replaces the command with a fresh one.
        /// </summary>
        public void Init_cmdInsAWMSTUTR()
        {
            // Column list and placeholders are in the same order, 17 of each; every placeholder
            // needs a matching Parameters.Add below or execution fails.
            _cmdInsAWMSTUTR = new SqlCommand("INSERT INTO AWMSTUTR (PNTID,MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,ITEMID,SERNO,IDMST,QTYTRA,QTYUOM,STAID,CREDAT,LINSTU,QTYBOX,ACTIVE) VALUES (@PNTID,@MACGRP,@MACID,@ORDTYP,@ORDID,@LINID,@MATTYP,@ITEMID,@SERNO,@IDMST,@QTYTRA,@QTYUOM,@STAID,@CREDAT,@LINSTU,@QTYBOX,@ACTIVE)");
            _cmdInsAWMSTUTR.CommandType = CommandType.Text;


            _cmdInsAWMSTUTR.Parameters.Add("@PNTID", SqlDbType.VarChar, 6);
            _cmdInsAWMSTUTR.Parameters.Add("@MACGRP", SqlDbType.VarChar, 20);
            _cmdInsAWMSTUTR.Parameters.Add("@MACID", SqlDbType.VarChar, 20);
            _cmdInsAWMSTUTR.Parameters.Add("@ORDTYP", SqlDbType.VarChar, 6);
            _cmdInsAWMSTUTR.Parameters.Add("@ORDID", SqlDbType.VarChar, 24);
            _cmdInsAWMSTUTR.Parameters.Add("@LINID", SqlDbType.VarChar, 6);
            _cmdInsAWMSTUTR.Parameters.Add("@MATTYP", SqlDbType.VarChar, 6);
            _cmdInsAWMSTUTR.Parameters.Add("@ITEMID", SqlDbType.VarChar, 20);
            _cmdInsAWMSTUTR.Parameters.Add("@SERNO", SqlDbType.VarChar, 20);
            // IDMST is BigInt and QTYTRA Decimal with no precision or scale given, so those are
            // taken from the values assigned in InsertAWMSTUTR; QTYBOX and ACTIVE are Int.
            _cmdInsAWMSTUTR.Parameters.Add("@IDMST", SqlDbType.BigInt);
            _cmdInsAWMSTUTR.Parameters.Add("@QTYTRA", SqlDbType.Decimal);
            _cmdInsAWMSTUTR.Parameters.Add("@QTYUOM", SqlDbType.VarChar, 6);
            _cmdInsAWMSTUTR.Parameters.Add("@STAID", SqlDbType.VarChar, 10);
            _cmdInsAWMSTUTR.Parameters.Add("@CREDAT", SqlDbType.DateTime);
            _cmdInsAWMSTUTR.Parameters.Add("@LINSTU", SqlDbType.VarChar, 6);
            _cmdInsAWMSTUTR.Parameters.Add("@QTYBOX", SqlDbType.Int);
            _cmdInsAWMSTUTR.Parameters.Add("@ACTIVE", SqlDbType.Int);
        }

        /// <summary>
        /// Fills the prepared AWMSTUTR command from string inputs, converts the numeric ones, adds
        /// fixed status and active values, and executes one insert; it returns false and shows the
        /// details in a message box on any failure.
        /// </summary>
        public bool InsertAWMSTUTR(String parPlantId,
                                   String parMacGrp,
                                   String parMacid,
                                   String parOrdTyp,
                                   String parOrdid,
                                   String parOrdLine,
                                   String parMattyp,
                                   String parItemId,
                                   String parSerno,
                                   String parIdmst,
                                   String parQty,
                                   String parQtyUom,
                                   String parItemStaid,
                                   string parQtyBox,
                                   bool checkConnected)        
        {
            // Cleared only in the catch; a true result means ExecuteNonQuery ran without throwing.
            bool result = true;            
            

            // The parameter names used below must match those declared in Init_cmdInsAWMSTUTR; if
            // that method was never called, the first access throws NullReferenceException and
            // goes to the catch.
            try
            {
                _cmdInsAWMSTUTR.Parameters["@PNTID"].Value =
                    Convert.ToString(parPlantId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@MACGRP"].Value =
                    Convert.ToString(parMacGrp.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@MACID"].Value =
                    Convert.ToString(parMacid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@ORDTYP"].Value =
                    Convert.ToString(parOrdTyp.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@ORDID"].Value =
                    Convert.ToString(parOrdid.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@LINID"].Value =
                    Convert.ToString(parOrdLine.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@MATTYP"].Value =
                    Convert.ToString(parMattyp.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@ITEMID"].Value =
                    Convert.ToString(parItemId.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@SERNO"].Value =
                    Convert.ToString(parSerno.Trim(), CultureInfo.InvariantCulture);
                // The master id may be the text "null" in any case and with surrounding spaces,
                // which stores DBNull: " NULL " gives DBNull, while "42" gives 42L. A null
                // reference becomes empty text, misses this test and then fails at Trim in the
                // else branch.
                if ((parIdmst ?? string.Empty).Trim().ToLowerInvariant() == "null")
                    _cmdInsAWMSTUTR.Parameters["@IDMST"].Value = System.DBNull.Value;
                else
                    _cmdInsAWMSTUTR.Parameters["@IDMST"].Value =
                        Convert.ToInt64(parIdmst.Trim(), CultureInfo.InvariantCulture);

                // The quantity is parsed as decimal with the invariant culture, so "1.25" is 1.25;
                // non-numeric text throws into the catch.
                _cmdInsAWMSTUTR.Parameters["@QTYTRA"].Value =
                    Convert.ToDecimal(parQty.Trim(), CultureInfo.InvariantCulture);
                _cmdInsAWMSTUTR.Parameters["@QTYUOM"].Value =
                    Convert.ToString(parQtyUom.Trim(), CultureInfo.InvariantCulture);
                // STAID is fixed to "AVA" for every row written here, while the caller's status
                // value goes to LINSTU instead.
                _cmdInsAWMSTUTR.Parameters["@STAID"].Value = "AVA";
                _cmdInsAWMSTUTR.Parameters["@CREDAT"].Value = DateTime.Now;
                _cmdInsAWMSTUTR.Parameters["@LINSTU"].Value =
                    Convert.ToString(parItemStaid.Trim(), CultureInfo.InvariantCulture);

                // Box quantity must be whole-number text within Int32 range: "12" gives 12, "12.0"
                // throws FormatException.
                _cmdInsAWMSTUTR.Parameters["@QTYBOX"].Value =
                    Convert.ToInt32(parQtyBox.Trim(), CultureInfo.InvariantCulture);

                // Every row inserted here is marked active with 1.
                _cmdInsAWMSTUTR.Parameters["@ACTIVE"].Value = 1;


                // When checkConnected is false the connection check is skipped, so the caller must
                // already have ensured that _sqlConnection is usable.
                if(checkConnected) CheckConnection();
                _cmdInsAWMSTUTR.Connection = _sqlConnection;
                _cmdInsAWMSTUTR.ExecuteNonQuery();

 
            }
            catch (Exception e)
            {
                // The error text is built from the exception and the raw, untrimmed inputs so the
                // failing row can be identified from the message alone.
                string msg = string.Empty;
                // For SqlException the server error number is put first, on its own line.
                if (e is SqlException) msg += ((SqlException)e).Number + "\r";

                msg += e.Message + "\r";
                msg += "--------------------------\r";
                msg += "PlantID\t: " + parPlantId + "\r";
                msg += "MacID\t: " + parMacid + "\r";
                msg += "MacGrp\t: " + parMacGrp + "\r";
                msg += "OrdTyp\t: " + parOrdTyp + "\r";
                msg += "OrdID\t: " + parOrdid + "\r";
                msg += "OrdLine\t: " + parOrdLine + "\r";
                msg += "Mattyp\t: " + parMattyp + "\r";
                msg += "ItemID\t: " + parItemId + "\r";
                msg += "IdMst\t: " + parIdmst + "\r";
                msg += "Serno\t: " + parSerno + "\r";
                msg += "Qty\t: " + parQty + "\r";
                msg += "QtyUom\t: " + parQtyUom + "\r";
                msg += "ItemStaid\t: " + parItemStaid + "\r";
                msg += "QtyBox\t: " + parQtyBox + "\r";
                msg += "checkConnected : " + checkConnected.ToString() + "\r";
                msg += "--------------------------\r";
                msg += e.StackTrace;
                // The message box is modal, so the calling thread waits until the user dismisses
                // it before false is returned.
                MessageBox.Show(msg);


                // Reached after any exception, whether from parsing, a missing command or
                // parameter, CheckConnection or the database.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Creates a parameter with name, type, explicit size and value in one call; the size
        /// limits how much of a variable-length value is sent.
        /// </summary>
        static SqlParameter PrepareSqlParameter(string parameterName,
                                                   SqlDbType sqlDbType,
                                                   int size, object value)
        {
            var sqlParameter = new SqlParameter();

            sqlParameter.ParameterName = parameterName;
            sqlParameter.SqlDbType = sqlDbType;
            sqlParameter.Size = size;
            sqlParameter.Value = value;
            
            return sqlParameter;
        }

        /// <summary>
        /// Same as the sized overload but leaves Size unset, so for variable-length types the
        /// provider derives the size from the value.
        /// </summary>
        static SqlParameter PrepareSqlParameter(string parameterName,
                                                     SqlDbType sqlDbType,
                                                     object value)
        {
            var sqlParameter = new SqlParameter();

            sqlParameter.ParameterName = parameterName;
            sqlParameter.SqlDbType = sqlDbType;
            sqlParameter.Value = value;
            
            return sqlParameter;
        }

        /// <summary>
        /// Same as the unsized overload plus an explicit IsNullable setting on the parameter.
        /// </summary>
        static SqlParameter PrepareSqlParameter(string parameterName,
                                                     SqlDbType sqlDbType,
                                                     object value,
                                                     bool isNullable)
        {
            var sqlParameter = new SqlParameter();

            sqlParameter.ParameterName = parameterName;
            sqlParameter.SqlDbType = sqlDbType;
            sqlParameter.IsNullable = isNullable;
            sqlParameter.Value = value;
            
            return sqlParameter;
        }
    }
}
