/*
 * Pairs an SQL string with a SqlParameter array, storing and returning both exactly as given.
 */
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine
{
    public class SqlParam
    {
        string _sqlString;
        SqlParameter[] _sqlCustParameter;
        #region Property

        public string SqlString
        {
            get { return _sqlString; }
            set { _sqlString = value; }
        }

        public SqlParameter[] GetSqlCustParameter()
        {
            return _sqlCustParameter;
        }

        /// <summary>
        /// Keeps the caller's array reference, so later edits to it show through
        /// GetSqlCustParameter.
        /// </summary>
        public void SetSqlCustParameter(SqlParameter[] sqlParameter)
        {
            _sqlCustParameter = sqlParameter;
        }

        #endregion Property
    }
}
