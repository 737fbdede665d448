/*
 * Values are wrapped together with the local time of their last change, each instance guarded by
 * its own lock object. TimestampedVersion lets a caller set value and date together.
 * TimestampedMessage uses the wrapped int as a message counter and keeps a bounded list of recent
 * messages, each timestamped; Add bumps the counter, which stamps the time, then appends. Messages
 * can also be copied, merged and ordered by timestamp.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace EVTAVAN.ARC.Engine
{
    [Serializable()]
    public class TimestampedValue<T>
    {
        protected T val;
        protected DateTime timestamp;
        /// <summary>
        /// This one lock per instance guards the value, the timestamp and, in TimestampedMessage,
        /// the message list.
        /// </summary>
        [NonSerialized()]
        protected object sync = new object();

        public TimestampedValue() { }
        public TimestampedValue( T value ) { Value = value; }

        protected void SetTimestamp()
        {
            timestamp = DateTime.Now;
        }

        public DateTime TimeStamp { get { return timestamp; } }

        /// <summary>
        /// The value that is wrapped in the timestamped object.
        /// When set, the timestamp is updated as well to the current time.
        /// </summary>
        public virtual T Value
        {
            get { 
                return val; 
            }
            set {
                lock( sync )
                {
                    try
                    {
                        // The timestamp moves only when Comparer<T>.Default reports a different
                        // value, so assigning an equal value keeps the old time; get reads without
                        // the lock.
                        if (Comparer<T>.Default.Compare( val, value ) != 0)
                            SetTimestamp();
                        val = value;
                    }
                    catch
                    {}
                }
            }
        }

        public virtual void Reset()
        {
            lock( sync )
            {
                // MinValue marks a value never set, which is also what a new instance holds before
                // any assignment.
                timestamp = DateTime.MinValue;
                val = default(T);
            }
        }

        public virtual void CopyTo( TimestampedValue<T> destination)
        {
            // Only the destination's lock is taken; the source fields are read without locking the
            // source.
            lock( destination.sync )
            {
                try
                {
                    destination.val = val;
                    destination.timestamp = timestamp;
                }
                catch
                { }
            }
        }

        public override string ToString()
        {
            return " Date : " + timestamp.ToString( "G" ) + " Version : " + val;
        }
    }


    [Serializable()]
    public class TimestampedVersion : TimestampedValue<Version>
    {
        /// <summary>
        /// Writes both fields directly, bypassing the Value setter and the lock, so the timestamp
        /// is the given version date rather than the current time.
        /// </summary>
        public void Set( Version version, DateTime  versionDate )
        {
            this.val = version;
            this.timestamp = versionDate;
        }
    }



    [Serializable()]
    public class TimestampedMessage : TimestampedValue<int>, IComparable<TimestampedMessage>
    {
        /// <summary>
        /// Cap on stored messages; the parameterless constructor keeps 10.
        /// </summary>
        protected readonly int _MaxMsgInList = 10;
        protected List<TimestampedValue<string>> _MessageList = new List<TimestampedValue<string>>();
        public List<TimestampedValue<string>> MessageList { get { return _MessageList; }}

        public TimestampedMessage() {}

        public TimestampedMessage(int maxMsgInList)
        {
            _MaxMsgInList = maxMsgInList;
        }

        public void Add( string msg )
        {
            // Value counts every message ever added, not the list size, and the setter stamps the
            // current time because the count always changes. With a cap of 10, twelve adds leave
            // Value at 12 and the last 10 messages listed.
            Value++;
            lock( sync )
            {
                try
                {
                    if (_MessageList.Count >= _MaxMsgInList)
                        _MessageList.RemoveAt( 0 );
                    _MessageList.Add( new TimestampedValue<string>( msg ) );
                }  catch 
                {}
            }
        }

        public override void Reset()
        {
            base.Reset();
            lock( sync )
            {
                _MessageList.Clear();
            }
        }

        public void CopyTo( TimestampedMessage destination )
        {
            // Count, time and list are read together under the source's lock, then written under
            // the destination's; no thread holds both locks, so copies and merges between two
            // objects in both directions cannot deadlock. The message objects are shared with the
            // source, not duplicated.
            int count;
            DateTime time;
            List<TimestampedValue<string>> messages;
            lock( sync )
            {
                count = val;
                time = timestamp;
                messages = new List<TimestampedValue<string>>( _MessageList );
            }
            lock( destination.sync ) 
            {
                try
                {
                    destination.val = count;
                    destination.timestamp = time;
                    destination._MessageList.Clear();
                    destination._MessageList.AddRange( messages );
                }
                catch
                {}
            }
        }

        public void Merge( TimestampedMessage destination)
        {
            // An argument whose count is zero contributes nothing, so its list is skipped even if
            // it holds entries.
            if ( destination.val == 0 )
                return;
            // The other is read under its own lock first, as in CopyTo, so no thread holds both.
            int count;
            DateTime time;
            List<TimestampedValue<string>> messages;
            lock( destination.sync )
            {
                count = destination.val;
                time = destination.timestamp;
                messages = new List<TimestampedValue<string>>( destination._MessageList );
            }
            lock( sync )
            {
                try
                {
                    // Counts add up and the later timestamp wins; messages are appended and sorted
                    // oldest first, with no cap applied, so counts 3 and 2 give 5 and up to twenty
                    // listed entries.
                    val += count;
                    int compResult = DateTime.Compare( timestamp, time );
                    if (compResult <= 0)
                        timestamp = time;
                    _MessageList.AddRange( messages );
                    _MessageList.Sort((a, b) => DateTime.Compare(a.TimeStamp, b.TimeStamp));
                }
                catch { }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            lock( sync )
            {
                sb.Append( base.ToString() );
                // The header gets its own line only when more than one message follows; a single
                // message is appended right after it.
                if (_MessageList.Count > 1)
                    sb.Append("\n");
                foreach( TimestampedValue<string> msg in _MessageList )
                    sb.Append( "\t" + msg.ToString() + "\n");
            }
            return sb.ToString();
        }

        #region IComparable Members

        public int CompareTo( TimestampedMessage other)
        {
            // Orders by the time the count last changed, earliest first; the message list plays no
            // part.
            return DateTime.Compare( this.timestamp, other.timestamp );
        }

        #endregion
    }

}
