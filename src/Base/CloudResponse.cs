/*
 * Snapshot of an HTTP response's metadata. The constructor copies headers, content type, content
 * encoding and status from an HttpWebResponse and rewinds the given body stream to its start.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace QuariBex.Base
{
    public class CloudResponse
    {
        private NameValueCollection _headers = new NameValueCollection();

        public CloudResponse(HttpWebResponse httpWebResponse, Stream responseStream)
        {
            Headers = httpWebResponse.Headers;
            ContentType = httpWebResponse.ContentType;
            ContentEncoding = httpWebResponse.Headers["Content-Encoding"];
            StatusCode = httpWebResponse.StatusCode;
            StatusDescription = httpWebResponse.StatusDescription;

            // The stream must support seeking, or setting Position throws.
            responseStream.Position = 0;

            // Only a 302 Found fills RedirectLocation; other redirect codes leave it null.
            if (StatusCode == HttpStatusCode.Found)
            {
                RedirectLocation = httpWebResponse.Headers["Location"];
            }

            ResponseUri = httpWebResponse.ResponseUri;
        }

        public String ContentType { get; set; }

        public String ContentEncoding { get; set; }

        /// <summary>
        /// Status, SubStatusCode, Expires, ExpiresAbsolute and IsRequestBeingRedirected are not set
        /// by the constructor and keep their defaults until assigned.
        /// </summary>
        public String Status { get; set; }

        // HTTP Status
        public HttpStatusCode StatusCode { get; set; }

        public String StatusDescription { get; set; }

        public Int32 SubStatusCode { get; set; }

        public Int32 Expires { get; set; }

        public DateTime ExpiresAbsolute { get; set; }

        public NameValueCollection Headers
        {
            get { return _headers; }
            set { _headers = value; }
        }
        
        public String RedirectLocation { get; set; }

        public bool IsRequestBeingRedirected { get; set; }

        public Uri ResponseUri { get; set; }
    }

    
}
