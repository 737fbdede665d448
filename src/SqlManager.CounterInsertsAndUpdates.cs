/*
 * Writes rows of the ADCCOUNT table and builds update statements for it, and forwards shorter
 * MESWORHD insert calls to a fuller overload. The two instance insert methods build a
 * parameterized INSERT, convert and trim the caller's strings, and run it at once on the shared
 * _sqlConnection, inside the caller's transaction when one is given. They report any failure only
 * as false. The two static update methods run nothing: each returns a SqlParam holding SQL text
 * and a parameter array for the caller to execute, and conversion errors in them reach the caller
 * as exceptions. In each insert, CheckConnection is called before the command takes
 * _sqlConnection.
 */
namespace EVTAVAN.ARC.Engine
{
  using System;
  using System.Data;
  using System.Data.SqlClient;

  public partial class SqlManager : IDisposable
  {
    #region PUBLIC ADCCOUNT
    /// <summary>
    /// Inserts one ADCCOUNT row from string arguments and returns true only when ExecuteNonQuery
    /// finishes without throwing. Numeric columns are parsed from text, most text values are
    /// trimmed, and several columns get fixed or fallback values. A blank threshold or interval
    /// becomes NULL, and a blank filter becomes "*".
    /// </summary>
    public bool InsertADCCOUNT(string parPlantId
      , string parCntval
      , string parCnttyp
      , string parStaid
      , string parLineid
      , string parCntid
      , string parStrpos
      , string parStppos
      , string parRandom
      , DateTime parDatec
      , string parCntlen
      , string parPrefix
      , SqlTransaction transaction
      , string parOrigin
      , string parThreslhold
      , string parInterval
      , string parClinam
      , string parCliVal1
      , string parCliVal2
      , string parCliVal3
      , string parCliVal4
      , string parStareq
      , string parFilterval)
    {
      
      // The flag is set to false only in the catch block, so true means the statement ran without
      // an exception; the affected row count is not checked.
      bool blnResult=true;

      SqlCommand sqlMyDbCommand = null;

      // The try covers the value conversion as well as the execution. A null string argument (Trim
      // on null throws), an unparsable number or a database error all end in the same false
      // result.
      try
      {

        // Create instance for DB Command Class 
        sqlMyDbCommand = new SqlCommand("INSERT INTO ADCCOUNT(PNTID,CNTTYP,CNTVAL,LINID,CNTID,PREFIX,POSFIX,STRPOS,STPPOS,CNTNAM,CNTLEN,STAID,CREDAT,UPDDAT, RANDOM, ORIGIN, THRESHOLD, INTERVAL, CLINAM, CLIVAL1, CLIVAL2, CLIVAL3, CLIVAL4, STAREQ, FILTERVAL) VALUES  (@PNTID,@CNTTYP,@CNTVAL,@LINID,@CNTID,@PREFIX,@POSFIX,@STRPOS,@STPPOS,@CNTNAM,@CNTLEN,@STAID,@CREDAT,@UPDDAT,@RANDOM, @ORIGIN, @THRESHOLD, @INTERVAL, @CLINAM, @CLIVAL1, @CLIVAL2, @CLIVAL3, @CLIVAL4, @STAREQ, @FILTERVAL)");

        // Set the Command Type as Text
        sqlMyDbCommand.CommandType = CommandType.Text;
        
        // Add Parameters to the DB Command
        sqlMyDbCommand.Parameters.Add("@PNTID"   ,SqlDbType.VarChar, 6);
        sqlMyDbCommand.Parameters.Add("@CNTTYP"  ,SqlDbType.VarChar, 20);
        sqlMyDbCommand.Parameters.Add("@CNTVAL"  ,SqlDbType.VarChar, 20);
        sqlMyDbCommand.Parameters.Add("@LINID"   ,SqlDbType.VarChar, 6);
        // Decimal parameters are added without precision or scale; the parsed decimal value is
        // sent as it is.
        sqlMyDbCommand.Parameters.Add("@CNTID"   ,SqlDbType.Decimal);
        sqlMyDbCommand.Parameters.Add("@PREFIX"  ,SqlDbType.VarChar, 20);
        sqlMyDbCommand.Parameters.Add("@POSFIX"  ,SqlDbType.VarChar, 20);
        sqlMyDbCommand.Parameters.Add("@STRPOS"  ,SqlDbType.Decimal);
        sqlMyDbCommand.Parameters.Add("@STPPOS"  ,SqlDbType.Decimal);
        sqlMyDbCommand.Parameters.Add("@CNTNAM"  ,SqlDbType.VarChar, 20);
        sqlMyDbCommand.Parameters.Add("@CNTLEN"  ,SqlDbType.Decimal);
        sqlMyDbCommand.Parameters.Add("@STAID"   ,SqlDbType.VarChar, 3);
        sqlMyDbCommand.Parameters.Add("@CREDAT"  ,SqlDbType.DateTime);
        sqlMyDbCommand.Parameters.Add("@UPDDAT"  ,SqlDbType.DateTime);
        sqlMyDbCommand.Parameters.Add("@RANDOM"  ,SqlDbType.Decimal);
        sqlMyDbCommand.Parameters.Add("@ORIGIN"  ,SqlDbType.VarChar, 1);
        sqlMyDbCommand.Parameters.Add("@THRESHOLD"   ,SqlDbType.Decimal);
        sqlMyDbCommand.Parameters.Add("@INTERVAL"   ,SqlDbType.Decimal);
        sqlMyDbCommand.Parameters.Add("@CLINAM"   ,SqlDbType.VarChar, 20);
        sqlMyDbCommand.Parameters.Add("@CLIVAL1"   ,SqlDbType.VarChar, 200);
        sqlMyDbCommand.Parameters.Add("@CLIVAL2"   ,SqlDbType.VarChar, 200);
        sqlMyDbCommand.Parameters.Add("@CLIVAL3"   ,SqlDbType.VarChar, 200);
        sqlMyDbCommand.Parameters.Add("@CLIVAL4"   ,SqlDbType.VarChar, 200);
        sqlMyDbCommand.Parameters.Add("@STAREQ"   , SqlDbType.VarChar, 3);
        sqlMyDbCommand.Parameters.Add("@FILTERVAL"   , SqlDbType.VarChar, 1);

        // Assign the Values
        sqlMyDbCommand.Parameters["@PNTID"].Value   = Convert.ToString(parPlantId.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CNTTYP"].Value  = Convert.ToString(parCnttyp.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CNTVAL"].Value  = Convert.ToString(parCntval.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@LINID"].Value   = Convert.ToString(parLineid.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        // Numbers are parsed with the invariant culture after trimming, so " 12.5 " becomes 12.5m
        // whatever the machine's culture is, and a value like "abc" throws and makes the method
        // return false.
        sqlMyDbCommand.Parameters["@CNTID"].Value   = Convert.ToDecimal(parCntid.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        // The prefix is passed through untrimmed, unlike most other text values; a null prefix
        // is stored as DBNull.
        sqlMyDbCommand.Parameters["@PREFIX"].Value  = (object)parPrefix ?? System.DBNull.Value;
        // POSFIX and CNTNAM are always inserted as empty strings; only UpdateADCCOUNT writes
        // caller values into them.
        sqlMyDbCommand.Parameters["@POSFIX"].Value  = "";
        sqlMyDbCommand.Parameters["@STRPOS"].Value  = Convert.ToDecimal(parStrpos.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@STPPOS"].Value  = Convert.ToDecimal(parStppos.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CNTNAM"].Value  = "";
        sqlMyDbCommand.Parameters["@CNTLEN"].Value  = Convert.ToDecimal(parCntlen.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@STAID"].Value   = Convert.ToString(parStaid.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        // An unset DateTime argument means "now". Any other value is kept as the creation date.
        if (parDatec == default(DateTime))
        {
          parDatec = DateTime.Now;
        }
        sqlMyDbCommand.Parameters["@CREDAT"].Value  = parDatec;
        // UPDDAT always takes the current time. When CREDAT also defaulted, the two come from
        // separate DateTime.Now calls and can differ slightly.
        sqlMyDbCommand.Parameters["@UPDDAT"].Value  = DateTime.Now;
        sqlMyDbCommand.Parameters["@RANDOM"].Value  = Convert.ToDecimal(parRandom.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@ORIGIN"].Value  = Convert.ToString(parOrigin.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        // A blank or whitespace-only threshold is stored as NULL instead of failing the parse; "5"
        // becomes 5m. The interval on the next line follows the same rule.
        if (parThreslhold.Trim()=="")  sqlMyDbCommand.Parameters["@THRESHOLD"].Value  = System.DBNull.Value;               else sqlMyDbCommand.Parameters["@THRESHOLD"].Value   =Convert.ToDecimal(parThreslhold.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        if (parInterval.Trim()=="")    sqlMyDbCommand.Parameters["@INTERVAL"].Value  = System.DBNull.Value;                else sqlMyDbCommand.Parameters["@INTERVAL"].Value    =Convert.ToDecimal(parInterval.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CLINAM"].Value   = Convert.ToString(parClinam.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CLIVAL1"].Value   = Convert.ToString(parCliVal1.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CLIVAL2"].Value   = Convert.ToString(parCliVal2.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CLIVAL3"].Value   = Convert.ToString(parCliVal3.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@CLIVAL4"].Value   = Convert.ToString(parCliVal4.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        sqlMyDbCommand.Parameters["@STAREQ"].Value   = Convert.ToString(parStareq.Trim(),System.Globalization.CultureInfo.InvariantCulture);
        
        // A blank filter is stored as "*", so the column is never written empty by this method.
        // The parameter is declared with size 1.
        if (parFilterval.Trim()=="") sqlMyDbCommand.Parameters["@FILTERVAL"].Value = "*";    else   sqlMyDbCommand.Parameters["@FILTERVAL"].Value   = Convert.ToString(parFilterval.Trim(),System.Globalization.CultureInfo.InvariantCulture);


        // CheckConnection runs before the command takes _sqlConnection, so the command uses
        // whatever connection the field holds after that call.
        CheckConnection();

        sqlMyDbCommand.Connection = _sqlConnection;
        // A null transaction leaves the command outside any transaction. A supplied one must
        // belong to _sqlConnection, or SqlClient refuses to run the command.
        if(transaction!=null)
        {
          sqlMyDbCommand.Transaction=transaction;
        }
        // Executes the command
        sqlMyDbCommand.ExecuteNonQuery();

      }
      catch 
      {
          // The exception is discarded. Callers learn nothing beyond false and cannot tell a bad
          // argument from a database error.
          blnResult=false; 
      }

      return blnResult;
    }




    #region Sql string and parameters to update ADCCOUNT
    /// <summary>
    /// SQL string and parameters to update ADCCOUNT
    /// </summary>
    public static SqlParam UpdateADCCOUNT(string parID
                 , string parLinid
                 , string parCntid
                 , string parPrefix
                 , string parPosfix
                 , string parStrpos
                 , string parStppos
                 , string parCntnam
                 , string parCntlen
                 , string parStaid
                 , string parRandom
                 , string parThreshold
                 , string parInterval
                 , string parClinam
                 , string parClival1
                 , string parClival2
                 , string parClival3
                 , string parClival4
                 , string parStareq
                 , string parFilterval)
    {
      // Builds, but does not run, an UPDATE of one ADCCOUNT row selected by ID. PNTID, CNTTYP,
      // CNTVAL, ORIGIN and CREDAT are left unchanged. There is no try block, so parse errors reach
      // the caller.
      SqlParam  result = new SqlParam();

        // The array length must equal the number of parameters filled below (indexes 0 to 20).
        // Adding a column means enlarging it and adding both a SET entry and a parameter.
        SqlParameter[] arSqlParameter = new SqlParameter[21];

        // The SET list is built piece by piece. Every entry except FILTERVAL ends in a comma, so a
        // new column added last must move that comma.
        string strSql = "UPDATE ADCCOUNT SET";
               strSql += " LINID = @LINID, ";
               strSql += " CNTID = @CNTID, ";
               strSql += " PREFIX = @PREFIX, ";
               strSql += " POSFIX = @POSFIX, ";
               strSql += " STRPOS = @STRPOS, ";
               strSql += " STPPOS = @STPPOS, ";
               strSql += " CNTNAM = @CNTNAM, ";
               strSql += " CNTLEN = @CNTLEN, ";
               strSql += " STAID = @STAID, ";
               strSql += " RANDOM = @RANDOM, ";
               strSql += " THRESHOLD = @THRESHOLD, ";
               strSql += " INTERVAL = @INTERVAL, ";
               strSql += " CLINAM = @CLINAM, ";
               strSql += " CLIVAL1 = @CLIVAL1, ";
               strSql += " CLIVAL2 = @CLIVAL2, ";
               strSql += " CLIVAL3 = @CLIVAL3, ";
               strSql += " CLIVAL4 = @CLIVAL4, ";
               strSql += " STAREQ = @STAREQ, ";
               strSql += " UPDDAT = @UPDDAT, ";
               strSql += " FILTERVAL = @FILTERVAL ";
               strSql += " where ID = @ID";

        arSqlParameter[0] = new SqlParameter();
        arSqlParameter[0].ParameterName = "@LINID" ;
        arSqlParameter[0].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[0].Size = 6;
        // Unlike the inserts, string values here are passed through without Trim or any default.
        arSqlParameter[0].Value = parLinid ;
        arSqlParameter[1] = new SqlParameter();
        arSqlParameter[1].ParameterName = "@CNTID" ;
        arSqlParameter[1].SqlDbType = SqlDbType.Decimal;
        // Numeric values are trimmed and parsed at build time, so a bad number throws here, before
        // any SQL is sent.
        arSqlParameter[1].Value = Convert.ToDecimal(parCntid.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[2] = new SqlParameter();
        arSqlParameter[2].ParameterName = "@PREFIX" ;
        arSqlParameter[2].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[2].Size = 20;
        arSqlParameter[2].Value = parPrefix ;
        arSqlParameter[3] = new SqlParameter();
        arSqlParameter[3].ParameterName = "@POSFIX" ;
        arSqlParameter[3].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[3].Size = 20;
        arSqlParameter[3].Value = parPosfix ;
        arSqlParameter[4] = new SqlParameter();
        arSqlParameter[4].ParameterName = "@STRPOS" ;
        arSqlParameter[4].SqlDbType = SqlDbType.Decimal;
        arSqlParameter[4].Value = Convert.ToDecimal(parStrpos.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[5] = new SqlParameter();
        arSqlParameter[5].ParameterName = "@STPPOS" ;
        arSqlParameter[5].SqlDbType = SqlDbType.Decimal;
        arSqlParameter[5].Value = Convert.ToDecimal(parStppos.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[6] = new SqlParameter();
        arSqlParameter[6].ParameterName = "@CNTNAM" ;
        arSqlParameter[6].SqlDbType = SqlDbType.VarChar;
        // CNTNAM is declared with size 80 here, while the inserts declare it with size 20.
        arSqlParameter[6].Size = 80;
        arSqlParameter[6].Value = parCntnam ;
        arSqlParameter[7] = new SqlParameter();
        arSqlParameter[7].ParameterName = "@CNTLEN" ;
        arSqlParameter[7].SqlDbType = SqlDbType.Decimal;
        arSqlParameter[7].Value = Convert.ToDecimal(parCntlen.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[8] = new SqlParameter();
        arSqlParameter[8].ParameterName = "@STAID" ;
        arSqlParameter[8].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[8].Size = 3;
        arSqlParameter[8].Value = parStaid ;
        arSqlParameter[9] = new SqlParameter();
        arSqlParameter[9].ParameterName = "@RANDOM" ;
        arSqlParameter[9].SqlDbType = SqlDbType.Decimal;
        arSqlParameter[9].Value = Convert.ToDecimal(parRandom.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[10] = new SqlParameter();
        arSqlParameter[10].ParameterName = "@THRESHOLD" ;
        arSqlParameter[10].SqlDbType = SqlDbType.Decimal;
        // A blank threshold or interval is not mapped to NULL here. Convert.ToDecimal throws on
        // the empty string, and the exception reaches the caller.
        arSqlParameter[10].Value = Convert.ToDecimal(parThreshold.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[11] = new SqlParameter();
        arSqlParameter[11].ParameterName = "@INTERVAL" ;
        arSqlParameter[11].SqlDbType = SqlDbType.Decimal;
        arSqlParameter[11].Value = Convert.ToDecimal(parInterval.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[12] = new SqlParameter();
        arSqlParameter[12].ParameterName = "@CLINAM" ;
        arSqlParameter[12].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[12].Size = 20;
        arSqlParameter[12].Value = parClinam ;
        arSqlParameter[13] = new SqlParameter();
        arSqlParameter[13].ParameterName = "@CLIVAL1" ;
        arSqlParameter[13].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[13].Size = 200;
        arSqlParameter[13].Value = parClival1 ;
        arSqlParameter[14] = new SqlParameter();
        arSqlParameter[14].ParameterName = "@CLIVAL2" ;
        arSqlParameter[14].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[14].Size = 200;
        arSqlParameter[14].Value = parClival2 ;
        arSqlParameter[15] = new SqlParameter();
        arSqlParameter[15].ParameterName = "@CLIVAL3" ;
        arSqlParameter[15].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[15].Size = 200;
        arSqlParameter[15].Value = parClival3 ;
        arSqlParameter[16] = new SqlParameter();
        arSqlParameter[16].ParameterName = "@CLIVAL4" ;
        arSqlParameter[16].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[16].Size = 200;
        arSqlParameter[16].Value = parClival4 ;
        arSqlParameter[17] = new SqlParameter();
        arSqlParameter[17].ParameterName = "@STAREQ" ;
        arSqlParameter[17].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[17].Size = 3;
        arSqlParameter[17].Value = parStareq ;
        arSqlParameter[18] = new SqlParameter();
        arSqlParameter[18].ParameterName = "@UPDDAT" ;
        arSqlParameter[18].SqlDbType = SqlDbType.DateTime;
        // UPDDAT records the time the SqlParam was built, not the time the caller later executes
        // it.
        arSqlParameter[18].Value = DateTime.Now;
        arSqlParameter[19] = new SqlParameter();
        arSqlParameter[19].ParameterName = "@ID" ;
        arSqlParameter[19].SqlDbType = SqlDbType.Decimal;
        // The ID is parsed as a 64-bit integer and then sent through a Decimal parameter; " 42 "
        // becomes 42, and "42.0" throws a FormatException.
        arSqlParameter[19].Value = Convert.ToInt64(parID.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;
        arSqlParameter[20] = new SqlParameter();
        arSqlParameter[20].ParameterName = "@FILTERVAL" ;
        arSqlParameter[20].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[20].Size = 1;
        // The filter is sent as given; the blank-to-"*" rule of the inserts is not applied.
        arSqlParameter[20].Value = parFilterval ;

        result.SqlString = strSql;
        result.SetSqlCustParameter(arSqlParameter);

      return result;
    }

    /// <summary>
    /// Builds, but does not run, an UPDATE that changes only STAREQ on the row with the given ID.
    /// The ID is trimmed and parsed as in UpdateADCCOUNT, and a bad ID throws to the caller.
    /// </summary>
    public static SqlParam UpdateADCCOUNTStareq(string parID
                 , string parStareq)
    {
      SqlParam  result = new SqlParam();

        SqlParameter[] arSqlParameter = new SqlParameter[2];

        string strSql = "UPDATE ADCCOUNT SET";
               strSql += " STAREQ = @STAREQ ";
               strSql += " where ID = @ID";



        arSqlParameter[0] = new SqlParameter();
        arSqlParameter[0].ParameterName = "@STAREQ" ;
        arSqlParameter[0].SqlDbType = SqlDbType.VarChar;
        arSqlParameter[0].Size = 3;
        arSqlParameter[0].Value = parStareq ;
        arSqlParameter[1] = new SqlParameter();
        arSqlParameter[1].ParameterName = "@ID" ;
        arSqlParameter[1].SqlDbType = SqlDbType.Decimal;
        arSqlParameter[1].Value = Convert.ToInt64(parID.Trim(),System.Globalization.CultureInfo.InvariantCulture) ;

        result.SqlString = strSql;
        result.SetSqlCustParameter(arSqlParameter);

      return result;
    }

    #endregion
    /// <summary>
    /// Inserts an ADCCOUNT row like InsertADCCOUNT, with the same true/false contract and
    /// transaction handling, but with three differences. STAREQ is always "01". A missing threshold
    /// or interval becomes 1 instead of NULL. The transaction argument comes before the filter in
    /// the parameter list.
    /// </summary>
    public bool InsertADCCOUNTID(string parPlantId, string parCntval, string parCnttyp ,string parStaid,string parLineid, string parCntid, string parStrpos, string parStppos, string parRandom,DateTime parDatec,string parCntlen, string parPrefix, string parOrigine, string parTHRESHOLD, string parINTERVAL, string parCLINAM,string parCLIVAL1,string parCLIVAL2,string parCLIVAL3,string parCLIVAL4, SqlTransaction transaction,string parFILTERVAL)
    {

      bool blnResult=true;

      SqlCommand sqlMyDbCommand = null;

      try
      {

      // Create instance for DB Command Class 
      sqlMyDbCommand = new SqlCommand("INSERT INTO ADCCOUNT(PNTID,CNTTYP,CNTVAL,LINID,CNTID,PREFIX,POSFIX,STRPOS,STPPOS,CNTNAM,CNTLEN,STAID,CREDAT,UPDDAT, RANDOM, ORIGIN,THRESHOLD ,INTERVAL,CLINAM ,CLIVAL1,CLIVAL2,CLIVAL3,CLIVAL4,STAREQ,FILTERVAL) VALUES  (@PNTID,@CNTTYP,@CNTVAL,@LINID,@CNTID,@PREFIX,@POSFIX,@STRPOS,@STPPOS,@CNTNAM,@CNTLEN,@STAID,@CREDAT,@UPDDAT,@RANDOM, @ORIGIN,@THRESHOLD ,@INTERVAL,@CLINAM ,@CLIVAL1,@CLIVAL2,@CLIVAL3,@CLIVAL4,@STAREQ,@FILTERVAL)");

      // Set the Command Type as Text
      sqlMyDbCommand.CommandType = CommandType.Text;
      
      // Add Parameters to the DB Command
      sqlMyDbCommand.Parameters.Add("@PNTID",SqlDbType.VarChar,6);
      sqlMyDbCommand.Parameters.Add("@CNTTYP",SqlDbType.VarChar,20);
      sqlMyDbCommand.Parameters.Add("@CNTVAL",SqlDbType.VarChar,20);
      sqlMyDbCommand.Parameters.Add("@LINID",SqlDbType.VarChar,6);
      sqlMyDbCommand.Parameters.Add("@CNTID",SqlDbType.Decimal);
      sqlMyDbCommand.Parameters.Add("@PREFIX",SqlDbType.VarChar,20);
      sqlMyDbCommand.Parameters.Add("@POSFIX",SqlDbType.VarChar,20);
      sqlMyDbCommand.Parameters.Add("@STRPOS",SqlDbType.Decimal);
      sqlMyDbCommand.Parameters.Add("@STPPOS",SqlDbType.Decimal);
      sqlMyDbCommand.Parameters.Add("@CNTNAM",SqlDbType.VarChar,20);
      sqlMyDbCommand.Parameters.Add("@CNTLEN",SqlDbType.Decimal);
      sqlMyDbCommand.Parameters.Add("@STAID",SqlDbType.VarChar,3);
      sqlMyDbCommand.Parameters.Add("@CREDAT",SqlDbType.DateTime);
      sqlMyDbCommand.Parameters.Add("@UPDDAT",SqlDbType.DateTime);
      sqlMyDbCommand.Parameters.Add("@RANDOM",SqlDbType.Decimal);
      sqlMyDbCommand.Parameters.Add("@ORIGIN",SqlDbType.VarChar, 1);
      sqlMyDbCommand.Parameters.Add("@THRESHOLD",SqlDbType.Decimal);
      sqlMyDbCommand.Parameters.Add("@INTERVAL",SqlDbType.Decimal);
      sqlMyDbCommand.Parameters.Add("@CLINAM",SqlDbType.VarChar, 20);
      sqlMyDbCommand.Parameters.Add("@CLIVAL1",SqlDbType.VarChar, 200);
      sqlMyDbCommand.Parameters.Add("@CLIVAL2",SqlDbType.VarChar, 200);
      sqlMyDbCommand.Parameters.Add("@CLIVAL3",SqlDbType.VarChar, 200);
      sqlMyDbCommand.Parameters.Add("@CLIVAL4",SqlDbType.VarChar, 200);
      sqlMyDbCommand.Parameters.Add("@STAREQ",SqlDbType.VarChar, 3);
      sqlMyDbCommand.Parameters.Add("@FILTERVAL",SqlDbType.VarChar, 1);
      
      // Assign the Values
      sqlMyDbCommand.Parameters["@PNTID"].Value   = Convert.ToString(parPlantId.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CNTTYP"].Value  = Convert.ToString(parCnttyp.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CNTVAL"].Value  = Convert.ToString(parCntval.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@LINID"].Value   = Convert.ToString(parLineid.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CNTID"].Value   = Convert.ToDecimal(parCntid.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@PREFIX"].Value  = (object)parPrefix ?? System.DBNull.Value;
      sqlMyDbCommand.Parameters["@POSFIX"].Value  = "";
      sqlMyDbCommand.Parameters["@STRPOS"].Value  = Convert.ToDecimal(parStrpos.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@STPPOS"].Value  = Convert.ToDecimal(parStppos.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CNTNAM"].Value  = "";
      sqlMyDbCommand.Parameters["@CNTLEN"].Value  = Convert.ToDecimal(parCntlen.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@STAID"].Value   = Convert.ToString(parStaid.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      if (parDatec == default(DateTime))
      {
        parDatec = DateTime.Now;
      }
      sqlMyDbCommand.Parameters["@CREDAT"].Value  = parDatec;
      sqlMyDbCommand.Parameters["@UPDDAT"].Value  = DateTime.Now;
      sqlMyDbCommand.Parameters["@RANDOM"].Value  = Convert.ToDecimal(parRandom.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@ORIGIN"].Value  = Convert.ToString(parOrigine.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      // Only null or empty values get the default "1". A whitespace-only value such as "  " passes
      // this check, trims to "", fails Convert.ToDecimal and makes the method return false. The
      // interval on the next lines behaves the same way.
      if (string.IsNullOrEmpty(parTHRESHOLD)) parTHRESHOLD="1";
      sqlMyDbCommand.Parameters["@THRESHOLD"].Value   =Convert.ToDecimal(parTHRESHOLD.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      if (string.IsNullOrEmpty(parINTERVAL)) parINTERVAL="1";
      sqlMyDbCommand.Parameters["@INTERVAL"].Value    =Convert.ToDecimal(parINTERVAL.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CLINAM"].Value   = Convert.ToString(parCLINAM.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CLIVAL1"].Value   = Convert.ToString(parCLIVAL1.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CLIVAL2"].Value   = Convert.ToString(parCLIVAL2.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CLIVAL3"].Value   = Convert.ToString(parCLIVAL3.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      sqlMyDbCommand.Parameters["@CLIVAL4"].Value   = Convert.ToString(parCLIVAL4.Trim(),System.Globalization.CultureInfo.InvariantCulture);
      // The caller has no status argument here; every row inserted by this method starts with
      // STAREQ "01".
      sqlMyDbCommand.Parameters["@STAREQ"].Value    = "01";
      if (parFILTERVAL.Trim()=="") sqlMyDbCommand.Parameters["@FILTERVAL"].Value = "*";    else   sqlMyDbCommand.Parameters["@FILTERVAL"].Value   = Convert.ToString(parFILTERVAL.Trim(),System.Globalization.CultureInfo.InvariantCulture);


      // The same order as the other insert: CheckConnection first, then the shared connection is
      // attached to the command.
      CheckConnection();
      
      sqlMyDbCommand.Connection = _sqlConnection;

      if(transaction!=null)
      {
        sqlMyDbCommand.Transaction=transaction;
      }
      // Executes the command
      sqlMyDbCommand.ExecuteNonQuery();

      }
      catch 
      {
          blnResult=false; 
      }

      return blnResult;
    }
    #endregion
  	/// <summary>
  	/// Fills in "0" for parStaOrd and parStaDev, "0000" for parPntid, "0" for both PSE values and
  	/// an empty line format, then forwards to the seventeen-argument overload.
  	/// </summary>
  	public bool InsertMESWORHD(int parSqlTO, string parOrderId, string parLineId, string parProdId, string parProdDesc, string parQtyOrd, string parLotNo, DateTime parExpDate, string parStaid, string parMessage, DateTime parProdDate)
	{
		return InsertMESWORHD(parSqlTO, parOrderId, parLineId, parProdId, parProdDesc, parQtyOrd, parLotNo, parExpDate, parStaid, parMessage, parProdDate, "0", "0", "0000", "0", "0", "");
	}

	/// <summary>
	/// Same defaults as the shortest overload, but it passes the caller's line format through.
	/// </summary>
	public bool InsertMESWORHD(int parSqlTO, string parOrderId, string parLineId, string parProdId, string parProdDesc, string parQtyOrd, string parLotNo, DateTime parExpDate, string parStaid, string parMessage, DateTime parProdDate, string parLineFormat)
	{
		return InsertMESWORHD(parSqlTO, parOrderId, parLineId, parProdId, parProdDesc, parQtyOrd, parLotNo, parExpDate, parStaid, parMessage, parProdDate, "0", "0", "0000", "0", "0", parLineFormat);
	}

	/// <summary>
	/// Takes every value except the line format, which is forwarded as an empty string.
	/// </summary>
	public bool InsertMESWORHD(int parSqlTO, string parOrderId, string parLineId, string parProdId, string parProdDesc, string parQtyOrd, string parLotNo, DateTime parExpDate, string parStaid, string parMessage, DateTime parProdDate, string parStaOrd, string parStaDev, string parPntid, string paraPSEflag, string paraPSEimp)
	{
		return InsertMESWORHD(parSqlTO, parOrderId, parLineId, parProdId, parProdDesc, parQtyOrd, parLotNo, parExpDate, parStaid, parMessage, parProdDate, parStaOrd, parStaDev, parPntid, paraPSEflag, paraPSEimp, "");
	}
  }
}
