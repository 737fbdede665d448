/*
 * Builds parameterized UPDATE statements for the FDCMACTR table without running them: each static
 * method fills a new SqlParam with SQL text, attaches a SqlParameter array through
 * SetSqlCustParameter and returns it for a caller to execute. Every method except the order-scoped
 * quantity update filters on the seven-column key of plant, machine group, machine, order type,
 * order, line and split, and the unit-aware variant adds QTYUOM to that key. Each method stamps
 * UPDDAT from DateTime.Now while the parameters are built, so the stored time is when the SqlParam
 * was made, which may come before execution. The methods share no state, and each call returns its
 * own object. Quantity strings are parsed with the invariant culture, so a dot is the decimal
 * separator whatever the locale of the host.
 */
using System.Data;
using System.Data.SqlClient;

using System;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    //----------------------------------------------------------------------------------
    // SqlManager
    //----------------------------------------------------------------------------------
    public partial class SqlManager : IDisposable
    {
        #region "   FDCMACTR   "
        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_STAID(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parStaid)
        {
            // Sets only the status of the single row found by the full key of plant, machine
            // group, machine, order type, order, line and split. If no row matches, the update
            // simply affects zero rows.
            SqlParam psSql = new SqlParam();
            // The SET list and the WHERE clause are built as two strings that are then joined; the
            // WHERE part starts with a space, so the joined text reads "... UPDDAT = @UPDDAT WHERE
            // PNTID = ..." and stays valid SQL.
            psSql.SqlString = "UPDATE  FDCMACTR SET STAID = @STAID, UPDDAT = @UPDDAT";
            // All values reach SQL Server only as named parameters, so key strings that contain
            // quotes are matched literally and cannot change the statement text.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            // Every argument is trimmed, so a null argument throws NullReferenceException here. A
            // VarChar value longer than its Size is cut to that length when sent, so an overlong
            // key silently matches a different or no row.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacgrp.Trim() }
            ,   new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@STAID", SqlDbType = SqlDbType.VarChar, Size = 10, Value = parStaid.Trim() }
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now }
            });

            // The statement is handed back unexecuted, so the caller chooses the connection and
            // transaction; any delay before it runs is not reflected in UPDDAT.
            return psSql;
        }

        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_STAID_STRDAT(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parStaid)
        {
            // Same key as the status update, but also stamps STRDAT with the current time. Each
            // call overwrites any earlier start time.
            SqlParam psSql = new SqlParam();
            // STRDAT is written in the same statement as STAID, so a row never holds the new
            // status without the new start time.
            psSql.SqlString = "UPDATE  FDCMACTR SET STAID = @STAID, UPDDAT = @UPDDAT, STRDAT = @STRDAT";
            // The key filter is the same seven columns as the plain status update, so both methods
            // target the same row for the same arguments.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            // @UPDDAT and @STRDAT each read DateTime.Now on their own, so the two stored times can
            // differ by the few ticks between the reads rather than being identical.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacgrp.Trim() }
            ,   new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@STAID", SqlDbType = SqlDbType.VarChar, Size = 10, Value = parStaid.Trim() }
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now }
            ,   new SqlParameter { ParameterName = "@STRDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now }
            });

            // Callers that must not reset the start time should use the status-only update
            // instead, because this one always overwrites STRDAT.
            return psSql;
        }

        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_TRNSTA_STAID_ENDDAT(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parTrnst, string parStaid)
        {
            // Sets transaction status and status together and stamps ENDDAT. Each call overwrites
            // any earlier end time.
            SqlParam psSql = new SqlParam();
            // TRNSTA and STAID change in one statement, so the two columns are never seen half
            // updated by another reader of the row.
            psSql.SqlString = "UPDATE  FDCMACTR SET TRNSTA = @TRNSTA, STAID = @STAID, UPDDAT = @UPDDAT, ENDDAT = @ENDDAT";
            // If the key finds no row, none of TRNSTA, STAID, UPDDAT or ENDDAT is written and no
            // error is raised at this level.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            // @TRNSTA is capped at 6 characters while @STAID allows 10, so the two status codes
            // have different length limits; UPDDAT and ENDDAT come from two separate DateTime.Now
            // reads.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacgrp.Trim() }
            ,   new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@TRNSTA", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parTrnst.Trim() }
            ,   new SqlParameter { ParameterName = "@STAID", SqlDbType = SqlDbType.VarChar, Size = 10, Value = parStaid.Trim() }
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now } 
            ,   new SqlParameter { ParameterName = "@ENDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now } 
            });

            // The SqlParam carries both the SQL text and its parameters; sending the text with a
            // different parameter set would fail on unbound names.
            return psSql;
        }

        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_TRNSTA_STAID(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parTrnst, string parStaid)
        {
            // Same as the end update, but leaves ENDDAT untouched.
            SqlParam psSql = new SqlParam();
            // Use this variant when both statuses change but an end time recorded earlier has to
            // be kept.
            psSql.SqlString = "UPDATE  FDCMACTR SET TRNSTA = @TRNSTA, STAID = @STAID, UPDDAT = @UPDDAT";
            // The key filter matches the other machine-scoped updates column for column.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            // Parameter order differs from the order of the placeholders in the SQL text;
            // SqlClient binds text-command parameters by name, so the order of this array does not
            // matter.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacgrp.Trim() }
            ,   new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@TRNSTA", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parTrnst.Trim() }
            ,   new SqlParameter { ParameterName = "@STAID", SqlDbType = SqlDbType.VarChar, Size = 10, Value = parStaid.Trim() }
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now } 
            });

            // Returned to the caller unexecuted, like every builder here.
            return psSql;
        }

        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_QTY(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parQtyCmp, string parQtyScr, string parQtySam)
        {
            // Replaces all three quantities with absolute values rather than adding to them. The
            // caller must pass running totals, not deltas.
            SqlParam psSql = new SqlParam();
            // QTYCMP, QTYSCR and QTYSAM are written together, so a partial failure cannot leave
            // one quantity updated and the others old.
            psSql.SqlString = "UPDATE  FDCMACTR SET QTYCMP = @QTYCMP, QTYSCR = @QTYSCR, QTYSAM = @QTYSAM, UPDDAT = @UPDDAT";
            // Only the single machine row matched by the full key is changed; the order-scoped
            // variant below widens this to every machine.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            // All three quantities are parsed while this array is built, so a bad quantity throws
            // before any SQL is sent. Convert.ToDecimal throws FormatException on an empty or
            // non-numeric string and OverflowException outside the decimal range. Because the
            // invariant culture treats a comma as a thousands separator, "1,5" is read as 15, not
            // 1.5.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacgrp.Trim() }
            ,   new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@QTYCMP", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal (parQtyCmp.Trim(), CultureInfo.InvariantCulture)}
            ,   new SqlParameter { ParameterName = "@QTYSCR", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal (parQtyScr.Trim(), CultureInfo.InvariantCulture)}
            ,   new SqlParameter { ParameterName = "@QTYSAM", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal(parQtySam.Trim(), CultureInfo.InvariantCulture)}
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now } 
            });

            // If a quantity fails to parse, no SqlParam is returned at all, and the exception
            // reaches the caller directly.
            return psSql;
        }

        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_ORDER_QTY(string parPlantId, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parQtyCmp, string parQtyScr, string parQtySam)
        {
            // Quantities are absolute replacements, parsed with the invariant culture like the
            // machine-scoped variant.
            SqlParam psSql = new SqlParam();

            // The SET list is the same as in the machine-scoped quantity update, so both leave the
            // row in the same state for the same numbers.
            psSql.SqlString = "UPDATE  FDCMACTR SET QTYCMP = @QTYCMP, QTYSCR = @QTYSCR, QTYSAM = @QTYSAM, UPDDAT = @UPDDAT";
            // There is no MACGRP or MACID filter, so every machine row for this plant, order, line
            // and split gets the same quantities.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            // Only five key parameters are supplied to match the five-column WHERE clause; adding
            // MACGRP or MACID here without adding them to the SQL would have no effect on which
            // rows match.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@QTYCMP", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal (parQtyCmp.Trim(), CultureInfo.InvariantCulture)}
            ,   new SqlParameter { ParameterName = "@QTYSCR", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal (parQtyScr.Trim(), CultureInfo.InvariantCulture)}
            ,   new SqlParameter { ParameterName = "@QTYSAM", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal(parQtySam.Trim(), CultureInfo.InvariantCulture)}
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now } 
            });

            // One call can change many rows, one per machine holding this order line and split,
            // and callers get no count of them from this method.
            return psSql;
        }

        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_QTYCMP_QTYUOM_USMarket(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parQtyCmp, string parQtyScr, string parQtyUom)
        {
            // parQtyUom is compared before trimming, so " 4" fails the test below and takes the
            // replacing path; its trimmed value "4" then goes into the filter, so it matches rows
            // in unit "4", not "2". A null parQtyUom passes the comparison and throws later at
            // Trim.
            SqlParam psSql = new SqlParam();
            // Any unit code other than "4" uses this replacing form, so the stored QTYCMP and
            // QTYSCR become exactly the values passed in.
            psSql.SqlString = "UPDATE  FDCMACTR SET QTYCMP = @QTYCMP,QTYSCR = @QTYSCR, UPDDAT = @UPDDAT";
            // When the unit code is "4", the quantities are added to the stored values instead of
            // replacing them. The unit is then rewritten to "2", so the row matched is the one
            // held in unit "2". For example, a stored QTYCMP of 10 with an input of 3 becomes 13,
            // not 3.
            if (parQtyUom == "4")
            {
                // Increments like these are not idempotent. Sending the same call twice adds the
                // quantities twice.
                psSql.SqlString = "UPDATE  FDCMACTR SET QTYCMP += @QTYCMP, QTYSCR += @QTYSCR, UPDDAT = @UPDDAT";
                // This must run before the parameter list is built, because @QTYUOM reads
                // parQtyUom after this reassignment.
                parQtyUom = "2";
            }
            // The row is the given line's on this machine, held in the matching unit. QTYSAM is not
            // touched here.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID  AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND QTYUOM = @QTYUOM AND ORDSPLIT = @ORDSPLIT ";

            // @QTYUOM holds "2" when "4" came in and the trimmed input otherwise; QTYCMP and
            // QTYSCR are parsed here with the invariant culture, so parse errors throw before the
            // statement exists.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacgrp.Trim() }
            ,   new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@QTYCMP", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal(parQtyCmp.Trim(), CultureInfo.InvariantCulture) }
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now }
            ,   new SqlParameter { ParameterName = "@QTYUOM", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parQtyUom.Trim()}
            ,   new SqlParameter { ParameterName = "@QTYSCR", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal(parQtyScr.Trim(), CultureInfo.InvariantCulture) }
            });

            // Because the filter includes QTYUOM, a row held in another unit is not matched, and
            // the call changes nothing for it.
            return psSql;
        }

        /// <summary>
        /// Update FDCMACTR
        /// </summary>
        public static SqlParam UpdateFDCMACTR_QTYCMP(string parPlantId, string parMacgrp, string parMacid, string parOrdType, string parOrdId, string parOrdLine, string parOrdSplit, string parQtyCmp)
        {
            // Replaces only the completed quantity. Scrap and sample values on the row stay as
            // they were.
            SqlParam psSql = new SqlParam();
            // Only QTYCMP and UPDDAT change, so this suits a caller that tracks completed output
            // apart from scrap and sample counts.
            psSql.SqlString = "UPDATE  FDCMACTR SET QTYCMP = @QTYCMP, UPDDAT = @UPDDAT";
            // The key filter is the same seven columns as the other machine-scoped updates, with
            // no unit condition, so it matches whatever unit the row holds.
            psSql.SqlString += " WHERE  PNTID = @PNTID AND MACGRP = @MACGRP AND MACID = @MACID AND ORDTYP = @ORDTYP AND ORDID = @ORDID AND LINID = @LINID AND ORDSPLIT = @ORDSPLIT ";

            // The quantity is a running total, not a delta, as in the full quantity update;
            // passing "0" sets QTYCMP to zero.
            psSql.SetSqlCustParameter(new SqlParameter[] { 
                new SqlParameter { ParameterName = "@PNTID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parPlantId.Trim() } 
            ,   new SqlParameter { ParameterName = "@MACGRP", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacgrp.Trim() }
            ,   new SqlParameter { ParameterName = "@MACID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parMacid.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDTYP", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdType.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDID", SqlDbType = SqlDbType.VarChar, Size = 20, Value = parOrdId.Trim() }
            ,   new SqlParameter { ParameterName = "@LINID", SqlDbType = SqlDbType.VarChar, Size = 6, Value = parOrdLine.Trim() }
            ,   new SqlParameter { ParameterName = "@ORDSPLIT", SqlDbType = SqlDbType.VarChar, Size = 24, Value = parOrdSplit.Trim() }
            ,   new SqlParameter { ParameterName = "@QTYCMP", SqlDbType = SqlDbType.Decimal, Value = Convert.ToDecimal (parQtyCmp.Trim(), CultureInfo.InvariantCulture)}
            ,   new SqlParameter { ParameterName = "@UPDDAT", SqlDbType = SqlDbType.DateTime, Value = DateTime.Now } 
            });

            // Like every method in this region, the result is a ready-to-run SqlParam that the
            // caller must execute for the change to happen.
            return psSql;
        }
        #endregion
    }
}
