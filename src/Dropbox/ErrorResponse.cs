/*
 * Data contract for an error body from the service, reading only its error_summary field into
 * Message.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.Dropbox
{
    [Serializable]
    [DataContract]
    public class ErrorResponse
    {
        [DataMember(Name = "error_summary")]
        public string Message { get; set; }
    }
}
