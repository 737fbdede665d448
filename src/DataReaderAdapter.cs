/*
 * Copies an IDataReader's rows into a new invariant-locale DataTable via the protected Fill
 * overload DbDataAdapter offers subclasses.
 */
using System.Data;
using System.Data.Common;

namespace EVTAVAN.ARC.Engine
{
    class DataReaderAdapter : DbDataAdapter
    {
        public DataTable FillFromReader(IDataReader dataReader)
        {
            var table = new DataTable() { Locale = System.Globalization.CultureInfo.InvariantCulture };
            Fill(table, dataReader);
            return table;
        }
    }
}
