/*
 * Data contract for a media file: MetaData extends Video with the album file count, and
 * MetaDataCollection holds a list of such entries.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Represents a media file in SkyDrive.
    /// </summary>
    [DataContract, Serializable]
    public sealed class MetaData : Video
    {
        /// <summary>
        /// If this object represents an album, this value indicates the number of files within the folder.
        /// </summary>
        [DataMember(Name = "count")]
        public int? Count { get; set; }
    }

    public class MetaDataCollection : SkyDriveCollectionBase<MetaData>
    {
    }
}
