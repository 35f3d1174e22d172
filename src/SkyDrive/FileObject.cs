/*
 * Data contract for a file or folder entry in a cloud-drive JSON reply, and the base class of
 * Folder. Every value comes straight from the JSON key in its DataMember attribute. Numeric and
 * boolean fields are nullable, so a key missing from the reply leaves null rather than 0 or false.
 * The created, updated and client-updated times are kept as the raw strings sent by the service
 * and are not parsed here. Nested objects such as From and SharedWith are read into their own
 * contract types.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <remarks>
    /// http://msdn.microsoft.com/en-us/library/hh243648.aspx#files_and_folders
    /// </remarks>
    [DataContract, Serializable]
    public class FileObject : SkyDriveResource
    {
        /// <summary>
        /// Service identifier of the file or folder, read from the "id" key; ParentId holds the
        /// same kind of value for the containing folder.
        /// </summary>
        [DataMember(Name = "id")]
        public String ID { get; set; }
        /// <summary>
        /// Gets a <see cref="UserBase"/> object containing information about the person who shared the file or folder.
        /// </summary>
        [DataMember(Name = "from")]
        public UserBase From { get; set; }
        /// <summary>
        /// Gets the name of the file or folder.
        /// </summary>
        /// <remarks>
        /// This is the name of the folder or file on the directory. When renaming files or folders, use this property.
        /// </remarks>
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets the description of the file or folder.
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets the ID of the parent folder, if available, e.g.<c>64332599dd8c3eaa!12472</c>.
        /// </summary>
        [DataMember(Name = "parent_id")]
        public string ParentId { get; set; }
        /// <summary>
        /// Gets the size of the file or folder in bytes.
        /// </summary>
        [DataMember(Name = "size")]
        public long? Size { get; set; }
        /// <summary>
        /// Gets the URL where the uploaded file content can be created.
        /// Performing a PUT to the returned URL will cause the property value 'size' to be updated along with the rest of the file data.
        /// Will only be returned for links and albums.
        /// </summary>
        [DataMember(Name = "upload_location")]
        public string UploadLocation { get; set; }
        /// <summary>
        /// Gets the number of comments on the file or folder.
        /// </summary>
        [DataMember(Name = "comments_count")]
        public int? CommentsCount { get; set; }
        /// <summary>
        /// Gets a boolean value indicating if new comments can be added to the file or folder.
        /// </summary>
        [DataMember(Name = "comments_enabled")]
        public bool? CommentsEnabled { get; set; }
        /// <summary>
        /// Gets a boolean value indicating if the file can be embedded in other locations.
        /// </summary>
        /// <remarks>
        /// When a file <c>is_embeddable=false</c>, attempting to embed it using the <c>embed_html</c> property of the photo object will return an empty string.
        /// All other methods of embedding the photo (<c>picture</c>, <c>source</c>, <c>images</c>) will continue to work.
        /// </remarks>
        [DataMember(Name = "is_embeddable")]
        public bool? IsEmbeddable { get; set; }
        /// <summary>
        /// Gets the URL where the file content can be accessed.
        /// </summary>
        /// <remarks>
        /// It is recommended that the URL be requested through the API in order to handle changes to the API over time.
        /// </remarks>
        [DataMember(Name = "source")]
        public string Source { get; set; }
        /// <summary>
        /// Gets the link to the normal-quality picture.
        /// </summary>
        [DataMember(Name = "link")]
        public string Link { get; set; }
        /// <summary>
        /// Raw value of the "type" key, kept as a string and not mapped to an enum here, unlike the
        /// image type in Image.
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; }
        /// <summary>
        /// Contains sharing information for the file or folder.
        /// </summary>
        [DataMember(Name = "shared_with")]
        public AlbumShareInfo SharedWith { get; set; }
        /// <summary>
        /// Gets the time in UTC +0000 by which the file was created.
        /// </summary>
        [DataMember(Name = "created_time")]
        public string CreatedDateTime { get; set; }
        /// <summary>
        /// Gets the time in UTC +0000 by which the file was updated.
        /// </summary>
        [DataMember(Name = "updated_time")]
        public string UpdatedDateTime { get; set; }
        /// <summary>
        /// Gets the time in UTC +0000 by which the file was updated on the client.
        /// </summary>
        [DataMember(Name = "client_updated_time")]
        public string ClientUpdateTime { get; set; }
        /// <summary>
        /// Gets the property used to sort the objects inside a folder, e.g. `name`, `size`, `created_time`, `updated_time`, `client_updated_time` or `user`.
        /// </summary>
        [DataMember(Name = "sort_by")]
        public string SortBy { get; set; }
    }
}
