/*
 * Data contract for a special folder's name.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class SpecialFolder : OneDriveResource
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }
	}
}
