using System.IO;
using System.Text;

namespace QuariBex.Base
{
    /// <summary>
    /// This class extends the <see cref="MemoryStream"/> to support Unicode representation of the stream.
    /// </summary>
    public class CloudStringStream : MemoryStream
    {
        /// <summary>
        /// Construct a new stream
        /// </summary>
        public CloudStringStream()
        {
        }

        /// <summary>
        /// Get or set the string data of the stream as a unicode string.
        /// </summary>
        /// <value>The text data of the stream</value>
        public string StringData
        {
            // Decodes the whole buffer as UTF-8, whatever the current Position is.
            get { return Encoding.UTF8.GetString(ToArray()); }
            set
            {
                if (value == null)
                {
                    // Null empties the stream, which also leaves Position at 0.
                    SetLength(0);
                    return;
                }
                var encoding = new UTF8Encoding();
                byte[] abBuff = encoding.GetBytes(value);
                SetLength(0);
                Write(abBuff, 0, abBuff.Length);
                // Rewinds so the text can be read straight away without seeking.
                Position = 0;
            }
        }

    }

}
