/*
 * Holds the audio properties of a stored file as a data contract, each property tied to a named
 * serialized member. Text fields are plain strings, and counts, flags and sizes are nullable, so a
 * payload that leaves a member out yields null instead of a zero or false that would look real.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Audio : OneDriveResource
	{
		[DataMember(Name = "album")]
		public string Album { get; set; }

		[DataMember(Name = "albumArtist")]
		public string AlbumArtist { get; set; }

		[DataMember(Name = "artist")]
		public string Artist { get; set; }

		/// <summary>
		/// Nullable so that an absent bitrate stays null and is not read as zero.
		/// </summary>
		[DataMember(Name = "bitrate")]
		public int? Bitrate { get; set; }

		[DataMember(Name = "composers")]
		public string Composers { get; set; }

		[DataMember(Name = "copyright")]
		public string Copyright { get; set; }

		[DataMember(Name = "disc")]
		public int? Disc { get; set; }

		[DataMember(Name = "discCount")]
		public int? DiscCount { get; set; }

		/// <summary>
		/// Held as a 64-bit value, unlike the 32-bit counts in this class.
		/// </summary>
		[DataMember(Name = "duration")]
		public long? Duration { get; set; }

		[DataMember(Name = "genre")]
		public string Genre { get; set; }

		/// <summary>
		/// Both flags are nullable, so null means the payload did not say, not false.
		/// </summary>
		[DataMember(Name = "hasDrm")]
		public bool? HasDrm { get; set; }

		[DataMember(Name = "isVariableBitrate")]
		public bool? IsVariableBitrate { get; set; }

		[DataMember(Name = "title")]
		public string Title { get; set; }

		[DataMember(Name = "track")]
		public int? Track { get; set; }

		[DataMember(Name = "trackCount")]
		public int? TrackCount { get; set; }

		[DataMember(Name = "year")]
		public int? Year { get; set; }
	}
}
