/*
 * Builds parameterized UPDATE statements for FDCWORHD order-header rows and returns them as
 * SqlParam objects for a caller to execute. Both methods find the header by plant, order type and
 * order ID, which is the FDCWORDT line key without the line ID. Both stamp UPDDAT with the local
 * time and UPDLOG with the supplied origin text. UpdateFDCWORHD changes only the status, while
 * UpdateFDCWORHD_Sales rewrites the customer, routing and address fields. Text arguments are
 * trimmed and bound with fixed types and sizes before SetSqlCustParameter receives the finished
 * array.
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
        /// Updates the header status together with its audit columns, so each status change also
        /// records the origin text (UPDLOG) and the time (UPDDAT). All five arguments are required
        /// and are trimmed.
        /// </summary>
        public static SqlParam UpdateFDCWORHD(string parPlantId, string parOrdId, string parOrdTyp, string parStaid, string parOrigine)
        {
            // Content of the request
            SqlParam mySqlParam = new SqlParam();
            mySqlParam.SqlString = "UPDATE  FDCWORHD SET STAID = @STAID, UPDLOG = @UPDLOG, UPDDAT = @UPDDAT";
            mySqlParam.SqlString += " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID";
            // Six parameters: three key values plus STAID, UPDLOG and UPDDAT, matching the SET and
            // WHERE placeholders one for one.
            SqlParameter[] mySqlParMessage = new SqlParameter[6];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@PNTID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 6;
            mySqlParMessage[0].Value = parPlantId.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@ORDTYP";
            mySqlParMessage[1].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[1].Size = 6;
            mySqlParMessage[1].Value = parOrdTyp.Trim();
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@ORDID";
            mySqlParMessage[2].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[2].Size = 20;
            mySqlParMessage[2].Value = parOrdId.Trim();
            mySqlParMessage[3] = new SqlParameter();
            mySqlParMessage[3].ParameterName = "@STAID";
            mySqlParMessage[3].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[3].Size = 10;
            // The status is text here, not a number: the trimmed string is sent as VarChar of up
            // to 10 characters.
            mySqlParMessage[3].Value = parStaid.Trim();
            mySqlParMessage[4] = new SqlParameter();
            mySqlParMessage[4].ParameterName = "@UPDLOG";
            mySqlParMessage[4].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[4].Size = 20;
            mySqlParMessage[4].Value = parOrigine.Trim();
            mySqlParMessage[5] = new SqlParameter();
            mySqlParMessage[5].ParameterName = "@UPDDAT";
            mySqlParMessage[5].SqlDbType = SqlDbType.DateTime;
            // The timestamp comes from the local clock at the moment this SqlParam is built.
            mySqlParMessage[5].Value = DateTime.Now;
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }

        /// <summary>
        /// Rewrites the customer-facing and routing fields of one order header and leaves the
        /// status alone, unlike UpdateFDCWORHD. Every argument is bound and written, so an empty
        /// string blanks its column rather than keeping the old value.
        /// </summary>
        public static SqlParam UpdateFDCWORHD_Sales(string parPlantId, string parOrdId, string parOrdTyp, string parOrigne, string parCustGLN, DateTime parDuedat, string parLogCompany, string parDestination, string parDispatch, string parCustName, string parR3OrdTyp, string parAddress1, string parAddress2, string parAddress3, string parAddress4, string parAddress5, string parAddress6, string parOwnerGLN, string parMasterGLN, string parITSid, string parPTSid)
        {
            // Content of the request
            SqlParam mySqlParam = new SqlParam();
            // Several columns take arguments with unrelated names. MACORD gets the dispatch value,
            // ORDLEAD the customer GLN, MATNAM the logistics company, SLORID the destination,
            // NICNAM the customer name, ORDCAT the R3 order type, and USERFLD1 and USERFLD2 the
            // owner and master GLNs.
            mySqlParam.SqlString = "UPDATE  FDCWORHD SET  MACORD=@MACORD, UPDDAT=@UPDDAT, UPDLOG=@UPDLOG, DUEDAT=@DUEDAT, ORDLEAD=@ORDLEAD, MATNAM=@MATNAM, SLORID=@SLORID, NICNAM=@NICNAM, ORDCAT=@ORDCAT, ADDR1=@ADDR1, ADDR2=@ADDR2, ADDR3=@ADDR3, ADDR4=@ADDR4, ADDR5=@ADDR5, ADDR6=@ADDR6, USERFLD1=@USERFLD1, USERFLD2=@USERFLD2, ITSID=@ITSID, PTSID=@PTSID ";
            mySqlParam.SqlString += " WHERE  pntid = @PNTID  and ORDTYP = @ORDTYP and ORDID = @ORDID";
            // Twenty-two parameters: the three key values plus nineteen SET columns.
            SqlParameter[] mySqlParMessage = new SqlParameter[22];
            mySqlParMessage[0] = new SqlParameter();
            mySqlParMessage[0].ParameterName = "@PNTID";
            mySqlParMessage[0].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[0].Size = 6;
            mySqlParMessage[0].Value = parPlantId.Trim();
            mySqlParMessage[1] = new SqlParameter();
            mySqlParMessage[1].ParameterName = "@ORDTYP";
            mySqlParMessage[1].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[1].Size = 6;
            mySqlParMessage[1].Value = parOrdTyp.Trim();
            mySqlParMessage[2] = new SqlParameter();
            mySqlParMessage[2].ParameterName = "@ORDID";
            mySqlParMessage[2].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[2].Size = 20;
            mySqlParMessage[2].Value = parOrdId.Trim();
            mySqlParMessage[3] = new SqlParameter();
            mySqlParMessage[3].ParameterName = "@MACORD";
            mySqlParMessage[3].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[3].Size = 20;
            mySqlParMessage[3].Value = parDispatch.Trim();
            mySqlParMessage[4] = new SqlParameter();
            mySqlParMessage[4].ParameterName = "@UPDDAT";
            mySqlParMessage[4].SqlDbType = SqlDbType.DateTime;
            mySqlParMessage[4].Value = DateTime.Now;
            mySqlParMessage[5] = new SqlParameter();
            mySqlParMessage[5].ParameterName = "@UPDLOG";
            mySqlParMessage[5].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[5].Size = 20;
            mySqlParMessage[5].Value = parOrigne.Trim();
            mySqlParMessage[6] = new SqlParameter();
            mySqlParMessage[6].ParameterName = "@DUEDAT";
            mySqlParMessage[6].SqlDbType = SqlDbType.DateTime;
            // DUEDAT is bound as the DateTime passed in, with no conversion or default applied.
            mySqlParMessage[6].Value = parDuedat;
            mySqlParMessage[7] = new SqlParameter();
            mySqlParMessage[7].ParameterName = "@ORDLEAD";
            mySqlParMessage[7].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[7].Size = 20;
            mySqlParMessage[7].Value = parCustGLN.Trim();
            mySqlParMessage[8] = new SqlParameter();
            mySqlParMessage[8].ParameterName = "@MATNAM";
            // MATNAM in the header holds the logistics company name, bound as NVarChar(40) so
            // non-Latin text is kept.
            mySqlParMessage[8].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[8].Size = 40;
            mySqlParMessage[8].Value = parLogCompany.Trim();
            mySqlParMessage[9] = new SqlParameter();
            mySqlParMessage[9].ParameterName = "@SLORID";
            mySqlParMessage[9].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[9].Size = 20;
            mySqlParMessage[9].Value = parDestination.Trim();
            mySqlParMessage[10] = new SqlParameter();
            mySqlParMessage[10].ParameterName = "@NICNAM";
            mySqlParMessage[10].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[10].Size = 40;
            mySqlParMessage[10].Value = parCustName.Trim();
            mySqlParMessage[11] = new SqlParameter();
            mySqlParMessage[11].ParameterName = "@ORDCAT";
            mySqlParMessage[11].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[11].Size = 6;
            // ORDCAT has size 6, so this parameter carries at most six characters of the R3 order
            // type.
            mySqlParMessage[11].Value = parR3OrdTyp.Trim();
            mySqlParMessage[12] = new SqlParameter();
            mySqlParMessage[12].ParameterName = "@ADDR1";
            // Each address line is NVarChar(50). The six are bound independently, and none is
            // combined with another or validated.
            mySqlParMessage[12].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[12].Size = 50;
            mySqlParMessage[12].Value = parAddress1.Trim();
            mySqlParMessage[13] = new SqlParameter();
            mySqlParMessage[13].ParameterName = "@ADDR2";
            mySqlParMessage[13].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[13].Size = 50;
            mySqlParMessage[13].Value = parAddress2.Trim();
            mySqlParMessage[14] = new SqlParameter();
            mySqlParMessage[14].ParameterName = "@ADDR3";
            mySqlParMessage[14].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[14].Size = 50;
            mySqlParMessage[14].Value = parAddress3.Trim();
            mySqlParMessage[15] = new SqlParameter();
            mySqlParMessage[15].ParameterName = "@ADDR4";
            mySqlParMessage[15].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[15].Size = 50;
            mySqlParMessage[15].Value = parAddress4.Trim();
            mySqlParMessage[16] = new SqlParameter();
            mySqlParMessage[16].ParameterName = "@ADDR5";
            mySqlParMessage[16].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[16].Size = 50;
            mySqlParMessage[16].Value = parAddress5.Trim();
            mySqlParMessage[17] = new SqlParameter();
            mySqlParMessage[17].ParameterName = "@ADDR6";
            mySqlParMessage[17].SqlDbType = SqlDbType.NVarChar;
            mySqlParMessage[17].Size = 50;
            mySqlParMessage[17].Value = parAddress6.Trim();
            mySqlParMessage[18] = new SqlParameter();
            mySqlParMessage[18].ParameterName = "@USERFLD1";
            mySqlParMessage[18].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[18].Size = 20;
            mySqlParMessage[18].Value = parOwnerGLN.Trim();
            mySqlParMessage[19] = new SqlParameter();
            mySqlParMessage[19].ParameterName = "@USERFLD2";
            mySqlParMessage[19].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[19].Size = 20;
            mySqlParMessage[19].Value = parMasterGLN.Trim();
            mySqlParMessage[20] = new SqlParameter();
            mySqlParMessage[20].ParameterName = "@ITSID";
            mySqlParMessage[20].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[20].Size = 20;
            // ITSID and PTSID are trimmed and written as VarChar(20) with no check on their
            // format.
            mySqlParMessage[20].Value = parITSid.Trim();
            mySqlParMessage[21] = new SqlParameter();
            mySqlParMessage[21].ParameterName = "@PTSID";
            mySqlParMessage[21].SqlDbType = SqlDbType.VarChar;
            mySqlParMessage[21].Size = 20;
            mySqlParMessage[21].Value = parPTSid.Trim();
            mySqlParam.SetSqlCustParameter(mySqlParMessage);
            return mySqlParam;
        }
    }
}
