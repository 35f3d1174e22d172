/*
 * Holds the access value of a sharing description as a raw string that is not parsed.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public sealed class AlbumShareInfo : SkyDriveResource
    {
        [DataMember(Name = "access")]
        public string Access { get; set; }
    }
}
