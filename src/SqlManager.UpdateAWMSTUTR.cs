/*
 * Builds parameterized UPDATE statements for the AWMSTUTR table and returns each one as a SqlParam
 * holding the SQL text and its SqlParameter array. Nothing here opens a connection or runs the
 * command. Both methods match a row by plant (PNTID), numeric ID and ACTIVE=1, so inactive rows
 * are left alone. Caller strings are trimmed and converted with the invariant culture before
 * binding. SetSqlCustParameter receives the parameter array last, after the SQL text is complete.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Everything related to the database
    /// </summary>
    public partial class SqlManager
    {
        /// <summary>
        /// Sets only DELNOT on the active row that matches plant and ID. The label number is
        /// trimmed and sent as VarChar, capped at 40 characters.
        /// </summary>
        public static SqlParam UpdateAWMSTUTR_Delnot(string parPlant, string labelNbr, string parId)
        {
            SqlParam mySqlParam = new SqlParam();
            mySqlParam.SqlString = "UPDATE  AWMSTUTR SET DELNOT = @DELNOT";
            mySqlParam.SqlString += " WHERE  PNTID = @PNTID and ID = @ID and ACTIVE=1 ";
            SqlParameter[] mySqlParMessage = new SqlParameter[3];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@PNTID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 6;
            mySqlParMessage[0].Value = parPlant.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@ID";
            mySqlParMessage[1].SqlDbType = SqlDbType.BigInt;
            // The ID text must parse as a 64-bit integer in invariant format, so " 1234 " becomes
            // 1234 after Trim. Non-numeric text throws FormatException, and no SqlParam is
            // returned.
            mySqlParMessage[1].Value = Convert.ToInt64(parId.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@DELNOT";
            mySqlParMessage[2].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[2].Size = 40;
            mySqlParMessage[2].Value = labelNbr.Trim();
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }

        public static SqlParam UpdateAWMSTUTR_Id(string parPlant, string parStaid, string parQtyTra, string parQtyBox, string parIdMst, string parId)
        {
            SqlParam mySqlParam = new SqlParam();
            mySqlParam.SqlString = "UPDATE  AWMSTUTR SET PNTID = @PNTID";
            if (!string.IsNullOrEmpty(parStaid)) mySqlParam.SqlString += " ,STAID = @STAID";
            // A '+' anywhere in the text switches to T-SQL's additive form. "+5" produces QTYTRA
            // += 5 and adds to the stored quantity, while "5" produces QTYTRA = 5 and overwrites
            // it. QTYBOX on the next line follows the same rule.
            if (!string.IsNullOrEmpty(parQtyTra)) { if (parQtyTra.IndexOf('+') > -1) mySqlParam.SqlString += " ,QTYTRA += @QTYTRA"; else mySqlParam.SqlString += " ,QTYTRA = @QTYTRA"; }
            if (!string.IsNullOrEmpty(parQtyBox)) { if (parQtyBox.IndexOf('+') > -1) mySqlParam.SqlString += " ,QTYBOX += @QTYBOX"; else mySqlParam.SqlString += " ,QTYBOX = @QTYBOX"; }
            if (!string.IsNullOrEmpty(parIdMst)) mySqlParam.SqlString += " ,IDMST = @IDMST";
            mySqlParam.SqlString += " WHERE  PNTID = @PNTID and ID = @ID and ACTIVE=1 ";
            // All six parameters are created whichever clauses were added, so unused ones are
            // still attached with default values such as 0.
            SqlParameter[] mySqlParMessage = new SqlParameter[6];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@PNTID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 6;
            mySqlParMessage[0].Value = parPlant.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@IDMST";
            mySqlParMessage[1].SqlDbType = SqlDbType.BigInt;
            mySqlParMessage[1].IsNullable = true;
            // An empty argument or the text "null" in any letter case binds DBNull. An empty
            // argument also keeps IDMST out of the SET list, so only the text "null" actually
            // clears the column.
            if (string.IsNullOrEmpty(parIdMst) || parIdMst.Trim().ToLowerInvariant() == "null")
                mySqlParMessage[1].Value = DBNull.Value;
            else
                mySqlParMessage[1].Value = Convert.ToInt64(parIdMst.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@ID";
            mySqlParMessage[2].SqlDbType = SqlDbType.BigInt;
            mySqlParMessage[2].Value = Convert.ToInt64(parId.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[3] = new SqlParameter();
            mySqlParMessage[3].ParameterName = "@STAID";
            mySqlParMessage[3].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[3].Size = 10;
            // parStaid is trimmed even when STAID was left out of the SQL, so it must be non-null
            // here.
            mySqlParMessage[3].Value = parStaid.Trim();
            mySqlParMessage[4] = new SqlParameter();
            mySqlParMessage[4].ParameterName = "@QTYTRA";
            mySqlParMessage[4].SqlDbType = SqlDbType.Decimal;
            if (string.IsNullOrEmpty(parQtyTra))
                mySqlParMessage[4].Value = 0;
            else
                mySqlParMessage[4].Value = Convert.ToDecimal(parQtyTra.Trim().Replace("+", ""), CultureInfo.InvariantCulture);
            mySqlParMessage[5] = new SqlParameter();
            mySqlParMessage[5].ParameterName = "@QTYBOX";
            mySqlParMessage[5].SqlDbType = SqlDbType.Int;
            if (string.IsNullOrEmpty(parQtyBox))
                mySqlParMessage[5].Value = 0;
            else
                mySqlParMessage[5].Value = Convert.ToInt32(parQtyBox.Trim().Replace("+", ""), CultureInfo.InvariantCulture);
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }

    }
}
