/*
 * Data contract carrying CRC32 and SHA-1 hash strings exactly as received; nothing here computes
 * or compares them.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ItemMetaDataHashes
    {
        [DataMember(Name = "crc32Hash")]
        public string Crc32Hash { get; set; }

        [DataMember(Name = "sha1Hash")]
        public string Sha1Hash { get; set; }
    }
}
