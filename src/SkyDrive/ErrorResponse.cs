/*
 * Wraps the Error object found under the "error" key of an error reply.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [DataContract, Serializable]
    public class ErrorResponse
    {
        [DataMember(Name = "error")]
        public Error Error { get; set; }
    }
}
