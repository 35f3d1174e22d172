using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Item returned by the last chunk of a resumable upload: its id and the drive it lies in.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ItemMetaData
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "parentReference")]
        public ItemMetaDataParentReference ParentReference { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ItemMetaDataParentReference
    {
        [DataMember(Name = "driveId")]
        public string DriveId { get; set; }
    }
}
