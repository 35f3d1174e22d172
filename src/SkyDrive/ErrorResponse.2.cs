/*
 * Envelope whose error member carries the Error detail of a failed call.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ErrorResponse
    {
        [DataMember(Name = "error")]
        public Error Error { get; set; }
    }
}
