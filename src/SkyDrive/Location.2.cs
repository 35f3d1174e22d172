/*
 * Geographic position as three nullable doubles, so any coordinate absent from the data stays null
 * rather than zero.
 */
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    public class Location
    {
        [DataMember(Name = "latitude")]
        public double? Latitude { get; set; }

        [DataMember(Name = "longitude")]
        public double? Longitude { get; set; }

        [DataMember(Name = "altitude")]
        public double? Altitude { get; set; }
    }
}
