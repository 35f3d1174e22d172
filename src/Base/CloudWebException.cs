using System;
using System.Net;

namespace QuariBex.Base
{
    /// <summary>
    /// A specialized extension to <c>Exception</c> class for web errors returned
    /// from a web assessible storage service
    /// </summary>
    public class CloudWebException : Exception
    {
        /// <summary>
        /// Initializes a new <typeparamref name="CloudWebException"/> object
        /// </summary>
        /// <param name="statusCode">The status of the web request</param>
        public CloudWebException(HttpStatusCode statusCode) : base(string.Format("Error: {0} ({1})",
            statusCode, (int)statusCode))
        {
            // The message shows the enum name and the number, e.g. NotFound gives "Error: NotFound
            // (404)".
            StatusCode = statusCode;
        }

        /// <summary>
        /// ConstructsInitializes a new <typeparamref name="CloudWebException"/> object
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="strErrorMessage"></param>
        public CloudWebException(HttpStatusCode statusCode, string strErrorMessage) : base(string.Format("Error: {0} ({1})\r\nMessage: {2}",
            statusCode, (int)statusCode, strErrorMessage))
        {
            StatusCode = statusCode;
            ErrorMessage = strErrorMessage;
        }

        /// <summary>
        /// ConstructsInitializes a new <typeparamref name="CloudWebException"/> object
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="strErrorMessage"></param>
        /// <param name="strErrorCode"></param>
        public CloudWebException(HttpStatusCode statusCode, string strErrorMessage, string strErrorCode) : base(string.Format("Error: {0} ({1})\r\nMessage: {2}",
            strErrorCode, (int)statusCode, strErrorMessage))
        {
            // The error code takes the place of the status name, e.g. Conflict with code "X" gives
            // "Error: X (409)". A null code or message is written as empty text.
            StatusCode = statusCode;
            ErrorCode = strErrorCode;
            ErrorMessage = strErrorMessage;
        }

        /// <summary>
        /// Get or set the error code
        /// </summary>
        /// <value>The error code</value>
        /// <remarks>Shows additional information on the returned error. Format varies across cloud storage providers. </remarks>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Get or set the error message
        /// </summary>
        /// <value>The error message</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Get or set the status code
        /// </summary>
        /// <value>The web response status code</value>
        public HttpStatusCode StatusCode { get; set; }
    }
}
