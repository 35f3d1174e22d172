/*
 * Data contract for a video's bitrate, duration and pixel size, each nullable, so an absent member
 * stays null.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Video : OneDriveResource
	{
		[DataMember(Name = "bitrate")]
		public int? Bitrate { get; set; }

		[DataMember(Name = "duration")]
		public long? Duration { get; set; }

		[DataMember(Name = "height")]
		public int? Height { get; set; }

		[DataMember(Name = "width")]
		public int? Width { get; set; }
	}
}
