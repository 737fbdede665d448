/*
 * A lookup table maps a key of transaction type and two parameters to a value holding a line, a
 * unit, an active flag and four PL parameters. MESManagementCollection keeps a dictionary for
 * lookups and a parallel list of key/value pairs, and the list is what gets serialized to XML. Add
 * writes to both, LoadFromString rebuilds the dictionary from the deserialized list, and Clear
 * empties both. The outer class only holds one collection in a private field.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine
{
    public class MesManagementCollectionClass
    {
        private MESManagementCollection _MESCmdConfig = new MESManagementCollection();

        [Serializable]
        public class MESManagementKey
        {
            public string TransactionType = null;
            public string Param1 = null;
            public string Param2 = null;

            public MESManagementKey() { }
            public MESManagementKey(string transactionType, string param1, string param2)
            {
                TransactionType = transactionType;
                Param1 = param1;
                Param2 = param2;
            }
            public override int GetHashCode()
            {
                // The hash joins the three strings with '#', so ("T","a","b") hashes "T#a#b". A
                // null Param1 or Param2 becomes empty text, and keys that are equal under Equals
                // always give the same string. TransactionType must not be null, because ToString
                // is called on it.
                return (TransactionType.ToString() + "#" + Param1 + "#" + Param2).GetHashCode();
            }
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                // The cast assumes obj is a MESManagementKey; any other type throws
                // InvalidCastException.
                MESManagementKey other = (MESManagementKey)obj;
                return this.TransactionType == other.TransactionType && this.Param1 == other.Param1 && this.Param2 == other.Param2;
            }
        }
        [Serializable]
        public class MESManagementValue
        {
            public string Line = null;
            public string Unit = null;
            public bool Actif;
            public string PLParam1 = null;
            public string PLParam2 = null;
            public string PLParam3 = null;
            public string PLParam4 = null;

            public MESManagementValue() { }
            public MESManagementValue(string line, string unit, bool actif,
                string plParam1, string plParam2, string plParam3, string plParam4)
            {
                Line = line;
                Unit = unit;
                Actif = actif;
                PLParam1 = plParam1;
                PLParam2 = plParam2;
                PLParam3 = plParam3;
                PLParam4 = plParam4;
            }
        }
        [Serializable]
        public class MESManagement
        {
            public MESManagementKey Key;
            public MESManagementValue Value;

            public MESManagement() { }
            public MESManagement(MESManagementKey key, MESManagementValue val)
            {
                Key = key;
                Value = val;
            }
        }
        public class MESManagementCollection
        {
            private Dictionary<MESManagementKey, MESManagementValue> _MESCmdConfig = new Dictionary<MESManagementKey, MESManagementValue>();
            // this list is for serialization only
            private List<MESManagement> _MESCmdList = new List<MESManagement>();

            public MESManagementCollection()
            {
            }

            public List<MESManagement> MESCmdList { get { return _MESCmdList; } }

            public bool Contains(MESManagementKey key)
            {
                return _MESCmdConfig.ContainsKey(key);
            }

            public MESManagementValue this[MESManagementKey key]
            {
                get
                {
                    // A missing key returns null instead of throwing, because any exception from
                    // the lookup is caught.
                    try
                    {
                        return _MESCmdConfig[key];
                    }
                    catch (Exception e)
                    {
                        return null;
                    }
                }
            }

            public void Add(MESManagementKey key, MESManagementValue val)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key before the list is
                // touched, so the list and the dictionary stay in step.
                _MESCmdConfig.Add(key, val);
                _MESCmdList.Add(new MESManagement (key, val));
            }
            public string SaveToString()
            {
                return Utilities.StringSerializer.SerializeToXML(_MESCmdList);
            }
            public void LoadFromString(string data)
            {
                // Null or empty data leaves the current contents unchanged.
                if (String.IsNullOrEmpty(data)) return;
                // The deserialized list replaces the old one and the dictionary is rebuilt from
                // it; a duplicate key in the data makes Add throw partway through.
                _MESCmdList = (List<MESManagement>)Utilities.StringSerializer.DeserializeFromXML(data, typeof(List<MESManagement>));
                _MESCmdConfig.Clear();
                foreach (MESManagement cmd in _MESCmdList)
                    _MESCmdConfig.Add(cmd.Key, cmd.Value);
            }
            public void Clear()
            {
                // Both stores are emptied together, so lookups and the serialized list agree.
                _MESCmdConfig.Clear();
                _MESCmdList.Clear();
            }
        }
    }
}
