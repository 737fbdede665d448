using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using CompactFormatter;

namespace EVTAVAN.ARC.Engine.Utilities
{
    /// <summary>
    /// This class offers some utility methods for cloning objects
    /// </summary>
    public class ObjectCloner
    {
        /// <summary>
        /// This method clones the specified object returning its deep clone.
        /// </summary>
        /// <param name="obj">The object to be cloned</param>
        /// <returns>The cloned object</returns>
        public static object Clone(object obj)
        {
            // Null is returned when serializing or deserializing fails, including for types the
            // formatter cannot handle, so callers must check for it.
            object cloned = null;
            MemoryStream ms = new MemoryStream();
            CompactFormatter.CompactFormatter formatter = new CompactFormatter.CompactFormatter();
            try
            {
                formatter.Serialize(ms, obj);
                // The stream is rewound so that Deserialize reads from the start.
                ms.Seek(0, SeekOrigin.Begin);
                formatter = new CompactFormatter.CompactFormatter();
                cloned = formatter.Deserialize(ms);
            }
            catch { }
            
            return cloned;
        }
    }
}
