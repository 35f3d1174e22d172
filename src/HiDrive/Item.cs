using System;
using System.Runtime.Serialization;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// A file or folder as described by HiDrive, the base of MetaData.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Item : HiDriveResource
    {
        /// <summary>
        /// Gets or sets the ID of the item.
        /// </summary>
        [DataMember(Name = "id")]
        public string ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the type of the item, "dir" for a folder.
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the size of the item in bytes.
        /// </summary>
        [DataMember(Name = "size")]
        public long? Size { get; set; }

        /// <summary>
        /// Gets or sets the creation time in Unix seconds.
        /// </summary>
        [DataMember(Name = "ctime")]
        public long CreatedDateTime { get; set; }

        /// <summary>
        /// Gets or sets the last modification time in Unix seconds.
        /// </summary>
        [DataMember(Name = "mtime")]
        public long LastModifiedDateTime { get; set; }
    }
}
