/*
 * Builds a parameterized UPDATE that sets the status of MESSTATUS rows matching an order ID and
 * line ID, optionally with a status message, and returns it as a SqlParam for a caller to run.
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
        /// The status must parse as a 16-bit integer, so values outside -32768..32767 throw
        /// OverflowException. A null or empty message leaves STAMES out of the SQL, and the stored
        /// message is kept.
        /// </summary>
        public static SqlParam UpdateMESSTATUS_STAID(string parOrdid, string parLineid, string parStatus, string parMessage)
        {
            SqlParam mySqlParam = new SqlParam();
            mySqlParam.SqlString = "UPDATE  MESSTATUS SET STAID = @STAID";
            if (!string.IsNullOrEmpty(parMessage))
            {
                // The cut happens before the trim and matches the 100-character parameter size. A
                // 130-character message keeps its first 100 characters, and then surrounding
                // whitespace is trimmed.
                if (parMessage.Length > 100) parMessage = parMessage.Substring(0, 100);
                mySqlParam.SqlString += ", STAMES = @STAMES";
            }
            mySqlParam.SqlString += " WHERE  ORDID = @ORDID and LINEID = @LINEID ";
            SqlParameter[] mySqlParMessage = new SqlParameter[4];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@ORDID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 30;
            mySqlParMessage[0].Value = parOrdid.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@LINEID";
            mySqlParMessage[1].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[1].Size = 50;
            mySqlParMessage[1].Value = parLineid.Trim();
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@STAID";
            mySqlParMessage[2].SqlDbType = SqlDbType.Int;
            mySqlParMessage[2].Value = Convert.ToInt16(parStatus.Trim(), CultureInfo.InvariantCulture);
            mySqlParMessage[3] = new SqlParameter();
            mySqlParMessage[3].ParameterName = "@STAMES";
            mySqlParMessage[3].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[3].Size = 100;
            // This still runs when the message was omitted, so a null message is given an empty
            // value here; the SQL skips it.
            mySqlParMessage[3].Value = (parMessage ?? string.Empty).Trim();
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }
    }
}
