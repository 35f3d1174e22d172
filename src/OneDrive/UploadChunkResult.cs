using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// The reply to a chunk the service accepted while it still waits for more bytes.
	/// </summary>
	[DataContract]
	[Serializable]
	public sealed class UploadChunkResult : OneDriveResource
	{
		/// <summary>
		/// Byte ranges such as "1048576-"; the upload goes on from the start of the first one.
		/// </summary>
		[DataMember(Name = "nextExpectedRanges")]
		public string[] NextExpectedRanges { get; set; }
	}
}
