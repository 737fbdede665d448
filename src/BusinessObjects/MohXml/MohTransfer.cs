/*
 * Maps a transfer document, with its source and destination GLNs, action, document data and
 * carriers, to and from XML through XmlSerializer. ToXml serializes the object into a memory
 * stream and reloads it as an XmlDocument. DeserializeFromFile opens the file and hands its stream
 * to DeserializeFromStream, which refreshes each carrier's box quantity, closes the stream and
 * reports failures as ArcException.
 */
using EVTAVAN.ARC.Engine.BusinessObjects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using EVTAVAN.ARC.Engine.BusinessObjects.MohXml;

namespace EVTAVAN.ARC.Engine.BusinessObjects.MohXml
{
    [XmlRoot("transfer")]
    public class MohTransfer
    {
        public MohTransfer()
        {
        }

        /// <summary>
        /// Written as the xsi:noNamespaceSchemaLocation attribute on the root element, naming the
        /// schema the document follows.
        /// </summary>
        [XmlAttribute(AttributeName = "noNamespaceSchemaLocation", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string noNamespaceSchemaLocation = "its.gov.tr/packageTransfer.xsd";


        [XmlElement("sourceGLN")]
        public string SourceGLN { get; set; }

        [XmlElement("destinationGLN")]
        public string DestinationGLN { get; set; }

        [XmlElement("actionType")]
        public string ActionType { get; set; }

        [XmlElement("shipTo")]
        public string ShipTo { get; set; }

        [XmlElement("documentNumber")]
        public string DocumentNumber { get; set; }

        [XmlElement("documentDate")]
        public string DocumentDate { get; set; }

        [XmlElement("note")]
        public string Note { get; set; }

        /// <summary>
        /// Each carrier child element maps to one MohCarrier; DeserializeFromStream checks this
        /// list for null before using it.
        /// </summary>
        [XmlElement("carrier", typeof(MohCarrier))]
        public List<MohCarrier> Carriers { get; set; }

        public XmlDocument ToXml()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());
            MemoryStream memoryStream = new System.IO.MemoryStream();
            System.IO.StreamWriter writer = new System.IO.StreamWriter(memoryStream);
            xmlSerializer.Serialize(writer, this);

            // Rewinds the stream so the reader loads the XML from its start rather than from where
            // the serializer stopped writing.
            memoryStream.Position = 0;
            System.IO.StreamReader r = new System.IO.StreamReader(memoryStream);
            XmlDocument xmlStatus = new XmlDocument();
            xmlStatus.Load(r);

            return xmlStatus;
        }

        public static MohTransfer DeserializeFromFile(string filename)
        {
            // An ArcException passes through as is so it is not wrapped twice; any other error,
            // such as a missing file, is wrapped in an ArcException.
            try
            {
                MohTransfer temp = DeserializeFromStream(File.OpenText(filename).BaseStream);
                return temp;
            }
            catch (ArcException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ArcException("Deserialize error:" + ex.Message, ex);
            }
        }

        public static MohTransfer DeserializeFromStream(System.IO.Stream stream)
        {
            try
            {

                var serializer = new XmlSerializer(typeof(MohTransfer));
                MohTransfer result = serializer.Deserialize(stream) as MohTransfer;
                // RefreshBoxQuantity runs on every carrier once the whole document is read; a null
                // result or absent carrier list skips this step.
                if (result != null && result.Carriers != null)
                    result.Carriers.ForEach(carrier => carrier.RefreshBoxQuantity());
                // The stream is closed on success as well, so callers cannot read from it
                // afterwards.
                stream.Close();
                return result;
            }
            catch (Exception ex)
            {
                // On failure the stream is also closed; if closing itself throws, a plain
                // Exception carrying the original error replaces the ArcException.
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                    catch (Exception)
                    {
                        throw new Exception("Deserialize Close error:" + ex.Message, ex);
                    }
                }

                // XmlSerializer wraps parse errors in an outer exception, so the inner message,
                // when present, is the more specific one to report.
                if (ex.InnerException != null)
                    throw new ArcException("Deserialize error: " + ex.InnerException.Message, ex);

                throw new ArcException("Deserialize error:" + ex.Message, ex);
            }
        }
    }
}
