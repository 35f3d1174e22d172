using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Type that represents an error returned by the SkyDrive API.
    /// </summary>
    [DataContract, Serializable]
    public class Error
    {
        /// <summary>
        /// Gets an error code, e.g. "invalid_request"
        /// </summary>
        [DataMember(Name = "code")]
        public String Code { get; set; }
        /// <summary>
        /// Gets an message describing the error.
        /// </summary>
        [DataMember(Name = "message")]
        public String Message { get; set; }
    }
}
