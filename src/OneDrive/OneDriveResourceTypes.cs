/*
 * Data-contract records for who an identity is: Identity holds an ID, display name and thumbnails,
 * and IdentitySet groups the user, application, device and organization identities. The DataMember
 * names give the JSON field names that are mapped.
 */
using System;
using System.Runtime.Serialization;

using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.OneDrive
{
    [Serializable,DataContract]
    public sealed class Identity : OneDriveResource
    {
        [DataMember(Name="id")]
        public string ID { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "thumbnails")]
        public ThumbnailSet Thumbnails { get; set; }
    }

    [Serializable, DataContract]
    public sealed class IdentitySet : OneDriveResource
    {
        [DataMember(Name = "user")]
        public Identity User { get; set; }

        [DataMember(Name = "application")]
        public Identity Application { get; set; }

        [DataMember(Name = "device")]
        public Identity Device { get; set; }

        [DataMember(Name = "organization")]
        public Identity Organization { get; set; }
    }
}
