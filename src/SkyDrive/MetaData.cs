/*
 * Extends Video with a nullable count member and is sealed, so no type can derive from it further.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public sealed class MetaData : Video
    {
        [DataMember(Name = "count")]
        public int? Count { get; set; }
    }
}
