/*
 * Keeps an ordered chain of filter plugins. Each filter holds NextFilter and PrevFilter links, and
 * FilterList keeps First and Last plus a name dictionary, so order changes are link rewrites and
 * name lookups are dictionary hits. Enumeration walks the links from First, so list order, not
 * dictionary order, decides the order in which filters are visited.
 */
using System;
using System.Collections.Generic;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine
{
    public abstract class FilterPlugin : ConfigurablePlugin
    {
        #region Fields
        /// <summary>
        /// Chain links maintained by FilterList; null marks the chain's end in each direction.
        /// </summary>
        public FilterPlugin NextFilter;
        public FilterPlugin PrevFilter;
        #endregion

        protected FilterPlugin()
        { }
              
    }

    public abstract class FilteredPlugin<T> : ConfigurablePlugin where T : FilterPlugin
    {
        #region Data Structure
        /// <summary>
        /// Null until a subclass assigns a list, which HasFilter and the enumerations in the device
        /// registry account for.
        /// </summary>
        protected FilterList<T> _FilterList = null;
        #endregion

        #region Properties
        public FilterList<T> FilterList
        {
            get
            {
                return _FilterList;
            }
        }
        public bool HasFilter
        {
            get
            {
                return _FilterList != null && _FilterList.Count > 0;
            }
        }
        #endregion


        protected FilteredPlugin()
        { }

    }


    /// <summary>
    /// Walks a filter chain from a given first node by following NextFilter. A null _Current with
    /// _Finished false means enumeration has not started.
    /// </summary>
    public class FilterListEnumerator<T> : IEnumerator<T> where T : FilterPlugin
    {
        #region Data Structure
        private T _First = default(T);
        private T _Current = default(T);
        private bool _Finished = false;
        #endregion

        #region Constructors

        public FilterListEnumerator(T first)
        {
            this._First = first;
        }

        #endregion

        #region IEnumerator<T> implementation

        public T Current
        {
            get
            {
                // Before the first MoveNext, and again after the end is reached, _Current is null,
                // so Current throws InvalidOperationException.
                if (_Current == null)
                    throw new InvalidOperationException();
                else
                    return _Current;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        object System.Collections.IEnumerator.Current
        {
            get { return _Current; }
        }

        /// <summary>
        /// The first call moves onto _First. Each later call follows NextFilter until it hits null,
        /// then latches _Finished so that further calls keep returning false.
        /// </summary>
        public bool MoveNext()
        {
            if (_Finished || _First == null)
                return false;

            if (_Current == null)
            {
                _Current = _First;
                return true;
            }

            _Current = (T)_Current.NextFilter;
            if (_Current == null)
            {
                _Finished = true;
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Clearing both fields makes the next MoveNext start again from the first node.
        /// </summary>
        public void Reset()
        {
            _Current = default(T);
            _Finished = false;
        }
        #endregion
    }



    public class FilterList<T> : IEnumerable<T> where T : FilterPlugin
    {       
        #region Data Structure
        /// <summary>
        /// Name index only; the links carry the order, so both must be updated together.
        /// </summary>
        private Dictionary<string, T> _FilterDictionary = new Dictionary<string, T>();
        protected T _First = default(T);
        protected T _Last = default(T);
        #endregion

        #region Properties
        public int Count
        {
            get
            {
                return _FilterDictionary.Count;
            }
        }

        public T this[string name]
        {
            get
            {
                return _FilterDictionary[name];
            }
        }

        public T First
        {
            get
            {
                return _First;
            }
        }
        public T Last
        {
            get
            {
                return _Last;
            }
        }
        #endregion


        /// <summary>
        /// The dictionary add comes first, so a duplicate Name throws before any links change. The
        /// new filter is appended after the current Last.
        /// </summary>
        public void Add(T filter)
        {
            _FilterDictionary.Add(filter.Name, filter);

            if (_Last != null)
            {
                filter.PrevFilter = _Last;
                filter.PrevFilter.NextFilter = filter;
                _Last = filter;
            }
            else
            {
                _First = filter;
                _Last = filter;
            }
        }

        /// <summary>
        /// The old key is removed before SetName, since after the rename the old name can no longer
        /// be read from the filter.
        /// </summary>
        public void Rename(T filter, string newName)
        {
            _FilterDictionary.Remove(filter.Name);
            filter.SetName(newName);
            _FilterDictionary.Add(filter.Name, filter);
        }

        /// <summary>
        /// Splices newFilter into filter's place. Example: in A, B, C, replacing B with X gives
        /// A.Next = X, X.Prev = A, X.Next = C, C.Prev = X. If newFilter's Name is already taken,
        /// the final dictionary Add throws after the links have changed.
        /// </summary>
        public void Replace(T filter, T newFilter)
        {
            if (filter.PrevFilter == null)
            {
                _First = newFilter;
                newFilter.PrevFilter = null;
            }
            else
            {
                filter.PrevFilter.NextFilter = newFilter;
                newFilter.PrevFilter = filter.PrevFilter;
            }

            if (filter.NextFilter == null)
            {
                _Last = newFilter;
                newFilter.NextFilter = null;
            }
            else
            {
                filter.NextFilter.PrevFilter = newFilter;
                newFilter.NextFilter = filter.NextFilter;
            }

            _FilterDictionary.Remove(filter.Name);
            _FilterDictionary.Add(newFilter.Name, newFilter);
        }

        /// <summary>
        /// Bridges the neighbours around the filter; removing the only filter leaves both First and
        /// Last null.
        /// </summary>
        public void Remove(T filter)
        {
            if (filter.PrevFilter != null)
                filter.PrevFilter.NextFilter = filter.NextFilter;
            else
                _First = (T)filter.NextFilter;

            if (filter.NextFilter != null)
                filter.NextFilter.PrevFilter = filter.PrevFilter;
            else
                _Last = (T)filter.PrevFilter;

            _FilterDictionary.Remove(filter.Name);
        }

        /// <summary>
        /// Swaps the filter with its predecessor. Example: A, B, C with MoveUp(C) gives A.Next = C,
        /// C.Prev = A, Last = B, B.Next = null, B.Prev = C, C.Next = B, so the order is A, C, B. It
        /// returns false when the filter is already first.
        /// </summary>
        public bool MoveUp(T filter)
        {
            if (filter.PrevFilter != null)
            {
                T prev = (T)filter.PrevFilter;
                if (prev.PrevFilter == null)
                    _First = filter;
                else
                    prev.PrevFilter.NextFilter = filter;
                filter.PrevFilter = prev.PrevFilter;

                if (filter.NextFilter == null)
                    _Last = prev;
                else
                    filter.NextFilter.PrevFilter = prev;
                prev.NextFilter = filter.NextFilter;

                prev.PrevFilter = filter;
                filter.NextFilter = prev;

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The mirror of MoveUp: it swaps the filter with its successor and returns false when the
        /// filter is already last. Example: A, B, C with MoveDown(A) gives B, A, C.
        /// </summary>
        public bool MoveDown(T filter)
        {
            if (filter.NextFilter != null)
            {
                T next = (T)filter.NextFilter;
                if (next.NextFilter == null)
                    _Last = filter;
                else
                    next.NextFilter.PrevFilter = filter;
                filter.NextFilter = next.NextFilter;

                if (filter.PrevFilter == null)
                    _First = next;
                else
                    filter.PrevFilter.NextFilter = next;
                next.PrevFilter = filter.PrevFilter;

                next.NextFilter = filter;
                filter.PrevFilter = next;

                return true;
            }
            else
                return false;
        }

        public bool ContainsName(string name)
        {
            return _FilterDictionary.ContainsKey(name);
        }

        public bool ContainsValue(T filter)
        {
            return _FilterDictionary.ContainsValue(filter);
        }

        #region IEnumerable<T> implementation

        /// <summary>
        /// Each enumeration gets a fresh enumerator over the current First, so a list changed
        /// mid-walk is followed through whatever links exist at each step.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new FilterListEnumerator<T>(_First);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new FilterListEnumerator<T>(_First);
        }

        #endregion
    }
}
