using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using QuariBex.Base;
using QuariBex.Common;


namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Sharing information for a file or folder on SkyDrive.
    /// </summary>
    [DataContract, Serializable]
    public sealed class AlbumShareInfo : SkyDriveResource
    {
        /// <summary>
        /// Gets the access level that is shared. Can be `custom` (private), `details` (can read info), `view` (can read and download) or `duplicate`.
        /// </summary>
        [DataMember(Name = "access")]
        public String Access { get; set; }
    }
}
