using System;
using System.Collections.Specialized;
using QuariBex.Common;

namespace QuariBex.Base
{
    /// <summary>
    /// A structure that defines an HTTP request.
    /// </summary>
    public class HttpRequestInfo
    {
        /// <summary>
        /// Responses default to XML; callers that expect JSON must set Accept.
        /// </summary>
        private string _accept = "text/xml";

        private string _acceptEncoding = "text";

        /// <summary>
        /// Redirects are followed unless a caller turns this off.
        /// </summary>
        private bool _allowAutoRedirect = true;

        /// <summary>
        /// Headers and scopes start as empty collections, so callers can add to them without a null
        /// check.
        /// </summary>
        private NameValueCollection _headers = new NameValueCollection();

          private StringList _activeScopes = new StringList();

        /// <summary>
        /// Holds the enum's default value until it is set.
        /// </summary>
        private AuthenticationRequired _authenticationRequired;

        /// <summary>
        /// Get or set additional headers to be sent to the server
        /// </summary>
        /// <value>The headers to add to the HTTP request</value>
        public NameValueCollection Headers
        {
            // The setter replaces the whole collection, and headers added earlier are lost.
            get { return _headers; }
            set { _headers = value; }
        }

        /// <summary>
        /// Get or set a list of strings that identify the scopes of operation (Font - Google).
        /// This is required for Cloud providers that uses OAuth to sign requests.
        /// </summary>
        /// <value>A list of supported scopes that is enabled at the time of the signature</value>
        /// <remarks>
        /// Google APIs use strings, rather then numbers to indicate the scope of the requested operations. Various scopes can be requested at the 
        /// same time. This is done by specifying multiple strings separated by spaces using the scope query parameter.
        /// </remarks>
        public StringList ActiveScopes
        {
            // The setter replaces the list; scopes added earlier are dropped.
            get { return _activeScopes; }
            set { _activeScopes = value; }
        }

        /// <summary>
        /// Get or set the URL for the signature to compute. Mandatory for some cloud providers (Amazon S3, WindowsAzure etc.)
        /// </summary>
        /// <value>The URL for the signature</value>
        public string SignatureUrl { get; set; }

        /// <summary>
        /// Indicates if this is a multipart request with more then 1 BOUNDARY
        /// </summary>
        public bool ContainsMultipartRequest { get; set; }

        /// <summary>
        /// Indicates if to include the HTTP Authentication header in the request
        /// </summary>
        /// <value><see langword="true"/> if to include the HTTP authorization header <see langword="false"/> if not</value>
        public bool DontSendAuthorization { get; set; }

        /// <summary>
        /// Get or set a value that indicates if to ignore errors while processing the HTTP response
        /// </summary>
        /// <value>
        /// <see langword="true" /> to ignore all error messages from server.  <see langword="false" /> via <see cref="CloudWebException"/> if an error is detected.
        /// </value>
        public bool IgnoreErrors { get; set; }

        /// <summary>
        /// Get or set a value of the MIME type of the content being sent to the server
        /// </summary>
        /// <value>The MIME type of the content that is uploaded. For most cloud providers, this is automatically set to "application/x-www-form-urlencoded" or "text/xml"</value>
        public string ContentType { get; set; }

        /// <summary>
        /// Get or a value that sets the query parameters that is included in the POST data
        /// </summary>
        /// <value>Name - value pairs to send to the cloud service</value>
        public RequestParameters ContentRequestParameters { get; set; }

        /// <summary>
        /// Get or a value that sets the query parameters that is included in the headers for authentication (Google, OAuth etc.)
        /// </summary>
        /// <value>Name - value pairs to send to the cloud service</value>
        public RequestParameters AuthenticationRequestParameters { get; set; }

        /// <summary>
        /// Get or set a value that indicates the authentication required from the server (basic or OAuth)
        /// </summary>
        /// <value>If OAuthWrap is used, consult with the cloud provider for the type of signature (Basic or OAuth)</value>
        public AuthenticationRequired AuthenticationRequired
        {
            get { return _authenticationRequired; }
            set { _authenticationRequired = value; }
        }

        /// <summary>
        /// Get a set a value indication if to return the Web response as an asynchronous call
        /// </summary>
        public AsyncRequest AsyncCallback { get; set; }

        /// <summary>
        /// Get or set the accepted content type values
        /// </summary>
        /// <value>Values that describe that responses that the client accepts</value>
        /// <remarks>By default this is set to <c>text/xml</c></remarks>
        public string Accept
        {
            get { return _accept; }
            set { _accept = value; }
        }

        /// <summary>
        /// Get or set the encoding format supported
        /// </summary>
        public string AcceptEncoding
        {
            get { return _acceptEncoding; }
            set { _acceptEncoding = value; }
        }

        /// <summary>
        /// Get or set a value that indicates of an automatic redirect is allowed in the case the cloud server returned a redirection response to the client
        /// </summary>
        /// <value><see langword="true"/> if redirection is allowed <see langword="false"/> otherwise</value>
        /// <remarks>Cloud providers may redirect the client if the connection is on the wrong datacenter, cluster or region</remarks>
        public bool AllowAutoRedirect
        {
            get { return _allowAutoRedirect; }
            set { _allowAutoRedirect = value; }
        }
    }
}
