using System;
using System.Collections.Generic;
using System.Xml;

namespace EVTAVAN.ARC.Engine.Configuration
{
    /// <summary>
    /// The PropertyBag is used to store configuration information.
    /// </summary>
    [Serializable]
    public class PropertyBag
    {
        /// <summary>
        /// Only Write sets this, and only when a value actually changes. Deserialize leaves it as
        /// it is, and Clear resets it.
        /// </summary>
        private bool _Changed = false;

        private Dictionary<string, string> _Properties = new Dictionary<string, string>();

        /// <summary>
        /// The number of properties stored in the PropertyBag
        /// </summary>
        public int Count { get { return _Properties.Count; } }

        /// <summary>
        /// This flag indicates if the Property Bag has changed.
        /// </summary>
        public bool Changed
        {
            get { return _Changed; }
            set { _Changed = value; }
        }

        /// <summary>
        /// Read the value of property
        /// </summary>
        /// <param name="name">The name of the property to read</param>
        /// <returns>The value of the property</returns>
        public string Read(string name)
        {
            // A missing name reads as an empty string, so an absent property and an empty one look
            // the same. A null name throws.
            if (_Properties.ContainsKey(name))
                return _Properties[name];
            else
                return string.Empty;
        }

        /// <summary>
        /// Write the value of the property
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <param name="value">Value of the property</param>
        public void Write(string name, string value)
        {
            if (_Properties.ContainsKey(name))
            {
                // Writing the same value again leaves Changed untouched. The comparison is
                // ordinal.
                if (_Properties[name] != value)
                {
                    _Properties[name] = value;
                    _Changed = true;
                }
            }
            else
            {
                _Properties.Add(name, value);
                _Changed = true;
            }
        }

        /// <summary>
        /// Deserialize the PropertyBag from XML
        /// </summary>
        /// <param name="customConfig">The customConfig node from xml</param>
        /// <param name="nsmgr">The document namespace manager</param>
        /// <param name="nsPrefix">The document namespace prefix</param>
        public void Deserialize(XmlNode customConfig, XmlNamespaceManager nsmgr, string nsPrefix)
        {
            try
            {
                // Existing properties are dropped before reading. A Key without a name attribute,
                // or a repeated name, stops the loop without notice and keeps only the keys read
                // so far.
                this._Properties.Clear();
                // The prefix is joined as is, so it must include its colon: "ns:" gives "ns:Key".
                XmlNodeList keyList = customConfig.SelectNodes(nsPrefix + "Key", nsmgr);
                foreach (XmlNode key in keyList)
                    this._Properties.Add(key.Attributes["name"].Value, key.InnerText);
            }
            catch { }
        }

        /// <summary>
        /// Serialize the PropertyBag into the xml customconfig node.
        /// </summary>
        /// <param name="customConfig">The xml customConfig node</param>
        /// <returns>True when success.</returns>
        public bool Serialize(XmlNode customConfig)
        {
            bool bResult = false;
            try
            {
                // New elements are appended after any existing children, so serializing twice into
                // one node duplicates the keys. They take the node's namespace, so Deserialize
                // with a matching prefix finds them.
                foreach (string key in this._Properties.Keys)
                {
                    XmlNode node = customConfig.OwnerDocument.CreateElement("Key", customConfig.NamespaceURI);
                    XmlAttribute att = customConfig.OwnerDocument.CreateAttribute("name");
                    att.Value = key;
                    node.InnerText = this._Properties[key];
                    node.Attributes.Append(att);

                    customConfig.AppendChild(node);
                }
                // On failure the result stays false, but nodes already appended stay in the
                // document.
                bResult = true;
            }
            catch { }
            return bResult;
        }

        /// <summary>
        /// Reset the PropertyBag.
        /// </summary>
        public void Clear()
        {
            // Also resets Changed, unlike Deserialize.
            this._Properties.Clear();
            this._Changed = false;
        }
    }
}
