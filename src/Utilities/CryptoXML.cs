using System.Text;
using System.IO;
using System.Xml;
using System.Data;

namespace EVTAVAN.ARC.Engine.Utilities
{
    /// <summary>
    /// CryptoXML is a utility class used to encrypt , decrpt a XML
    /// </summary>
    public sealed class CryptoXml
    {
        /// <summary>
        /// A file can only be read back with the key it was written with. Changing this constant
        /// leaves existing files unreadable.
        /// </summary>
        private const string _CryptoKey = "<crypto-key-placeholder>";

        private CryptoXml() { }

        /// <summary>
        /// Reads the crypted XML.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>The decrypted document, null if the file does not exist.</returns>
        public static XmlDocument ReadFromCryptedXml(string filename)
        {
            // A missing file gives null. The DataSet overload has no such check and throws
            // instead.
            if (!File.Exists(filename))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            using (TextReader tr = new StreamReader(filename))
            {
                string str = tr.ReadToEnd();

                tr.Close();

                // A wrong key or a damaged file throws here, before any XML is parsed.
                string strDecrypted = CryptoString.Decrypt(str, _CryptoKey);

                // The text is encoded to UTF-8 bytes again so that Load can read it from a stream.
                byte[] dataArray = Encoding.UTF8.GetBytes(strDecrypted);

                MemoryStream ms = new MemoryStream(dataArray);

                doc.Load(ms);
            }
            return doc;
        }


        /// <summary>
        /// Reads the form crypted XML.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="ds">The ds.</param>
        public static void ReadFromCryptedXml(string filename, DataSet ds)
        {

            using (TextReader tr = new StreamReader(filename))
            {
                string str = tr.ReadToEnd();

                tr.Close();

                string strDecrypted = CryptoString.Decrypt(str, _CryptoKey);

                byte[] dataArray = Encoding.UTF8.GetBytes(strDecrypted);

                MemoryStream ms = new MemoryStream(dataArray);

                ds.ReadXml(ms);
            }
        }

        /// <summary>
        /// Saves to crypted XML.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="doc">The doc.</param>
        public static void SaveToCryptedXml(string filename, XmlDocument doc)
        {

            // InnerXml holds the whole document, including any declaration. The file stores Base64
            // text, not XML.
            string str = CryptoString.Encrypt(doc.InnerXml, _CryptoKey);
            // An existing file is overwritten.
            using (TextWriter tw = new StreamWriter(filename))
            {
                tw.Write(str);
            }
        }

        /// <summary>
        /// Saves to crypted XML.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="ds">The ds.</param>
        public static void SaveToCryptedXml(string filename, DataSet ds)
        {
            // GetXml writes data without a schema, so reading it back depends on the target
            // DataSet's schema or on inference.
            string str = CryptoString.Encrypt(ds.GetXml(), _CryptoKey);
            using (TextWriter tw = new StreamWriter(filename))
            {
                tw.Write(str);
            }
        }

        /// <summary>
        /// Saves to crypted XML.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="xmlcontent">The xmlcontent string.</param>
        public static void SaveToCryptedXml(string filename, string xmlcontent)
        {

            string str = CryptoString.Encrypt(xmlcontent, _CryptoKey);
            using (TextWriter tw = new StreamWriter(filename))
            {
                tw.Write(str);
            }
        }

        public static string GetDecryptedFilename(string filename)
        {
            // Only the extension changes, for example "a/config.dat" becomes "a/config.xml". The
            // file itself is not touched.
            return Path.ChangeExtension(filename, ".xml");
        }

        public static string GetEncryptedFilename(string filename)
        {
            return Path.ChangeExtension(filename, ".dat");
        }
    }
}
