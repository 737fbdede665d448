/*
 * Builds parameterized SQL for the FDCMACTR table and, in one method, runs it. Three static
 * builders create a SqlParam with the statement text in SqlString and a SqlParameter array
 * attached through SetSqlCustParameter. Two of them are INSERTs and one is a filtered SELECT. None
 * of these builders opens a connection, so the caller must execute the returned SqlParam
 * elsewhere. The instance method InsertFDCMACTR_old builds its own SqlCommand, fills defaults for
 * blank quantities, and executes the command on the class's _sqlConnection after CheckConnection.
 * Text inputs are trimmed, and quantity strings are parsed as decimals with the invariant culture,
 * so "12.50" gives 12.50 on any machine.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;


namespace EVTAVAN.ARC.Engine
{
    public partial class SqlManager : IDisposable
    {
        /// <summary>
        /// Builds an INSERT of one FDCMACTR row in which the caller supplies every one of the 31
        /// columns, including start and end dates, completed, scrap and sample quantities, both
        /// user fields and all three timestamps. Every string argument is trimmed, so a null
        /// argument throws NullReferenceException while the array is being built, before any SQL
        /// exists. A quantity string that is empty or not numeric throws FormatException from
        /// Convert.ToDecimal.
        /// </summary>
        public static SqlParam InsertFDCMACTR(string parPlantId, string parMacGrp, string parMacid
            , string parOrdTyp, string parOrdid, string parOrdLine, string parOrdSplit, string parMattyp, string parMatid, string parProdid
            , string parQtyOrd, string parQtyUom, string parLotNo, DateTime parExpDat,
            string parQtyStr, string parNbrEmp, string parKeyval, string parPackQty, string parPackUom, string parTNSTA, string parSTAID,
            DateTime parStrdat, DateTime parEnddat, string parQtyCmp, string parQtyScr, string parQtySam,
            string parUserfld1, string parUserfld2, DateTime parCredat, DateTime parUpddat, DateTime parTrnSeq)
        {

            SqlParam sqlParam = new SqlParam();
            // Each @name in VALUES needs a SqlParameter with the same ParameterName below. Adding
            // or removing a column means editing both this text and the array.
            sqlParam.SqlString = "INSERT INTO FDCMACTR (PNTID,MACGRP,MACID,ORDTYP,ORDID,LINID,STRDAT,ENDDAT,MATTYP,MATID,PRODID,QTYORD,QTYCMP,QTYSCR,QTYUOM,LOTNO,EXPDAT,STAID,TRNSEQ,CREDAT,UPDDAT,QTYSTR,NBREMP,TRNSTA,KEYVAL,ORDSPLIT,PACKQTY,PACKUOM,USERFLD1,USERFLD2,QTYSAM) VALUES (@PNTID,@MACGRP,@MACID,@ORDTYP,@ORDID,@LINID,@STRDAT,@ENDDAT,@MATTYP,@MATID,@PRODID,@QTYORD,@QTYCMP,@QTYSCR,@QTYUOM,@LOTNO,@EXPDAT,@STAID,@TRNSEQ,@CREDAT,@UPDDAT,@QTYSTR,@NBREMP,@TRNSTA,@KEYVAL,@ORDSPLIT,@PACKQTY,@PACKUOM,@USERFLD1,@USERFLD2,@QTYSAM)";

            // The array order differs from the column order in the SQL text, for example STRDAT is
            // listed near the end. SqlClient binds parameters by name, so only the names must
            // match. For VarChar parameters, Size caps what is sent: a trimmed value longer than
            // Size is cut to that many characters.
            SqlParameter[] ret = {
                    new SqlParameter {
                        // Trimming first means padded input such as "  P01 " is stored as "P01",
                        // and the 6-character Size applies to the trimmed text.
                        ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacGrp.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdTyp.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6,  Value = parOrdLine.Trim()
                    },

                    new SqlParameter {
                        ParameterName = "@MATTYP", SqlDbType = SqlDbType.VarChar, Size = 10, Value = parMattyp.Trim()
                    },

                    new SqlParameter {
                        ParameterName = "@MATID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMatid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@PRODID", SqlDbType = SqlDbType.VarChar, Size = 20,
                        Value = parProdid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@QTYORD", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parQtyOrd.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@QTYCMP", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parQtyCmp.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@QTYSCR", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parQtyScr.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@QTYUOM", SqlDbType = SqlDbType.VarChar, Size = 6, 
                        Value = parQtyUom.Trim()
                        
                    },
                    new SqlParameter {
                        ParameterName = "@LOTNO", SqlDbType = SqlDbType.VarChar, Size = 20,
                        Value = parLotNo.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@EXPDAT", SqlDbType = SqlDbType.DateTime, Value = parExpDat

                    },
                    new SqlParameter {
                        ParameterName = "@TRNSTA", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parTNSTA.Trim()

                    },
                    
                    new SqlParameter {
                        ParameterName = "@STAID", SqlDbType = SqlDbType.VarChar,Size = 10,
                        Value = parSTAID.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@TRNSEQ", SqlDbType = SqlDbType.DateTime,  Value = parTrnSeq
                    },
                    new SqlParameter {
                        ParameterName = "@CREDAT", SqlDbType = SqlDbType.DateTime,  Value = parCredat
                    },
                    new SqlParameter {
                        ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime,  Value = parUpddat
                    },
                    new SqlParameter {
                        ParameterName = "@QTYSTR", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parQtyStr.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@NBREMP", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parNbrEmp.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@KEYVAL", SqlDbType = SqlDbType.VarChar,
                        Size = 10, Value = parKeyval.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar,
                        Size = 24, Value = parOrdSplit.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@PACKQTY", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parPackQty.Trim(),CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@PACKUOM", SqlDbType = SqlDbType.VarChar,
                        Size = 10, Value = parPackUom.Trim()
                    }
                    ,new SqlParameter {
                        ParameterName = "@USERFLD1", SqlDbType = SqlDbType.VarChar,
                        Size = 20, Value = parUserfld1.Trim()
                    }
                    ,new SqlParameter {
                        ParameterName = "@USERFLD2", SqlDbType = SqlDbType.VarChar,
                        Size = 20, Value = parUserfld2.Trim()
                    }
                    ,new SqlParameter {
                        ParameterName = "@STRDAT", SqlDbType = SqlDbType.DateTime, Value = parStrdat

                    },
                    new SqlParameter {
                        ParameterName = "@ENDDAT", SqlDbType = SqlDbType.DateTime, Value = parEnddat

                    },
                    new SqlParameter {
                        ParameterName = "@QTYSAM", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parQtySam.Trim(), CultureInfo.InvariantCulture)

                    }
                };

            // Attaches the parameters to the SqlParam so that they travel with SqlString to
            // whatever executes it.
            sqlParam.SetSqlCustParameter(ret);
            return sqlParam;
        }

        /// <summary>
        /// Builds an INSERT for a newly assigned row. It writes 28 columns and leaves STRDAT,
        /// ENDDAT and QTYSAM out of the statement. QTYCMP and QTYSCR are fixed at 0, USERFLD1 and
        /// USERFLD2 at "0", and TRNSEQ, CREDAT and UPDDAT are taken from the clock. Transaction
        /// status and station still come from parTNSTA and parSTAID. Unlike InsertFDCMACTR_old,
        /// blank quantity strings get no defaults here: an empty parQtyStr or parNbrEmp throws
        /// FormatException.
        /// </summary>
        public static SqlParam InsertFDCMACTR_ASSIGN(string parPlantId, string parMacGrp, string parMacid
            , string parOrdTyp, string parOrdid, string parOrdLine, string parOrdSplit, string parMattyp, string parMatid, string parProdid
            , string parQtyOrd, string parQtyUom, string parLotNo, DateTime parExpDat,
            string parQtyStr, string parNbrEmp, string parKeyval, string parPackQty, string parPackUom, string parTNSTA, string parSTAID)
        {

            SqlParam sqlParam = new SqlParam();
            // This column list is the full-insert list without STRDAT, ENDDAT and QTYSAM. Those
            // three columns receive whatever the table itself supplies for an INSERT that omits
            // them.
            sqlParam.SqlString = "INSERT INTO FDCMACTR (PNTID,MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,MATID,PRODID,QTYORD,QTYCMP,QTYSCR,QTYUOM,LOTNO,EXPDAT,STAID,TRNSEQ,CREDAT,UPDDAT,QTYSTR,NBREMP,TRNSTA,KEYVAL,ORDSPLIT,PACKQTY,PACKUOM,USERFLD1,USERFLD2) VALUES (@PNTID,@MACGRP,@MACID,@ORDTYP,@ORDID,@LINID,@MATTYP,@MATID,@PRODID,@QTYORD,@QTYCMP,@QTYSCR,@QTYUOM,@LOTNO,@EXPDAT,@STAID,@TRNSEQ,@CREDAT,@UPDDAT,@QTYSTR,@NBREMP,@TRNSTA,@KEYVAL,@ORDSPLIT,@PACKQTY,@PACKUOM,@USERFLD1,@USERFLD2)";

           
            

            // As in InsertFDCMACTR, parameters are matched by name, so the order of entries here
            // can differ from the column order.
            SqlParameter[] ret = {
                    new SqlParameter {
                        ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacGrp.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdTyp.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6,  Value = parOrdLine.Trim()
                    },

                    new SqlParameter {
                        ParameterName = "@MATTYP", SqlDbType = SqlDbType.VarChar, Size = 10, Value = parMattyp.Trim()
                    },

                    new SqlParameter {
                        ParameterName = "@MATID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMatid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@PRODID", SqlDbType = SqlDbType.VarChar, Size = 20,
                        Value = parProdid.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@QTYORD", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parQtyOrd.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@QTYCMP", SqlDbType = SqlDbType.Decimal,
                        Value = 0
                    },
                    new SqlParameter {
                        ParameterName = "@QTYSCR", SqlDbType = SqlDbType.Decimal,
                        Value = 0
                    },
                    new SqlParameter {
                        ParameterName = "@QTYUOM", SqlDbType = SqlDbType.VarChar, Size = 6, 
                        Value = parQtyUom.Trim()
                        
                    },
                    new SqlParameter {
                        ParameterName = "@LOTNO", SqlDbType = SqlDbType.VarChar, Size = 20,
                        Value = parLotNo.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@EXPDAT", SqlDbType = SqlDbType.DateTime, Value = parExpDat

                    },
                    
                    new SqlParameter {
                        ParameterName = "@STAID", SqlDbType = SqlDbType.VarChar,Size = 10,
                        Value = parSTAID.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@TRNSEQ", SqlDbType = SqlDbType.DateTime,  Value = DateTime.Now
                    },
                    new SqlParameter {
                        ParameterName = "@CREDAT", SqlDbType = SqlDbType.DateTime,  Value = DateTime.Now
                    },
                    new SqlParameter {
                        ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime,  Value = DateTime.Now
                    },
                    new SqlParameter {
                        ParameterName = "@QTYSTR", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parQtyStr.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@NBREMP", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parNbrEmp.Trim(), CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@TRNSTA", SqlDbType = SqlDbType.VarChar,
                        Size = 6, Value = parTNSTA.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@KEYVAL", SqlDbType = SqlDbType.VarChar,
                        Size = 10, Value = parKeyval.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar,
                        Size = 24, Value = parOrdSplit.Trim()
                    },
                    new SqlParameter {
                        ParameterName = "@PACKQTY", SqlDbType = SqlDbType.Decimal,
                        Value = Convert.ToDecimal(parPackQty.Trim(),CultureInfo.InvariantCulture)
                    },
                    new SqlParameter {
                        ParameterName = "@PACKUOM", SqlDbType = SqlDbType.VarChar,
                        Size = 10, Value = parPackUom.Trim()
                    }
                    ,new SqlParameter {
                        ParameterName = "@USERFLD1", SqlDbType = SqlDbType.VarChar,
                        Size = 20, Value = "0"
                    }
                    ,new SqlParameter {
                        ParameterName = "@USERFLD2", SqlDbType = SqlDbType.VarChar,
                        Size = 20, Value = "0"
                    }
                    
                };

            // The returned SqlParam still has to be executed by the caller; nothing has reached
            // the database yet.
            sqlParam.SetSqlCustParameter(ret);
            return sqlParam;
        }

        

        /// <summary>
        /// Inserts an assigned FDCMACTR row directly and returns true on success. Any exception is
        /// caught and turned into false: a null argument, an unparsable quantity, a connection
        /// failure or an SQL error. The exception details are not passed on. Status and station are
        /// fixed to "AVA" and "ASSIGN", ORDSPLIT to an empty string, and USERFLD1/USERFLD2 are not
        /// part of this INSERT.
        /// </summary>
        public Boolean InsertFDCMACTR_old(string parPlantId, string parMacGrp, string parMacid
            , string parOrdTyp, string parOrdid, string parOrdLine, string parMattyp,  string parMatid, string parProdid
            , string parQtyOrd, string parQtyUom, string parLotNo, DateTime parExpDat,
            string parQtyStr, string parNbrEmp, string parKeyval, string parPackQty, string parPackUom)
        {
            Boolean ret = true;

            SqlCommand inCommand = null;
            try
            {
                // This 26-column list has no ORDSPLIT-independent user fields and no start, end or
                // sample columns. ORDSPLIT is included but is always set to an empty string
                // further down.
                inCommand = new SqlCommand(
                    "INSERT INTO FDCMACTR (PNTID,MACGRP,MACID,ORDTYP,ORDID,LINID,MATTYP,MATID,PRODID,QTYORD,QTYCMP,QTYSCR,QTYUOM,LOTNO,EXPDAT,STAID,TRNSEQ,CREDAT,UPDDAT,QTYSTR,NBREMP,TRNSTA,KEYVAL,ORDSPLIT,PACKQTY,PACKUOM) VALUES (@PNTID,@MACGRP,@MACID,@ORDTYP,@ORDID,@LINID,@MATTYP,@MATID,@PRODID,@QTYORD,@QTYCMP,@QTYSCR,@QTYUOM,@LOTNO,@EXPDAT,@STAID,@TRNSEQ,@CREDAT,@UPDDAT,@QTYSTR,@NBREMP,@TRNSTA,@KEYVAL,@ORDSPLIT,@PACKQTY,@PACKUOM)");

                inCommand.CommandType = CommandType.Text;

                // The sizes here are not the same as in the static builders: MATTYP and PACKUOM
                // are 6 and TRNSTA is 3, where the builders use 10, 10 and 6. Longer values are
                // therefore cut shorter on this path; "AVA" fits in 3.
                inCommand.Parameters.Add("@PNTID", SqlDbType.VarChar, 6);
                inCommand.Parameters.Add("@MACGRP", SqlDbType.VarChar, 20);
                inCommand.Parameters.Add("@MACID", SqlDbType.VarChar, 20);
                inCommand.Parameters.Add("@ORDTYP", SqlDbType.VarChar, 6);
                inCommand.Parameters.Add("@ORDID", SqlDbType.VarChar, 20);
                inCommand.Parameters.Add("@LINID", SqlDbType.VarChar, 6);
                inCommand.Parameters.Add("@MATTYP", SqlDbType.VarChar, 6);
                inCommand.Parameters.Add("@MATID", SqlDbType.VarChar, 20);
                inCommand.Parameters.Add("@PRODID", SqlDbType.VarChar, 20);
                inCommand.Parameters.Add("@QTYORD", SqlDbType.Decimal);
                inCommand.Parameters.Add("@QTYCMP", SqlDbType.Decimal);
                inCommand.Parameters.Add("@QTYSCR", SqlDbType.Decimal);
                inCommand.Parameters.Add("@QTYUOM", SqlDbType.VarChar, 6);
                inCommand.Parameters.Add("@LOTNO", SqlDbType.VarChar, 20);
                inCommand.Parameters.Add("@EXPDAT", SqlDbType.DateTime);
                inCommand.Parameters.Add("@STAID", SqlDbType.VarChar, 10);
                inCommand.Parameters.Add("@TRNSEQ", SqlDbType.DateTime);
                inCommand.Parameters.Add("@CREDAT", SqlDbType.DateTime);
                inCommand.Parameters.Add("@UPDDAT", SqlDbType.DateTime);
                inCommand.Parameters.Add("@QTYSTR", SqlDbType.Decimal);
                inCommand.Parameters.Add("@NBREMP", SqlDbType.Decimal);
                inCommand.Parameters.Add("@TRNSTA", SqlDbType.VarChar, 3);
                inCommand.Parameters.Add("@KEYVAL", SqlDbType.VarChar, 10);
                inCommand.Parameters.Add("@ORDSPLIT", SqlDbType.VarChar, 24);
                inCommand.Parameters.Add("@PACKQTY", SqlDbType.Decimal);
                inCommand.Parameters.Add("@PACKUOM", SqlDbType.VarChar, 6);

                // The three quantity strings are trimmed before the emptiness checks, so input
                // made only of spaces counts as empty and receives a default.
                parQtyOrd = parQtyOrd.Trim();
                parQtyStr = parQtyStr.Trim();
                parNbrEmp = parNbrEmp.Trim();

                // An empty start quantity defaults to "1". This check must come before the QtyOrd
                // fallback, because that fallback copies parQtyStr.
                if (string.IsNullOrEmpty(parQtyStr))
                {
                    parQtyStr = "1";
                }

                // An empty ordered quantity copies the start quantity. For example, parQtyOrd "  "
                // and parQtyStr "" become "1" and "1". With parQtyStr "40", parQtyOrd becomes
                // "40".
                if (string.IsNullOrEmpty(parQtyOrd))
                {
                    parQtyOrd = parQtyStr;
                }

                // An empty employee count defaults to "1". Pack quantity gets no default, so an
                // empty parPackQty still throws FormatException and the method returns false.
                if (string.IsNullOrEmpty(parNbrEmp))
                {
                    parNbrEmp = "1";
                }

                // Convert.ToString on a string returns it unchanged. The value actually stored is
                // the trimmed text, limited by the parameter Size above.
                inCommand.Parameters["@PNTID"].Value = Convert.ToString(parPlantId.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@MACGRP"].Value = Convert.ToString(parMacGrp.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@MACID"].Value = Convert.ToString(parMacid.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@ORDTYP"].Value = Convert.ToString(parOrdTyp.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@ORDID"].Value = Convert.ToString(parOrdid.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@LINID"].Value = Convert.ToString(parOrdLine.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@MATTYP"].Value = Convert.ToString(parMattyp.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@MATID"].Value = Convert.ToString(parMatid.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@PRODID"].Value = Convert.ToString(parProdid.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@QTYORD"].Value = Convert.ToDecimal(parQtyOrd.Trim(), CultureInfo.InvariantCulture);
                // A new assignment starts with zero completed and zero scrapped.
                inCommand.Parameters["@QTYCMP"].Value = 0;
                inCommand.Parameters["@QTYSCR"].Value = 0;
                inCommand.Parameters["@TRNSTA"].Value = "AVA";
                inCommand.Parameters["@QTYUOM"].Value = Convert.ToString(parQtyUom.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@LOTNO"].Value = Convert.ToString(parLotNo.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@EXPDAT"].Value = parExpDat;
                inCommand.Parameters["@STAID"].Value = "ASSIGN";
                // All three timestamps come from separate DateTime.Now reads just before
                // execution, so they can differ by a few ticks.
                inCommand.Parameters["@TRNSEQ"].Value = DateTime.Now;
                inCommand.Parameters["@CREDAT"].Value = DateTime.Now;
                inCommand.Parameters["@UPDDAT"].Value = DateTime.Now;
                inCommand.Parameters["@QTYSTR"].Value = Convert.ToDecimal(parQtyStr.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@NBREMP"].Value = Convert.ToDecimal(parNbrEmp.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@KEYVAL"].Value = Convert.ToString(parKeyval.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@ORDSPLIT"].Value = "";
                inCommand.Parameters["@PACKQTY"].Value = Convert.ToDecimal(parPackQty.Trim(), CultureInfo.InvariantCulture);
                inCommand.Parameters["@PACKUOM"].Value = Convert.ToString(parPackUom.Trim(), CultureInfo.InvariantCulture);

                // The connection is checked first, and the shared _sqlConnection is attached only
                // afterwards. If CheckConnection throws, the method returns false without
                // attempting the insert.
                CheckConnection();
                inCommand.Connection = _sqlConnection;
                inCommand.ExecuteNonQuery();
            }
            catch
            {
                // Every failure ends here, so a caller cannot tell a bad quantity string from a
                // database error.
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Builds a SELECT of FDCMACTR rows for one plant, order type and order id. Order line,
        /// machine group (parLine) and machine (parUnit) narrow the result only when they are
        /// non-empty. Besides all columns, each row carries QTYSTR, QTYCMP and QTYSCR cast to int
        /// as IQTYSTR, IQTYCMP and IQTYSCR. SQL Server truncates the fraction, so 12.75 becomes 12.
        /// The inputs are not trimmed, so padded values compare with their spaces included.
        /// </summary>
        public static SqlParam GetFDCMACTR(string parPntid, string parOrdtyp, string parOrderId, string parOrderLine,
               string parLine, string parUnit)
        {
            SqlParam sqlParam = new SqlParam();
            string strCmd = " SELECT *, CAST(QTYSTR AS int) AS IQTYSTR, CAST(QTYCMP AS int) AS IQTYCMP, CAST(QTYSCR AS int) AS IQTYSCR " +
                " FROM FDCMACTR ";
            // Each fragment starts and ends with a space so that the concatenated text keeps its
            // keywords apart.
            strCmd += " where PNTID=@parPntid ";
            strCmd += " and ORDTYP=@parOrdtyp ";
            strCmd += " and ORDID=@parOrderId ";
            // An optional filter is appended only for non-empty input. With parOrderLine "10",
            // parLine "" and parUnit null, only the LINID condition is added.
            if (!string.IsNullOrEmpty(parOrderLine)) strCmd += " and LINID=@parOrderLine ";
            if (!string.IsNullOrEmpty(parLine)) strCmd += " and MACGRP=@parLine ";
            if (!string.IsNullOrEmpty(parUnit)) strCmd += " and MACID=@parUnit ";

            // All six parameters are always attached, including those whose condition was not
            // added to the text. Plant and order type are limited to 6 characters, order id to 20,
            // order line to 6, and machine group and machine to 20.
            SqlParameter[] param = 
                        {
                        new SqlParameter
                            {
                            ParameterName = "@parPntid",
                            SqlDbType = SqlDbType.VarChar,
                            Size = 6,
                            Value = parPntid
                            },
                        new SqlParameter
                            {
                            ParameterName = "@parOrdtyp",
                            SqlDbType = SqlDbType.VarChar,
                            Size = 6,
                            Value = parOrdtyp
                            },
                        new SqlParameter
                            {
                            ParameterName = "@parOrderId",
                            SqlDbType = SqlDbType.VarChar,
                            Size = 20,
                            Value = parOrderId
                            },
                        new SqlParameter
                            {
                            ParameterName = "@parOrderLine",
                            SqlDbType = SqlDbType.VarChar,
                            Size = 6,
                            Value = parOrderLine
                            },
                        new SqlParameter
                            {
                            ParameterName = "@parLine",
                            SqlDbType = SqlDbType.VarChar,
                            Size = 20,
                            Value = parLine
                            },
                        new SqlParameter
                            {
                            ParameterName = "@parUnit",
                            SqlDbType = SqlDbType.VarChar,
                            Size = 20,
                            Value = parUnit
                            }
                    };
            // ORDER BY is appended after all optional WHERE conditions, because any condition
            // placed after it would make the statement invalid.
            strCmd += " ORDER BY ORDID ";
            sqlParam.SqlString = strCmd;
            // The SqlParam carries the finished text and parameters. The query only runs when the
            // caller executes it.
            sqlParam.SetSqlCustParameter(param);
            return sqlParam;
        }

    }
}
