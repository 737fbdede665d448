// Stand-in written for this project for the outside CompactFormatter library, which NuGet does not
// serve. It is own code with its own binary format (not the original library's): it offers only the
// members the engine calls and serializes whole graphs of [Serializable] objects field by field, as
// described in ObjectGraph.cs.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace CompactFormatter
{
    /// <summary>
    /// Writes one object graph to a stream and reads one back, starting at the stream's current
    /// position and reading no further than the graph's last byte, so a stream may hold several
    /// graphs one after the other.
    /// </summary>
    public class CompactFormatter
    {
        // "CFS" and the format version.
        private static readonly byte[] Header = { 0x43, 0x46, 0x53, 0x01 };

        public CompactFormatter()
        {
        }

        /// <summary>
        /// Writes the graph rooted at obj (which may be null). Throws SerializationException when
        /// the graph holds an object whose type is not [Serializable].
        /// </summary>
        public void Serialize(Stream stream, object obj)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true);
            writer.Write(Header);
            new GraphWriter(writer).Write(obj);
            writer.Flush();
        }

        /// <summary>
        /// Reads one graph. Data that is not of this format, or is cut short, throws
        /// SerializationException.
        /// </summary>
        public object Deserialize(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            try
            {
                BinaryReader reader = new BinaryReader(stream, Encoding.UTF8, true);
                byte[] header = reader.ReadBytes(Header.Length);
                if (header.Length != Header.Length)
                    throw new SerializationException("The stream ends before the CompactFormatter header.");
                for (int i = 0; i < Header.Length; i++)
                    if (header[i] != Header[i])
                        throw new SerializationException("The stream does not hold CompactFormatter data of this version.");
                GraphReader graph = new GraphReader(reader);
                object result = graph.Read();
                graph.Finish();
                return result;
            }
            catch (SerializationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new SerializationException("The stream holds invalid or truncated CompactFormatter data: " + e.Message, e);
            }
        }
    }

    /// <summary>
    /// The name the receiving side of the engine's object link uses; it writes and reads the same
    /// format as CompactFormatter.
    /// </summary>
    public class CompactFormatterPlus : CompactFormatter
    {
        public CompactFormatterPlus()
        {
        }
    }
}
