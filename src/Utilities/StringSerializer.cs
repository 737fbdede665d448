/*
 * Round-trips objects through XmlSerializer text. Serializing writes into a memory stream and
 * reads it back as a string, and deserializing writes the string into a stream and parses it as
 * the given type.
 */
using System;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine.Utilities
{
    /// <summary>
    /// Serializes objects to and from XML strings
    /// </summary>
    public class StringSerializer
    {
        public static string SerializeToXML(object obj)
        {
            // The serializer is built from the runtime type, so a null object throws here.
            System.Xml.Serialization.XmlSerializer szer = new System.Xml.Serialization.XmlSerializer(obj.GetType());
            System.IO.MemoryStream mems = new System.IO.MemoryStream();
            szer.Serialize(mems, obj);
            mems.Flush();
            mems.Seek(0, System.IO.SeekOrigin.Begin);
            System.IO.StreamReader rdrs = new System.IO.StreamReader(mems);
            return rdrs.ReadToEnd();
        }

        public static object DeserializeFromXML(string data, Type type)
        {
            System.Xml.Serialization.XmlSerializer szer = new System.Xml.Serialization.XmlSerializer(type);
            System.IO.MemoryStream mems = new System.IO.MemoryStream();
            System.IO.StreamWriter wrts = new System.IO.StreamWriter(mems);
            wrts.Write(data);
            // Both the flush and the rewind are needed; otherwise the serializer would miss
            // buffered text or start reading at the end of the stream.
            wrts.Flush();
            mems.Seek(0, System.IO.SeekOrigin.Begin);
            try
            {
                return szer.Deserialize(mems);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
