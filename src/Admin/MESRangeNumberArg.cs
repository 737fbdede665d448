/*
 * Carries one record of string and date values as event data. The constructor copies its
 * twenty-three arguments into private fields, and matching properties hand them back. Strpos,
 * Stppos and Cntid are the only values that can be changed after construction. No value is checked
 * or converted on the way in or out.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    /// <summary>
    /// Deriving from EventArgs lets an instance be passed as the data argument of a standard .NET
    /// event handler.
    /// </summary>
    public class MESRangeNumberArg : EventArgs
    {
        private string _Cntval = null;
        private string _Cnttyp = null;
        private string _Lineid = null;
        private string _Strpos = null;
        private string _Stppos = null;
        private string _Cntid = null;
        private string _Staid = null;
        private string _Random = null;
        /// <summary>
        /// The DateTime fields are value types, so they are never null, and the constructor always
        /// sets them.
        /// </summary>
        private DateTime _Upddat;
        private DateTime _Credat;
        private string _FormatLength;
        private string _Origin;
        private string _Stareq;
        private string _Interval;
        private string _Threshold;
        private string _Clinam = null;
        private string _CliVal1 = null;
        private string _CliVal2 = null;
        private string _CliVal3 = null;
        private string _CliVal4 = null;
        private string _id = null;
        private string _snPrefix = null;
        private string _filterval = null;

        /// <summary>
        /// Each argument is stored unchanged, so a null argument comes back as null from its
        /// property. In this parameter list credat comes before upddat, the reverse of the field
        /// order, and the formatDate argument is stored in _FormatLength. A positional call must
        /// follow this parameter order.
        /// </summary>
        public MESRangeNumberArg(string cntval, string cnttyp, string linid, string strpos, string stppos, string cntid, string staid,
                                    string random, DateTime credat, DateTime upddat, string formatDate, string origin, string stareq,
                                    string interval, string threshold, string clinam, string cliVal1, string cliVal2, string cliVal3, string cliVal4, string id, string snPrefix,string filterval)
        {
            this._Cntval = cntval;
            this._Cnttyp = cnttyp;
            this._Lineid = linid;
            this._Strpos = strpos;
            this._Stppos = stppos;
            this._Cntid = cntid;
            this._Staid = staid;
            this._Random = random;
            this._Upddat = upddat;
            this._Credat = credat;
            this._FormatLength = formatDate;
            this._Origin = origin;
            this._Stareq = stareq;
            this._Interval = interval;
            this._Threshold = threshold;
            this._Clinam = clinam;
            this._CliVal1 = cliVal1;
            this._CliVal2 = cliVal2;
            this._CliVal3 = cliVal3;
            this._CliVal4 = cliVal4;
            this._id = id;
            this._snPrefix = snPrefix;
            this._filterval = filterval;
        }
        public string Cntval { get { return _Cntval; } }

        public string Cnttyp { get { return _Cnttyp; } }

        public string Lineid { get { return _Lineid; } }

        /// <summary>
        /// A handler can overwrite Strpos, Stppos and Cntid, and every other holder of the same
        /// instance then reads the new value.
        /// </summary>
        public string Strpos { get { return _Strpos; } set { _Strpos = value; } }

        public string Stppos { get { return _Stppos; } set { _Stppos = value; } }

        public string Cntid { get { return _Cntid; } set { _Cntid = value; } }

        public string Staid { get { return _Staid; } }

        public string Random { get { return _Random; } }

        public DateTime Upddat { get { return _Upddat; } }

        public DateTime Credat { get { return _Credat; } }

        public string FormatLength { get { return _FormatLength; } }

        public string Origin { get { return _Origin; } }

        public string Stareq { get { return _Stareq; } }

        public string Interval { get { return _Interval; } }

        public string Threshold { get { return _Threshold; } }

        public string Clinam { get { return _Clinam; } }

        public string CliVal1 { get { return _CliVal1; } }

        public string CliVal2 { get { return _CliVal2; } }

        public string CliVal3 { get { return _CliVal3; } }
        
        public string CliVal4 { get { return _CliVal4; } }
        
        /// <summary>
        /// ID returns the id constructor argument; snPrefix and filterval keep the lower-case names
        /// of their fields.
        /// </summary>
        public string ID { get { return _id; } }

        public string snPrefix { get { return _snPrefix; } }

        public string filterval { get { return _filterval; } }
        
    }
}
