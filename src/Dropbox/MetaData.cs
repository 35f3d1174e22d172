/*
 * Data contract for a file or folder metadata record, mapping the service's JSON field names to
 * properties. Timestamps stay as strings and are parsed by DropboxItem. The nullable Size and
 * HasExplicitSharedMembers stay null when their fields are absent.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.Dropbox
{

    [Serializable]
    [DataContract]
    public class MetaData : DropboxResource
    {
        /// <summary>
        /// Holds the entry kind; DropboxItem treats only "folder" as a folder.
        /// </summary>
        [DataMember(Name = ".tag")]
        public string Type { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "id")]
        public string ID { get; set; }
        [DataMember(Name = "client_modified")]
        public string ClientModified { get; set; }
        [DataMember(Name = "server_modified")]
        public string ServerModified { get; set; }
        [DataMember(Name = "rev")]
        public string Revision { get; set; }
        [DataMember(Name = "size")]
        public long? Size { get; set; }
        [DataMember(Name = "path_lower")]
        public string PathLower { get; set; }
        [DataMember(Name = "path_display")]
        public string PathDisplay { get; set; }
        [DataMember(Name = "has_explicit_shared_members")]
        public bool? HasExplicitSharedMembers { get; set; }
    }
}
