/*
 * Holds two independent kinds of request data: ordered name-value pairs, rendered as a URL-encoded
 * string by Text, and multipart parts, rendered as a body by Stream. The pairs keep the order in
 * which each name was first set, and setting an existing name replaces its value in place. Each
 * part stores its finished header block as the key and either a string or a stream as the value.
 * Stream frames every part with the boundary that is fixed when the instance is created, so
 * ContentType must come from the same instance as the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuariBex.Base
{
    /// <summary>
    /// Name - value pairs sent to a service, in the order they were first set.
    /// </summary>
    public class RequestParameters
    {
        /// <summary>
        /// A list rather than a dictionary, so Text emits pairs in first-set order; lookups scan it
        /// linearly.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

        public string this[string strName]
        {
            get
            {
                // Reading a name that was never set yields null rather than throwing.
                foreach (var pair in _values)
                    if (pair.Key == strName)
                        return pair.Value;
                return null;
            }
            set
            {
                // Replacing keeps the pair's original position: setting "a", then "b", then "a"
                // again still renders "a" first.
                int nIndex = _values.FindIndex(x => x.Key == strName);
                if (nIndex < 0)
                    _values.Add(new KeyValuePair<string, string>(strName, value));
                else
                    _values[nIndex] = new KeyValuePair<string, string>(strName, value);
            }
        }

        /// <summary>
        /// The pairs as an application/x-www-form-urlencoded string, for a query or a form body.
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (var pair in _values)
                {
                    if (builder.Length > 0)
                        builder.Append('&');
                    // A null value renders as an empty value, so the pairs ("a","1") and
                    // ("b",null) give "a=1&b=".
                    builder.Append(CloudBase.UrlEncode3986(pair.Key)).Append('=').Append(CloudBase.UrlEncode3986(pair.Value ?? ""));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Each key is a part's complete header text, ending in the blank line; each value is
        /// either a string or a Stream.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> _parts = new List<KeyValuePair<string, object>>();
        /// <summary>
        /// The boundary is random per instance; the "N" format gives 32 hex digits with no dashes.
        /// </summary>
        private readonly string _boundary = "----QuariBex" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// Adds a text part to the multipart/form-data body.
        /// </summary>
        public void AddString(string strName, string strValue)
        {
            _parts.Add(new KeyValuePair<string, object>("Content-Disposition: form-data; name=\"" + strName + "\"\r\n\r\n", strValue ?? ""));
        }

        /// <summary>
        /// Adds a file part to the multipart/form-data body; the stream is read from its start when
        /// Stream is built.
        /// </summary>
        public void AddStream(string strName, string strFileName, Stream stream, string strContentType, string strContentTransferEncoding, string strCharset, bool fLeaveOpen = false)
        {
            // Only the file-name portion of strFileName goes into the header, and an empty or null
            // content type falls back to application/octet-stream.
            _parts.Add(new KeyValuePair<string, object>("Content-Disposition: form-data; name=\"" + strName + "\"; filename=\"" + Path.GetFileName(strFileName) +
                "\"\r\nContent-Type: " + (string.IsNullOrEmpty(strContentType) ? "application/octet-stream" : strContentType) + "\r\n\r\n", stream));
        }

        public string Boundary { get { return _boundary; } }

        public string ContentType { get { return "multipart/form-data; boundary=" + _boundary; } }

        /// <summary>
        /// The multipart/form-data body of the parts added so far.
        /// </summary>
        public Stream Stream
        {
            get
            {
                // Each read builds a new in-memory body by copying the stored streams, so those
                // streams must still be readable when this getter runs.
                MemoryStream body = new MemoryStream();
                foreach (var part in _parts)
                {
                    Write(body, "--" + _boundary + "\r\n" + part.Key);
                    Stream partStream = part.Value as Stream;
                    if (partStream == null)
                        Write(body, (string)part.Value);
                    else
                    {
                        // Seekable streams are rewound so that repeated reads give the same body;
                        // a non-seekable stream is copied from its current position, so a second
                        // read gets only what is left.
                        if (partStream.CanSeek)
                            partStream.Position = 0;
                        partStream.CopyTo(body);
                    }
                    Write(body, "\r\n");
                }
                // The closing delimiter has a trailing "--" to end the multipart body.
                Write(body, "--" + _boundary + "--\r\n");
                // The body is rewound so the caller reads it from the first byte.
                body.Position = 0;
                return body;
            }
        }

        private static void Write(Stream stream, string strText)
        {
            // Header text and string values are all written as UTF-8.
            byte[] data = Encoding.UTF8.GetBytes(strText);
            stream.Write(data, 0, data.Length);
        }
    }
}
