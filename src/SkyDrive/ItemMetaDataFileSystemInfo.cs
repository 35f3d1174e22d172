/*
 * Data contract for created and last-modified times, kept as raw strings with no date parsing or
 * checking.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ItemMetaDataFileSystemInfo
    {
        [DataMember(Name = "createdDateTime")]
        public string CreatedDateTime { get; set; }

        [DataMember(Name = "lastModifiedDateTime")]
        public string LastModifiedDateTime { get; set; }
    }
}
