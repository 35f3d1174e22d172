using System.IO;

namespace QuariBex.Base
{
    /// <summary>
    /// A structure that defines a request to an HTTP resource
    /// </summary>
    public sealed class HttpRequestContext
    {
        /// <summary>
        /// Get or set the HTTP method type: GET, POST, PUT, MERGE, DELETE, HEAD etc.
        /// </summary>
        /// <value>A string that represents the HTTP method.</value>
        public string Method { get; set; }

        /// <summary>
        /// Get or set the complete URL
        /// </summary>
        /// <value>URL to a HTTP resource</value>
        public string Url { get; set; }

        /// <summary>
        /// Get or set the input stream to send with the request data
        /// </summary>
        /// <value>A <see cref="Stream"/> that contains the POST data</value>
        public Stream RequestStream { get; set; }

        /// <summary>
        /// Get or set the stream to receive the response data
        /// </summary>
        /// <value>A <see cref="Stream"/> that contains the response from the server</value>
        public Stream ResponseStream { get; set; }

        /// <summary>
        /// Get or set the HTTP request information
        /// </summary>
        /// <value></value>
        public HttpRequestInfo RequestInfo { get; set; }
    }
}
