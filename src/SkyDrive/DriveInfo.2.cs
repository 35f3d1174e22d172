/*
 * Quota and available space as nullable longs, so a missing value stays null instead of reading as
 * zero.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public sealed class DriveInfo
    {
        [DataMember(Name = "quota")]
        public long? Quota { get; set; }

        [DataMember(Name = "available")]
        public long? Available { get; set; }
    }
}
