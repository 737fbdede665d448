/*
 * Declares EUHubAdapter as a public class with no members.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace EVTAVAN.ARC.Engine.Adapters
{
    public class EUHubAdapter
    {
    }
}
