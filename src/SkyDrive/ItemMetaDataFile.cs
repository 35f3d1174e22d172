/*
 * Data contract exposing an item's "hashes" object as an ItemMetaDataHashes value.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ItemMetaDataFile
    {
        [DataMember(Name = "hashes")]
        public ItemMetaDataHashes Hashes { get; set; }
    }
}
