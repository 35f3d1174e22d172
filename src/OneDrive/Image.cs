/*
 * Data contract for an image's pixel width and height, each nullable.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Image : OneDriveResource
	{
		[DataMember(Name = "width")]
		public int? Width { get; set; }

		[DataMember(Name = "height")]
		public int? Height { get; set; }
	}
}
