/*
 * Data contract giving a package's type as unparsed text.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Package : OneDriveResource
	{
		[DataMember(Name = "type")]
		public string Type { get; set; }
	}
}
