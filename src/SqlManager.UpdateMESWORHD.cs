/*
 * Builds parameterized UPDATE statements for MESWORHD rows and returns each as a SqlParam without
 * running it. UpdateMESWORHD_STAID sets STAID for one order and line. The STADEV and STAORD
 * builders each set their own status column together with MESSAGE. In those two, the line ID is
 * always a filter, and the order ID is added as a filter only when non-empty; their three-argument
 * overloads pass an empty order ID, so they update every row on that line. Each method fills a
 * fixed parameter array and attaches it through SetSqlCustParameter last.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Everything related to the database
    /// </summary>
    public partial class SqlManager
    {
        /// <summary>
        /// Unlike the STADEV and STAORD builders, this one binds the status as VarChar(10) text. It
        /// requires both order ID and line ID, so it matches only rows that have both.
        /// </summary>
        public static SqlParam UpdateMESWORHD_STAID(string parOrdid, string parLineid, string parStatus)
        {
            SqlParam mySqlParam = new SqlParam();
            mySqlParam.SqlString = "UPDATE  MESWORHD SET STAID = @STAID";
            mySqlParam.SqlString += " WHERE  ORDID = @ORDID and LINEID = @LINEID ";
            SqlParameter[] mySqlParMessage = new SqlParameter[3];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@ORDID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 30;
            mySqlParMessage[0].Value = parOrdid.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@LINEID";
            mySqlParMessage[1].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[1].Size = 10;
            mySqlParMessage[1].Value = parLineid.Trim();
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@STAID";
            mySqlParMessage[2].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[2].Size = 10;
            mySqlParMessage[2].Value = parStatus.Trim();
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }

        /// <summary>
        /// Delegates with an empty order ID, which drops the ORDID filter and applies the status
        /// and message to every row with this line ID.
        /// </summary>
        public static SqlParam UpdateMESWORHD_STADEV(string parLineid, int parStatus, string parMessage)
        {
            return UpdateMESWORHD_STADEV(parLineid, string.Empty, parStatus, parMessage);
        }

        public static SqlParam UpdateMESWORHD_STADEV(string parLineid, string parOrdId, int parStatus, string parMessage)
        {
            SqlParam mySqlParam = new SqlParam();
            // The placeholder is named @STAID but fills the STADEV column; only the parameter name
            // has to match, not the column name.
            mySqlParam.SqlString = "UPDATE  MESWORHD SET STADEV = @STAID";
            mySqlParam.SqlString += ", MESSAGE = @MESSAGE";
            mySqlParam.SqlString += " WHERE LINEID = @LINEID ";
            // This filter is appended only for a non-empty order ID. The @ORDID parameter below is
            // built either way and holds an empty string when unused.
            if (!string.IsNullOrEmpty(parOrdId)) mySqlParam.SqlString += " AND ORDID = @ORDID ";

            SqlParameter[] mySqlParMessage = new SqlParameter[4];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@LINEID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 10;
            mySqlParMessage[0].Value = parLineid.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@STAID";
            mySqlParMessage[1].SqlDbType = SqlDbType.Int;
            mySqlParMessage[1].Value = parStatus;
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@MESSAGE";
            mySqlParMessage[2].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[2].Size = 8000;
            // The message must be non-null because Trim is called on it. 8000 is the largest
            // bounded VarChar length.
            mySqlParMessage[2].Value = parMessage.Trim();
            mySqlParMessage[3] = new SqlParameter();
            mySqlParMessage[3].ParameterName = "@ORDID";
            mySqlParMessage[3].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[3].Size = 30;
            mySqlParMessage[3].Value = parOrdId.Trim();
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }

        public static SqlParam UpdateMESWORHD_STAORD(string parLineid, int parStatus, string parMessage)
        {
            return UpdateMESWORHD_STAORD(parLineid, string.Empty, parStatus, parMessage);
        }

        /// <summary>
        /// Mirrors the STADEV builder but writes STAORD. The filter rules, sizes and message
        /// handling are the same.
        /// </summary>
        public static SqlParam UpdateMESWORHD_STAORD(string parLineid, string parOrdId, int parStatus, string parMessage)
        {
            SqlParam mySqlParam = new SqlParam();
            mySqlParam.SqlString = "UPDATE  MESWORHD SET STAORD = @STAID";
            mySqlParam.SqlString += ", MESSAGE = @MESSAGE";
            mySqlParam.SqlString += " WHERE LINEID = @LINEID ";
            if (!string.IsNullOrEmpty(parOrdId)) mySqlParam.SqlString += " AND ORDID = @ORDID ";
            SqlParameter[] mySqlParMessage = new SqlParameter[4];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@LINEID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 10;
            mySqlParMessage[0].Value = parLineid.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@STAID";
            mySqlParMessage[1].SqlDbType = SqlDbType.Int;
            mySqlParMessage[1].Value = parStatus;
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@MESSAGE";
            mySqlParMessage[2].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[2].Size = 8000;
            mySqlParMessage[2].Value = parMessage.Trim();
            mySqlParMessage[3] = new SqlParameter();
            mySqlParMessage[3].ParameterName = "@ORDID";
            mySqlParMessage[3].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[3].Size = 30;
            mySqlParMessage[3].Value = parOrdId.Trim();
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }
    }
}
