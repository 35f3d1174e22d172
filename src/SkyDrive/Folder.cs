using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Represents a folder in SkyDrive.
    /// </summary>
    [DataContract, Serializable]
    public class Folder : FileObject
    {
        /// <summary>
        /// Gets the number of files in the folder.
        /// </summary>
        [DataMember(Name = "count")]
        public int? Count { get; set; }
    }
}
