using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// The geographic position of a media file location.
    /// </summary>
    public class Location
    {
        /// <summary>
        /// Gets the latitude of the media file location.
        /// </summary>
        [DataMember(Name = "latitude")]
        public double? Latitude { get; set; }
        /// <summary>
        /// Gets the longitude of the media file location.
        /// </summary>
        [DataMember(Name = "longitude")]
        public double? Longitude { get; set; }
        /// <summary>
        /// Gets the altitude of the media file location.
        /// </summary>
        [DataMember(Name = "altitude")]
        public double? Altitude { get; set; }
    }
}
