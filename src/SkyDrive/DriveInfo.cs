using System;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// The disk quota information for the person's SkyDrive.
    /// </summary>
    [DataContract, Serializable]
    public sealed class DriveInfo
    {
        /// <summary>
        /// Gets the total amount of space available to the person.
        /// </summary>
        [DataMember(Name = "quota")]
        public long? Quota { get; set; }
        /// <summary>
        /// Gets the amount of free space available to the person.
        /// </summary>
        [DataMember(Name = "available")]
        public long? Available { get; set; }
    }
}
