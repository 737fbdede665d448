/*
 * Models the root transfer document: sender, receiver, action, document details and a list of
 * top-level carriers, serialized as a transfer element. ToXml writes it through a memory stream
 * into an XmlDocument. The two deserialize methods read it back, run RefreshBoxQuantity on each
 * top-level carrier tree, and wrap failures in ArcException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.BusinessObjects.TracelinkApi
{
    [XmlRoot("transfer")]
    public class MohTransfer
    {
        public MohTransfer()
        {
        }

        /// <summary>
        /// Because this is a public field, XmlSerializer emits it as an attribute in the XML Schema
        /// instance namespace.
        /// </summary>
        [XmlAttribute(AttributeName = "noNamespaceSchemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string noNamespaceSchemaLocation = "its.gov.tr/packageTransfer.xsd";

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

        [XmlElement("carrier", typeof(MohCarrier))]
        public List<MohCarrier> Carriers { get; set; }

        public XmlDocument ToXml()
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            serializer.Serialize(writer, this);

            // The stream is rewound so that Load reads the whole document written above.
            stream.Position = 0;
            StreamReader reader = new StreamReader(stream);
            XmlDocument resultXmlDoc = new XmlDocument();
            resultXmlDoc.Load(reader);
            return resultXmlDoc;
        }

        public static MohTransfer DeserializeFromFile(string filename)
        {
            try
            {
                // DeserializeFromStream closes the stream it receives, whether it succeeds or
                // fails.
                MohTransfer asn = DeserializeFromStream(File.OpenText(filename).BaseStream);
                return asn;
            }
            catch(ArcException)
            {
                // An ArcException that is already wrapped is rethrown unchanged so its message is
                // not prefixed twice.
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
                var asn = new XmlSerializer(typeof(MohTransfer)).Deserialize(stream) as MohTransfer;

                // Box quantities are not part of the XML, so they are computed after loading. Each
                // top-level carrier's call recurses through its whole tree.
                if (asn != null && asn.Carriers != null)
                    asn.Carriers.ForEach(carrier => carrier.RefreshBoxQuantity());

                stream.Close();

                return asn;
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
                        // If closing fails, a plain Exception is thrown in place of the
                        // ArcException below.
                        throw new Exception("Deserialize Close error:" + ex.Message, ex);
                    }
                }
                // XmlSerializer reports failures, such as an invalid carrierLabel, as an
                // InvalidOperationException with the real cause as the inner exception. That inner
                // message is therefore preferred.
                if (ex.InnerException != null)
                    throw new ArcException("Deserialize error: " + ex.InnerException.Message, ex);
                else
                    throw new ArcException("Deserialize error:" + ex.Message, ex);
            }
        }
    }
}
