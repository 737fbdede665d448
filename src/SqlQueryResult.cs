/*
 * Adds a DataTable to QueryResult; the setter forces invariant locale before storing it.
 */
namespace EVTAVAN.ARC.Engine
{
    public class SqlQueryResult : QueryResult
    {
        private System.Data.DataTable table;

        public SqlQueryResult()
        {
        }

        public System.Data.DataTable Table
        {
            get
            {
                return table;
            }
            set
            {
                // A null table throws here, before the field is set.
                value.Locale = System.Globalization.CultureInfo.InvariantCulture;
                table = value;
            }
        }
    }
}
