/*
 * Data contract carrying a file's CRC32 and SHA-1 hashes as text.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Hashes : OneDriveResource
	{
		[DataMember(Name = "crc32Hash")]
		public string Crc32Hash { get; set; }

		[DataMember(Name = "sha1Hash")]
		public string Sha1Hash { get; set; }
	}
}
