/*
 * Gives the station a persistent GUID. On construction the manager tries to read the ID from an
 * encrypted XML file via CryptoXml. If the file is missing, unreadable, lacks the node or holds an
 * empty GUID, it generates a new GUID and writes it back.
 */
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Utilities;
using System;
using System.IO;
using System.Xml;

namespace EVTAVAN.ARC.Engine
{
    public class ARCObject
    {
        

        public ARCObject()
        {
        }
    }


    /// <summary>
    /// The arc station id manager.
    /// </summary>
    public class ARCStationIdManager
    {
        #region Data structure

        /// <summary>
        /// Logical file name; CryptoXml.GetEncryptedFilename maps it to the path that is actually
        /// read and written.
        /// </summary>
        private const string _FileName = "ArcEngineId.xml";

        private Guid _ID = Guid.Empty;

        /// <summary>
        /// Both the reader and the writer use this namespace, so a file written with a different
        /// namespace is not found by the XPath and leads to a new ID.
        /// </summary>
        protected const string _ConfigNS = "http://EVTAVAN.ARC.Engine.Identification";

        #endregion

        #region Properties

        /// <summary>
        /// Gets the id.
        /// </summary>
        public Guid ID
        {
            get
            {
                return this._ID;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The arc station id manager.
        /// </summary>
        public ARCStationIdManager()
        {
            // SaveFile's result is ignored: if saving fails, this instance still keeps the new ID,
            // but the next construction will generate another one.
            if (!LoadFile())
            {
                this._ID = Guid.NewGuid();
                SaveFile();
            }
        }

        #endregion

        /// <summary>
        /// Returns true only when the file decrypts and parses and the ARCId node holds a non-empty
        /// GUID. A failure while reading or decrypting is caught and treated as no file.
        /// </summary>
        private bool LoadFile()
        {
            bool result = false;

            XmlDocument doc = new XmlDocument();
            string filename = CryptoXml.GetEncryptedFilename(_FileName);
            if (File.Exists(filename))
            {
                try
                {
                    doc = CryptoXml.ReadFromCryptedXml(filename);
                    result = true;
                }
                catch
                {        // IOException, CryptographicException, XmlException
                }
            }

            if (result)
            {
                // Read Xml File
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                // The XPath query needs a prefix bound to the namespace URI, because the elements
                // are written in that namespace.
                nsmgr.AddNamespace("ns0", _ConfigNS);

                // Read File - Root
                XmlNode rootNode = doc.SelectSingleNode("ns0:Identification/ns0:ARCId", nsmgr);
                result = false;
                if( rootNode != null)
                {
                    this._ID = new Guid(rootNode.InnerText);
                    // result was reset above, so a missing node or an empty GUID returns false
                    // and a new ID is generated.
                    if (this._ID != Guid.Empty)
                        result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an Identification root with a single ARCId child that holds the GUID text, then
        /// encrypts it and saves it.
        /// </summary>
        private bool SaveFile()
        {
            bool result = false;

            XmlDocument doc = new XmlDocument();
            try
            {
                // Save File - Root
                XmlNode rootNode = doc.CreateElement("Identification", _ConfigNS);
                doc.AppendChild(rootNode);

                // Save File - "Identification.ARCId"
                XmlNode configAddressNode = doc.CreateElement("ARCId", _ConfigNS);
                configAddressNode.InnerText = this._ID.ToString();
                rootNode.AppendChild(configAddressNode);

                string filename = CryptoXml.GetEncryptedFilename(_FileName);
                CryptoXml.SaveToCryptedXml(filename, doc);

                result = true;
            }
            catch { }   // SecurityException, ArgumentException, XmlException
            return result;
        }
    }
}
