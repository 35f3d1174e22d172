/*
 * Data contract for a geographic position; each coordinate is nullable, so a partial position can
 * be held.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Location : OneDriveResource
	{
		[DataMember(Name = "altitude")]
		public double? Altitude { get; set; }

		[DataMember(Name = "latitude")]
		public double? Latitude { get; set; }

		[DataMember(Name = "longitude")]
		public double? Longitude { get; set; }
	}
}
