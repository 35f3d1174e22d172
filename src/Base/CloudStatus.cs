/*
 * Holds a protocol name, its version and an HTTP status code, as parsed from a status string.
 */
using System.Net;

namespace QuariBex.Base
{
    public class CloudStatus
    {
        public string Protocol { get; set; }
        public string ProtocolVersion { get; set; }
        public HttpStatusCode StatusCode { get; set; }
    }
}
