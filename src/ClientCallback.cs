/*
 * A subscription model lets a client pick named items, covering each item whole or only listed
 * sub-items, with a subscribe-all flag on top that overrides everything. ClientSubscriptions keeps
 * one ClientSubscriptionItem per name, builds them through AddItem and AddSubItem, and Exist tells
 * whether a name and sub-item pair is covered. Both classes start with subscribe-all on, so it
 * must be switched off before any additions take effect. An abstract, cloneable base for
 * timestamped device messages sits alongside.
 */
namespace EVTAVAN.ARC.Engine
{
    using System;
    using System.Collections.Generic;

    [Serializable()]
    public sealed class ClientSubscriptionItem
    {
        /// <summary>
        /// Starts true, so an item built with only a name covers every sub-item; the two-argument
        /// constructor or setting SubscribeItem true turns it off.
        /// </summary>
        private bool _SubscribeAll = true;
        private List<string> _SubItems = new List<string>();
        private string _Name;
        private bool _SubscribeItem;

        public string Name
        {
            get { return _Name; }
        }

        /// <summary>
        /// Setting true switches SubscribeAll off, so Exist with an empty sub-item then depends on
        /// this flag alone; setting false leaves SubscribeAll unchanged.
        /// </summary>
        public bool SubscribeItem
        {
            get { return _SubscribeItem; }
            set
            {
                _SubscribeItem = value;
                if (_SubscribeItem)
                    _SubscribeAll = false;
            }
        }

        public bool SubscribeAll
        {
            get { return _SubscribeAll; }
            // Setting true empties SubItems and clears SubscribeItem, returning the item to
            // covering everything; setting false keeps the current list.
            set
            {
                _SubscribeAll = value;
                if (_SubscribeAll)
                {
                    _SubItems.Clear();
                    _SubscribeItem = false;
                }
            }
        }

        public List<string> SubItems
        {
            get { return _SubItems; }
        }

        public ClientSubscriptionItem()
        {
        }


        public ClientSubscriptionItem(string name, string subItemName)
        {
            _Name = name;
            _SubscribeAll = false;
            _SubItems.Add(subItemName);
        }

        public ClientSubscriptionItem(string name)
        {
            _Name = name;
        }

        public void AddSubItem(string subItemName)
        {
            if (!_SubscribeAll)
                if (!_SubItems.Contains(subItemName))
                    _SubItems.Add(subItemName);
        }
    }

    [Serializable()]
    public class ClientSubscriptions
    {
        private Dictionary<string, ClientSubscriptionItem> _Items = new Dictionary<string, ClientSubscriptionItem>();

        /// <summary>
        /// Starts true, which makes AddItem and AddSubItem do nothing; SubscribeAll must be set
        /// false before items are added.
        /// </summary>
        protected bool _SubscribeAll = true;

        public Dictionary<string, ClientSubscriptionItem>.ValueCollection Items
        {
            get { return _Items.Values; }
        }

        public ClientSubscriptionItem this[string name]
        {
            // Throws KeyNotFoundException for a name never added, which is every name while
            // SubscribeAll is true, since that keeps the dictionary empty.
            get
            {
                return _Items[name];
            }
        }
        
        /// <summary>
        /// Subscribe on all product lines (no matter which ones are created later)
        /// </summary>
        public bool SubscribeAll
        {
            get { return _SubscribeAll; }
            set
            {
                _SubscribeAll = value;
                if (_SubscribeAll)
                    _Items.Clear();
            }
        }

        /// <summary>
        /// Extends an existing item or creates one covering only this sub-item; an item first made
        /// by AddItem keeps covering all, because its own AddSubItem is then ignored.
        /// </summary>
        public void AddSubItem(string name, string subItemName)
        {
            if (!_SubscribeAll)
                if (_Items.ContainsKey(name))
                    _Items[name].AddSubItem(subItemName);
                else
                    _Items.Add(name, new ClientSubscriptionItem(name, subItemName));
        }

        /// <summary>
        /// An existing item is left as it is, so a name first added with sub-items stays limited to
        /// them.
        /// </summary>
        public void AddItem(string name)
        {
            if (!_SubscribeAll)
                if (!_Items.ContainsKey(name))
                    _Items.Add(name, new ClientSubscriptionItem(name));
        }

        public void RemoveItem(string name)
        {
            if (_Items.ContainsKey(name))
                _Items.Remove(name);
        }

        /// <summary>
        /// Example with SubscribeAll false: after AddItem("A"), Exist("A","x") is true; after
        /// AddSubItem("B","y"), Exist("B","y") is true, Exist("B","z") is false, and
        /// Exist("B",null) stays false until that item's SubscribeItem is set.
        /// </summary>
        public bool Exist(string name, string subItemName)
        {

            if (_SubscribeAll)
                return true;
            else
            {
                if (_Items.ContainsKey(name))
                {
                    ClientSubscriptionItem sub = _Items[name];
                    if (String.IsNullOrEmpty(subItemName))
                        return (sub.SubscribeAll || sub.SubscribeItem);
                    else
                        return (sub.SubscribeAll || sub.SubItems.Contains(subItemName));
                }
                else
                {
                    return false;
                }
            }
        }





        /// <summary>
        /// Special function for event aggregator.
        /// check that an event name is subscribe
        /// </summary>
        /// <param name="name">e.g. "PrintJob" or EventMgr.CLIENT_RPC_SUBSCRIBE_PRINT_JOB</param>
        /// <returns></returns>
        public bool Contains(string name)
        {
            // Unlike Exist it ignores SubscribeAll, so while that flag is true and the dictionary
            // is empty it returns false for every name.
            return _Items.ContainsKey( name );
        }


        /// <summary>
        /// Returns a deep copy of the current ClientSubscriptions instance.
        /// </summary>
        /// <returns></returns>
        public ClientSubscriptions Clone()
        {
            return (ClientSubscriptions)Utilities.ObjectCloner.Clone( this );
        }

    }






    [Serializable()]
    public abstract class SubscribaleDeviceMsg : Admin.IGetMonitoringMessage
    {
        public enum TypeEnum { Reader, ProductionLine, ClientRPC }
        /// <summary>
        /// No constructor here assigns it, so it reads as Reader, the enum's zero value, unless a
        /// derived class sets it.
        /// </summary>
        protected TypeEnum _SubscribaleDeviceMsgType;
        protected DateTime _TimeStamp;

        public abstract string SubscribaleDeviceName { get; }
        public abstract string SubscribaleSubItemName { get; }
        public TypeEnum SubscribaleDeviceMsgType { get { return _SubscribaleDeviceMsgType; } } 
        public DateTime TimeStamp { get { return _TimeStamp; } }

        public abstract string GetMonitoringMessage();
        
        
        public SubscribaleDeviceMsg()
        {
            // Stamped once in local time when the message is built; nothing here updates it later.
            _TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Returns a deep copy of the current SubscribableDeviceMsg derived instance.
        /// </summary>
        /// <returns></returns>
        public SubscribaleDeviceMsg Clone()
        {
            return (SubscribaleDeviceMsg)Utilities.ObjectCloner.Clone( this );
        }
    }
}
