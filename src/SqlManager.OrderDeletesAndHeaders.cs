/*
 * Builds SQL statements for reading and deleting work order headers, order lines and the rows that
 * hang off them. Each static method returns a SqlParam that holds the SQL text and a SqlParameter
 * array handed over through SetSqlCustParameter. Executing the statement is left to the caller.
 * Optional filters are added to the WHERE clause only when their argument is non-empty, but the
 * parameter array always carries every value, even ones the SQL then never uses. One delete
 * returns a plain string with its values written in as quoted literals. The two instance
 * InsertADCCOUNT overloads only fill in defaults and forward to a longer overload.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Globalization;
using RestSharp;
using EVTAVAN.ARC.Engine;
using System.Linq.Expressions;
namespace EVTAVAN.ARC.Engine
{    
    #region "Common"

    public partial class SqlManager : IDisposable
    {


        #region "Customize Method"

        #region "Warehouse Product Movement"
        /// <summary>
        /// Reads the lines of one order, keyed by plant, order type and order id, that are kept in
        /// one quantity unit. The quantity columns are cast to int under their own names, and SQL
        /// Server drops the fraction, so a stored 12.75 comes back as 12.
        /// </summary>
        public static SqlParam GetFDCWORDT_QtyUom(string parPntid, string parOrdId, string parOrdTyp, string parQtyUom)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = @" SELECT ORDID, ORDTYP, LINID, MATID, MATTYP, MATNAM, OPNAM, MACGRP, PRODID, LOTNO, EXPDAT, COMPANY, CREDAT, PRODSCH, TERPID, QTYUOM , STAID , KEYVAL , NBREMP, PRODDAT, UPDLOG, PACKUOM, USERFLD1, USERFLD2, USERFLD3 ,USERFLD4 , CAST(QTYORD AS int) AS QTYORD, CAST(QTYCMP AS int) AS QTYCMP, CAST(QTYSCR AS int) AS QTYSCR, CAST(QTYSTR AS int) AS QTYSTR ,  CAST(PACKQTY AS int) AS PACKQTY, CAST(QTYSAM AS int) AS QTYSAM , MACID, UPDUSER FROM FDCWORDT ";
            sqlString += " where PNTID = @parPntid ";
            sqlString += " and ORDTYP = @parOrdTyp ";
            sqlString += " and ORDID = @parOrdId ";
            sqlString += " and QTYUOM = @parQtyUom ";

            // Four values bind the four placeholders by name, so the order in the array does not
            // matter. Order id is sized 24 here but 20 in the delete methods below. SqlClient cuts
            // a longer string to the declared size when it sends it.
            SqlParameter[] param = new SqlParameter[4];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdId";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 24;
            param[1].Value = parOrdId;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdTyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdTyp;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parQtyUom";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 6;
            param[3].Value = parQtyUom;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);
            return TOPIC;
        }

        /// <summary>
        /// Reads the header of one order by plant, type and id. The SQL sets no row limit, so it
        /// returns as many rows as share the three keys.
        /// </summary>
        public static SqlParam GetFDCWORHD_Unique(string parPntid, string parOrdId, string parOrdTyp)
        {
            SqlParam TOPIC = new SqlParam();

            // SELECT * keeps QTYORD, QTYCMP and CNTSPLIT in their stored type. The int copies are
            // added under separate I-prefixed aliases, so readers can use either one.
            string sqlString = @" SELECT *, CAST(QTYORD AS int) AS IQTYORD, CAST(QTYCMP AS int) AS IQTYCMP, CAST(CNTSPLIT AS int) AS ICNTSPLIT FROM FDCWORHD ";
            sqlString += " where PNTID = @parPntid ";
            sqlString += " and ORDTYP = @parOrdTyp ";
            sqlString += " and ORDID = @parOrdId ";

            SqlParameter[] param = new SqlParameter[3];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdId";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 24;
            param[1].Value = parOrdId;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdTyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdTyp;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);
            return TOPIC;
        }

        /// <summary>
        /// Searches order headers for one plant. Station, order type, order id range and creation
        /// date range are each optional. Empty strings and default(DateTime) mean "no filter".
        /// Results are capped at partop rows and sorted by order id, highest first.
        /// </summary>
        public static SqlParam GetFDCWORHD(string parPntid, string parStaid, string parOrdidFrom, string parOrdidTo, DateTime parDateCreateFrom, DateTime parDateCreateTo, int partop, string parOrdtyp)
        {
            SqlParam TOPIC = new SqlParam();

            // The row cap is pasted into the text, not bound as a parameter. Formatting it with
            // the invariant culture keeps the digits free of culture-specific signs or separators.
            string sqlString = "SELECT TOP " + partop.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ORDTYP, ORDID, CAST(QTYORD AS int) AS QTYORD, CAST(QTYCMP AS int) AS QTYCMP, MACORD, ORDLEAD , ORDNAM, MATNAM, SLORID, NICNAM, STAID, CREDAT, DUEDAT, UPDDAT, UPDLOG, CNTSPLIT, STRDAT, ENDDAT, ORDCAT, ADDR1, ADDR2, ADDR3, ADDR4, ADDR5, ADDR6, USERFLD1, USERFLD2, USERFLD3,PTSID,PTSDAT,ITSID,ITSDAT FROM  FDCWORHD";
            sqlString += " where pntid = @parPntid ";
            if (!string.IsNullOrEmpty(parStaid))
            {
                sqlString += " and STAID = @parStaid ";
            }

            if (!string.IsNullOrEmpty(parOrdtyp))
            {
                sqlString += " and ORDTYP = @parOrdtyp ";
            }

            // Order id filter cases: From with a wildcard gives LIKE and To is then ignored. From
            // and To give an inclusive range. From alone gives equality. To alone gives an upper
            // bound. For example, From "A12*" becomes "A12%" and matches every id that starts with
            // A12.
            if (!String.IsNullOrEmpty(parOrdidFrom))
            {
                // The converted value replaces the argument, so the '%' form is what gets bound to
                // @parOrdidFrom further down.
                parOrdidFrom = parOrdidFrom.Replace("*", "%");

                if (parOrdidFrom.Contains("%"))
                {
                    sqlString += " AND (ORDID like @parOrdidFrom )";
                }
                else
                {
                    if (!String.IsNullOrEmpty(parOrdidTo))
                    {
                        // ORDID is compared as text under the column's collation, not as a number,
                        // so "100" sorts before "99".
                        sqlString += " AND (ORDID >= @parOrdidFrom AND ORDID <= @parOrdidTo  )";
                    }
                    else
                        sqlString += " AND (ORDID = @parOrdidFrom )";
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(parOrdidTo))
                {
                    sqlString += " AND (ORDID <= @parOrdidTo)";
                }
            }
            // A default DateTime (year 1, midnight) serves as the marker for a date the caller did
            // not give.
            DateTime d = new DateTime();
            if (parDateCreateFrom != d)
            {
                // With both dates given, the search is a range. With only From, the query casts
                // CREDAT and the parameter to float and then to int, which drops the time of day,
                // so any row created on that calendar day matches.
                if (parDateCreateTo != d)
                {
                    sqlString += " AND (CREDAT >= @parDateCreateFrom  AND CREDAT <= @parDateCreateTo )";
                }
                else
                    sqlString += " AND (cast(cast(cast(CREDAT as float) as int) as datetime) = cast(cast(cast(@parDateCreateFrom as float) as int) as datetime) )";
            }
            else
            {
                if (parDateCreateTo != d)
                {
                    sqlString += " AND (CREDAT <= @parDateCreateTo)";
                }
            }

            // Unset dates are replaced by now because year 1 lies outside the range of SQL
            // datetime, which starts in 1753. Binding it would fail even though no clause refers
            // to the parameter.
            if (parDateCreateFrom == d) parDateCreateFrom = DateTime.Now;
            if (parDateCreateTo == d) parDateCreateTo = DateTime.Now;

            // This widens the range to whole days. From drops its time and To becomes the last
            // datetime value of its day. For example, To given as day D 08:30 becomes D 23:59:59.997,
            // so rows created later on day D still match.
            parDateCreateFrom = parDateCreateFrom.Date;
            parDateCreateTo = parDateCreateTo.Date.AddDays(1);
            // Subtracting 1 ms would give .999, which SQL datetime rounds up to midnight of the
            // next day. Minus 3 ms lands on .997, the last value datetime can hold within the day.
            parDateCreateTo = parDateCreateTo.AddMilliseconds(-3);

            // All seven values are sent whether or not their clause was added. Null strings reach
            // these parameters only for filters whose clause was skipped, because each clause is
            // added only for a non-empty value.
            SqlParameter[] param = new SqlParameter[7];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parDateCreateFrom";
            param[0].SqlDbType = System.Data.SqlDbType.DateTime;
            param[0].Value = parDateCreateFrom;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parDateCreateTo";
            param[1].SqlDbType = System.Data.SqlDbType.DateTime;
            param[1].Value = parDateCreateTo;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parPntid";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parPntid;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parStaid";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 10;
            param[3].Value = parStaid;

            param[4] = new SqlParameter();
            param[4].ParameterName = "@parOrdidFrom";
            param[4].SqlDbType = System.Data.SqlDbType.VarChar;
            param[4].Size = 20;
            param[4].Value = parOrdidFrom;

            param[5] = new SqlParameter();
            param[5].ParameterName = "@parOrdidTo";
            param[5].SqlDbType = System.Data.SqlDbType.VarChar;
            param[5].Size = 20;
            param[5].Value = parOrdidTo;

            param[6] = new SqlParameter();
            param[6].ParameterName = "@parOrdtyp";
            param[6].SqlDbType = System.Data.SqlDbType.VarChar;
            param[6].Size = 6;
            param[6].Value = parOrdtyp;

            // ORDER BY goes after every WHERE condition, and TOP takes effect after sorting. With
            // partop 50, the query returns the 50 highest order ids by string order that pass the
            // filters.
            sqlString += " ORDER BY ORDID DESC ";

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Deletes machine rows for one order. Line id and split each narrow the delete only when
        /// non-empty. With both empty, every row for that plant, order type and order id goes.
        /// </summary>
        public static SqlParam DelFDCMACTR(string parPntid, string parOrdid, string parOrdtyp, string parLinid, string parOrdsplit)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = "DELETE FDCMACTR";
            sqlString += " WHERE (PNTID = @parPntid) ";
            sqlString += " AND (ORDTYP = @parOrdtyp) ";
            sqlString += " AND (ORDID = @parOrdid )";
            if (!string.IsNullOrEmpty(parLinid))
                sqlString += " AND (LINID = @parLinid) ";
            if (!string.IsNullOrEmpty(parOrdsplit))
                sqlString += " AND (ORDSPLIT = @parOrdsplit) ";

            // The array always holds five values, and unused line id or split values are sent as
            // well.
            SqlParameter[] param = new SqlParameter[5];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdid";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parOrdid;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdtyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdtyp;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parLinid";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 6;
            param[3].Value = parLinid;

            param[4] = new SqlParameter();
            param[4].ParameterName = "@parOrdsplit";
            param[4].SqlDbType = System.Data.SqlDbType.VarChar;
            param[4].Size = 24;
            param[4].Value = parOrdsplit;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Deletes parameter rows for one order. With line id and field name both empty, every
        /// field on every line of the order is removed.
        /// </summary>
        public static SqlParam DelFDCPARAMDT(string parPntid, string parOrdtyp, string parOrdid, string parLinid, string parFieldname)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = "DELETE FDCPARAMDT";
            sqlString += " WHERE (PNTID = @parPntid) ";
            sqlString += " AND (ORDTYP = @parOrdtyp) ";
            sqlString += " AND (ORDID = @parOrdid )";
            if (!string.IsNullOrEmpty(parLinid))
                sqlString += " AND (LINID = @parLinid) ";
            if (!string.IsNullOrEmpty(parFieldname))
                sqlString += " AND (FIELDNAME = @parFieldname) ";

            SqlParameter[] param = new SqlParameter[5];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdid";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parOrdid;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdtyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdtyp;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parLinid";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 6;
            param[3].Value = parLinid;

            param[4] = new SqlParameter();
            param[4].ParameterName = "@parFieldname";
            // Field name is bound as NVarChar of up to 100 characters, unlike the VarChar keys
            // around it.
            param[4].SqlDbType = System.Data.SqlDbType.NVarChar;
            param[4].Size = 100;
            param[4].Value = parFieldname;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Reads field values for one order line. Unlike the delete above, the line id condition is
        /// always present, so an empty line id is matched as an empty value rather than ignored.
        /// </summary>
        public static SqlParam GetFDCPARAMDT(string parPntid, string parOrdtyp, string parOrdid, string parLinid, string parFieldname)
        {
            SqlParam TOPIC = new SqlParam();

            // Only FIELDVALUE is selected. Without a field name, the rows for all fields on the
            // line come back with nothing to tell them apart.
            string sqlString = "SELECT FIELDVALUE FROM FDCPARAMDT";
            sqlString += " WHERE (PNTID = @parPntid) ";
            sqlString += " AND (ORDTYP = @parOrdtyp) ";
            sqlString += " AND (ORDID = @parOrdid )";
            sqlString += " AND (LINID = @parLinid) ";
            if (!string.IsNullOrEmpty(parFieldname))
                sqlString += " AND (FIELDNAME = @parFieldname) ";

            SqlParameter[] param = new SqlParameter[5];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdid";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parOrdid;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdtyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdtyp;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parLinid";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 6;
            param[3].Value = parLinid;

            param[4] = new SqlParameter();
            param[4].ParameterName = "@parFieldname";
            param[4].SqlDbType = System.Data.SqlDbType.NVarChar;
            param[4].Size = 100;
            param[4].Value = parFieldname;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Deletes order lines for one order. An empty line id removes every line of the order for
        /// that plant and type.
        /// </summary>
        public static SqlParam DelFDCWORDT(string parPntid, string parOrdid, string parOrdtyp, string parLinid)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = "DELETE FDCWORDT";
            sqlString += " WHERE (PNTID = @parPntid) ";
            sqlString += " AND (ORDTYP = @parOrdtyp) ";
            sqlString += " AND (ORDID = @parOrdid )";
            if (!string.IsNullOrEmpty(parLinid))
                sqlString += " AND (LINID = @parLinid) ";

            SqlParameter[] param = new SqlParameter[4];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdid";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parOrdid;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdtyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdtyp;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parLinid";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 6;
            param[3].Value = parLinid;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Deletes handling-unit rows for one order. Line id and HU narrow the delete only when
        /// non-empty.
        /// </summary>
        public static SqlParam DelFDCWORDT_HU(string parPntid, string parOrdid, string parOrdtyp, string parLinid, string parHU)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = "DELETE FDCWORDT_HU";
            sqlString += " WHERE (PNTID = @parPntid) ";
            sqlString += " AND (ORDTYP = @parOrdtyp) ";
            sqlString += " AND (ORDID = @parOrdid )";
            if (!string.IsNullOrEmpty(parLinid))
                sqlString += " AND (LINID = @parLinid) ";
            if (!string.IsNullOrEmpty(parHU))
                sqlString += " AND (HU = @parHU )";

            SqlParameter[] param = new SqlParameter[5];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdid";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parOrdid;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdtyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdtyp;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parLinid";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 6;
            param[3].Value = parLinid;

            param[4] = new SqlParameter();
            param[4].ParameterName = "@parHU";
            param[4].SqlDbType = System.Data.SqlDbType.VarChar;
            // HU is sized 20 characters; SqlClient cuts a longer value to that size when it sends
            // it.
            param[4].Size = 20;
            param[4].Value = parHU;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Deletes FDCWORDT_SUP rows for one order. An empty line id clears them for every line.
        /// </summary>
        public static SqlParam DelFDCWORDT_SUP(string parPntid, string parOrdid, string parOrdtyp, string parLinid)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = "DELETE FDCWORDT_SUP";
            sqlString += " WHERE (PNTID = @parPntid) ";
            sqlString += " AND (ORDTYP = @parOrdtyp) ";
            sqlString += " AND (ORDID = @parOrdid )";
            if (!string.IsNullOrEmpty(parLinid))
                sqlString += " AND (LINID = @parLinid) ";

            SqlParameter[] param = new SqlParameter[4];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdid";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parOrdid;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdtyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdtyp;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parLinid";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 6;
            param[3].Value = parLinid;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Deletes the header row for one order. All three keys are always required and nothing
        /// further narrows the delete. The order-level Del methods above take the same plant, order
        /// id and order type, so a caller can clear each table for the same order.
        /// </summary>
        public static SqlParam DelFDCWORHD(string parPntid, string parOrdid, string parOrdtyp)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = "DELETE FDCWORHD";
            sqlString += " WHERE (PNTID = @parPntid) ";
            sqlString += " AND (ORDTYP = @parOrdtyp) ";
            sqlString += " AND (ORDID = @parOrdid )";

            SqlParameter[] param = new SqlParameter[3];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parOrdid";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parOrdid;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parOrdtyp";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parOrdtyp;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }

        /// <summary>
        /// Returns bare SQL text instead of a SqlParam. Each value is written in as a quoted
        /// literal, with a null treated as empty and single quotes doubled, so O'Hara becomes
        /// 'O''Hara'. Unlike DelADCCOUNTSPEC, it has no FILTERVAL condition.
        /// </summary>
        public static string DelADCCOUNTSPEC_OLD(string parPntid, string parCntval, string parCnttyp, string parLineid)
        {
            string TOPIC = " DELETE  ADCCOUNT";
            TOPIC = TOPIC + " WHERE (ADCCOUNT.PNTID = '" + (parPntid ?? "").Replace("'", "''") + "')";
            TOPIC = TOPIC + " AND (ADCCOUNT.CNTVAL = '" + (parCntval ?? "").Replace("'", "''") + "')";
            TOPIC = TOPIC + " AND (ADCCOUNT.LINID = '" + (parLineid ?? "").Replace("'", "''") + "')";
            TOPIC = TOPIC + " AND (ADCCOUNT.CNTTYP = '" + (parCnttyp ?? "").Replace("'", "''") + "')";
            return TOPIC;
        }

        /// <summary>
        /// Deletes ADCCOUNT rows that match all five keys, including FILTERVAL. None of the
        /// conditions is optional, so an empty argument is matched as an empty value.
        /// </summary>
        public static SqlParam DelADCCOUNTSPEC(string parPntid, string parCntval, string parCnttyp, string parLineid, string parFilerval)
        {
            SqlParam TOPIC = new SqlParam();

            string sqlString = "DELETE ADCCOUNT";
            sqlString += " WHERE PNTID=@parPntid";
            sqlString += " AND CNTVAL=@parCntval";
            sqlString += " AND LINID=@parLineid";
            sqlString += " AND CNTTYP=@parCnttyp";
            sqlString += " AND FILTERVAL=@parFilterval";


            // The array order differs from the WHERE order, which is harmless because SqlClient
            // binds each value by its name.
            SqlParameter[] param = new SqlParameter[5];

            param[0] = new SqlParameter();
            param[0].ParameterName = "@parPntid";
            param[0].SqlDbType = System.Data.SqlDbType.VarChar;
            param[0].Size = 6;
            param[0].Value = parPntid;

            param[1] = new SqlParameter();
            param[1].ParameterName = "@parCntval";
            param[1].SqlDbType = System.Data.SqlDbType.VarChar;
            param[1].Size = 20;
            param[1].Value = parCntval;

            param[2] = new SqlParameter();
            param[2].ParameterName = "@parLineid";
            param[2].SqlDbType = System.Data.SqlDbType.VarChar;
            param[2].Size = 6;
            param[2].Value = parLineid;

            param[3] = new SqlParameter();
            param[3].ParameterName = "@parCnttyp";
            param[3].SqlDbType = System.Data.SqlDbType.VarChar;
            param[3].Size = 20;
            param[3].Value = parCnttyp;

            // The parameter is named @parFilterval but takes its value from the argument spelled
            // parFilerval. Size 1 limits it to a single character.
            param[4] = new SqlParameter();
            param[4].ParameterName = "@parFilterval";
            param[4].SqlDbType = System.Data.SqlDbType.VarChar;
            param[4].Size = 1;
            param[4].Value = parFilerval;

            TOPIC.SqlString = sqlString;
            TOPIC.SetSqlCustParameter(param);

            return TOPIC;
        }
        #endregion

        /// <summary>
        /// Forwards with a null transaction, so the insert runs outside any caller transaction.
        /// </summary>
        public bool InsertADCCOUNT(string parPlantId, string parCntval, string parCnttyp, string parStaid, string parLineid, string parCntid, string parStrpos, string parStppos, string parRandom, DateTime parDatec, string parCntlen, string parPrefix)
        {
            return this.InsertADCCOUNT(parPlantId, parCntval, parCnttyp, parStaid, parLineid, parCntid, parStrpos, parStppos, parRandom, parDatec, parCntlen, parPrefix, null);
        }

        /// <summary>
        /// Forwards the caller's transaction and fills the ten trailing arguments of the longer
        /// overload with empty strings.
        /// </summary>
        public bool InsertADCCOUNT(string parPlantId, string parCntval, string parCnttyp, string parStaid, string parLineid, string parCntid, string parStrpos, string parStppos, string parRandom, DateTime parDatec, string parCntlen, string parPrefix, SqlTransaction transaction)
        {
            return this.InsertADCCOUNT(parPlantId, parCntval, parCnttyp, parStaid, parLineid, parCntid, parStrpos, parStppos, parRandom, parDatec, parCntlen, parPrefix, transaction, "", "", "", "", "", "", "", "", "", "");
        }


        #endregion

    }

    #endregion

}
