/*
 * Data contract giving a folder's child count, null when not sent.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Folder : OneDriveResource
	{
		[DataMember(Name = "childCount")]
		public int? ChildCount { get; set; }
	}
}
