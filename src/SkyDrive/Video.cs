using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// File object of video file. File extension are 'avi', 'mov', 'asf', 'asx', 'wmv', 'wm', 3gp', '3g2', '3gpp', '3gp2', 'mpa', 'm2p', 'mpe', 'mp2', 'mp2v', 'mod', 'mpeg', 'mpg', 'mpv2', 'mts', 'mpv' and 'm2ts'.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Video : Photo
    {
        /// <summary>
        /// The length of the video.
        /// </summary>
        [DataMember(Name = "duration")]
        public double? Duration { get; set; }

        /// <summary>
        /// The bit rate of the video.
        /// </summary>
        [DataMember(Name = "bitrate")]
        public double BitRate { get; set; }
    }
}
