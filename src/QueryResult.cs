/*
 * Carries the outcome of a query: it starts as success with empty error text, and SetError turns
 * it into a failure. SetError stores the exception message as both the short and the plain error.
 * It then builds a longer report with the SQL error number and query text (SqlException only),
 * each parameter's name and value, the message and the stack trace. The HTML form turns carriage
 * returns in that report into line breaks.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    public class QueryResult
    {
        #region Properties
        private bool _isSuccess = true;
        private string _error = string.Empty;
        private string _errorMessage = string.Empty;
        private string _errorMessageMini = string.Empty;

        public string Error { get { return _error; } }
        public bool IsSuccess { get { return _isSuccess; } }
        public string ErrorMessageMini { get { return _errorMessageMini; } }
        public string ErrorMessage { get { return _errorMessage; } }
        public string ErrorMessageHTML { get { return _errorMessage.Replace("\r", "<br/>"); } }
        #endregion Properties
        #region Methods
        public override string ToString()
        {
            return " - IsSuccess : " + _isSuccess.ToString() +
                  "\n - Error : " + _error +
                  "\n - ErrorMessage : " + _errorMessage;
        }

        /// <summary>
        /// exception must not be null; a null parameters array just leaves out the parameter lines.
        /// </summary>
        public void SetError(Exception exception, string query, System.Data.SqlClient.SqlParameter[] parameters)
        {
            this._isSuccess = false;
            this._error = exception.Message;
            this._errorMessageMini = exception.Message;

            System.Text.StringBuilder errMsg = new System.Text.StringBuilder();

            // Any failure while formatting the number, query or parameters is swallowed, so the
            // message and stack trace below are still recorded.
            try
            {
                if (exception is System.Data.SqlClient.SqlException)
                {
                    errMsg.AppendLine("Error:\t" + ((System.Data.SqlClient.SqlException)exception).Number.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\rQuery:\r" +
                                        query);
                }

                if (parameters != null)
                {
                    foreach (System.Data.SqlClient.SqlParameter p in parameters)
                        errMsg.AppendLine(p.ParameterName + ":\t" + p.Value);
                }
            }
            catch { }
            errMsg.AppendLine("\rMessage:\r" + exception.Message);
            errMsg.AppendLine("\rStack Trace:\r" + exception.StackTrace);

            this._errorMessage = errMsg.ToString();
        }
        #endregion Methods
    }
}
