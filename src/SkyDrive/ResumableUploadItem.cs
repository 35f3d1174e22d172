using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Meta data of resource file to upload.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResumableUploadItem : SkyDriveResource
    {
        /// <summary>
        /// Json of item.
        /// </summary>
        [DataMember(Name = "item")]
        public string Item { get; set; }
    }
}
