/*
 * Describes a stored file entry: its identity, owner, parent, size, upload and view links, sharing
 * and timestamps. Numeric and boolean members are nullable, so a field missing from the data stays
 * null rather than becoming zero or false. Folder extends it with a count, so one contract serves
 * both kinds of entry.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class FileObject : SkyDriveResource
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "from")]
        public UserBase From { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "parent_id")]
        public string ParentId { get; set; }

        /// <summary>
        /// Null means the size member was not present in the data. It does not mean the file is
        /// empty.
        /// </summary>
        [DataMember(Name = "size")]
        public long? Size { get; set; }

        [DataMember(Name = "upload_location")]
        public string UploadLocation { get; set; }

        [DataMember(Name = "comments_count")]
        public int? CommentsCount { get; set; }

        [DataMember(Name = "comments_enabled")]
        public bool? CommentsEnabled { get; set; }

        [DataMember(Name = "is_embeddable")]
        public bool? IsEmbeddable { get; set; }

        [DataMember(Name = "source")]
        public string Source { get; set; }

        [DataMember(Name = "link")]
        public string Link { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Sharing is reduced to the single access string of AlbumShareInfo.
        /// </summary>
        [DataMember(Name = "shared_with")]
        public AlbumShareInfo SharedWith { get; set; }

        /// <summary>
        /// All three timestamps are kept as the raw strings received, and nothing in this class
        /// parses them into DateTime values.
        /// </summary>
        [DataMember(Name = "created_time")]
        public string CreatedDateTime { get; set; }

        [DataMember(Name = "updated_time")]
        public string UpdatedDateTime { get; set; }

        [DataMember(Name = "client_updated_time")]
        public string ClientUpdateTime { get; set; }

        [DataMember(Name = "sort_by")]
        public string SortBy { get; set; }
    }
}
