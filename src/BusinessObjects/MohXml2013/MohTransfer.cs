/*
 * Represents a package transfer message with sender, receiver, action, document data and top-level
 * carriers, mapped to a transfer XML root. ToXml writes it through XmlSerializer into an
 * XmlDocument, and the static methods read it back from a file or stream. After reading, each
 * carrier tree's box quantities are recomputed, because BoxQuantity is not part of the XML. Read
 * failures are wrapped in ArcException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013
{
    [XmlRoot("transfer")]
    public class MohTransfer
    {
        [XmlElement("sender")]
        public string SourceGLN { get; set; }

        [XmlElement("receiver")]
        public string DestinationGLN { get; set; }

        [XmlElement("action")]
        public string ActionType { get; set; }

        [XmlElement("shipTo")]
        public string ShipTo { get; set; }

        [XmlElement("documentNumber")]
        public string DocumentNumber { get; set; }

        [XmlElement("documentDate")]
        public string DocumentDate { get; set; }

        [XmlElement("note")]
        public string Note { get; set; }

        [XmlElement("version")]
        public string Version { get; set; }

        /// <summary>
        /// Written as the schema-instance noNamespaceSchemaLocation attribute on the root. The
        /// field holds a default that callers can overwrite.
        /// </summary>
        [XmlAttribute(AttributeName = "noNamespaceSchemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string noNamespaceSchemaLocation = "its.gov.tr/packageTransfer.xsd";

        [XmlElement("carrier", typeof(MohCarrier))]
        public List<MohCarrier> Carriers { get; set; }

        public XmlDocument ToXml()
        {
            var serializer = new XmlSerializer(this.GetType());
            var memoryStream = new MemoryStream();
            var streamWriter = new StreamWriter(memoryStream);

            serializer.Serialize(streamWriter, this);

            // The stream is rewound so that Load reads the serialized document from its start.
            memoryStream.Position = 0;

            var streamReader = new StreamReader(memoryStream);

            var result = new XmlDocument();
            result.Load(streamReader);
            return result;
        }

        public static MohTransfer DeserializeFromFile(string filename)
        {
            try
            {
                // The file is opened as text, but its underlying stream is passed on, and
                // DeserializeFromStream closes it.
                MohTransfer result = DeserializeFromStream(File.OpenText(filename).BaseStream);
                return result;
            }
            catch (ArcException)
            {
                // An ArcException is rethrown unchanged so that it is not wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                throw new ArcException("Deserialize error:" + ex.Message, ex);
            }
        }

        public static MohTransfer DeserializeFromStream(Stream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(MohTransfer));
                var result = serializer.Deserialize(stream) as MohTransfer;

                if (result != null && result.Carriers != null)
                {
                    // RefreshBoxQuantity recurses through each carrier tree, setting BoxQuantity
                    // at every level.
                    result.Carriers.ForEach(carrier => carrier.RefreshBoxQuantity());
                }   
                
                // The stream is closed on both success and failure, so callers cannot reuse it.
                stream.Close();
                return result;
            }
            catch (Exception ex)
            {
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                    catch (Exception)
                    {
                        // If closing fails too, a plain Exception is thrown instead, carrying the
                        // original failure as its inner exception.
                        throw new Exception("Deserialize Close error:" + ex.Message, ex);
                    }
                }
                // XmlSerializer commonly reports content errors as an InvalidOperationException
                // whose inner exception holds the detail, so the inner message is used when
                // present.
                if (ex.InnerException == null)
                { throw new ArcException("Deserialize error:" + ex.Message, ex); }
                else { throw new ArcException("Deserialize error: " + ex.InnerException.Message, ex); }
            }
        }
    }
}
