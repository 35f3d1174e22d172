using System;
using System.Runtime.Serialization;

using QuariBex.Base;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents an HiDrive error response.
    /// 
    /// Revision:  1.2.4.6
    ///  - Updated to new error response.
    /// 
    /// Revision:  1.2.4.5
    ///  - Created from HiDrive
    /// </summary>
    [Serializable]
    [DataContract]
    public class ErrorResponse
    {
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        [DataMember(Name = "code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        [DataMember(Name = "msg")]
        public string Message { get; set; }
    }
}
