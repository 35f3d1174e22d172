/*
 * Data contract holding created and modified timestamps as unparsed text; PatchInfo fills it.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class FileSystemInfo : OneDriveResource
	{
		[DataMember(Name = "createdDateTime")]
		public string CreatedDateTime { get; set; }

		[DataMember(Name = "lastModifiedDateTime")]
		public string LastModifiedDateTime { get; set; }
	}
}
