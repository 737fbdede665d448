/*
 * Adds a settable affected-row count to QueryResult's success and error state, with no checks on
 * the value.
 */
namespace EVTAVAN.ARC.Engine
{
    public class SqlNonQueryResult : QueryResult
    {
        private int numberOfRowsAffected;

        public int NumberOfRowsAffected
        {
            get
            {
                return numberOfRowsAffected;
            }
            set
            {
                numberOfRowsAffected = value;
            }
        }
    }
}
