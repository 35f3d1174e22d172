using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Share information.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class ShareInfo : SkyDriveResource
    {
        /// <summary>
        /// Link url
        /// </summary>
        [DataMember(Name = "link")]
        public string Link { get; set; }
    }
}
