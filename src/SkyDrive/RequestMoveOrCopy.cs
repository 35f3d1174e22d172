using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Metadata of resource of moving or copying.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RequestMoveOrCopy : SkyDriveResource
    {
        /// <summary>
        /// Id of destination folder.
        /// </summary>
        [DataMember(Name = "destination")]
        public string Destination { get; set; }
    }
}
