/*
 * Data contract that carries a deleted marker's state as plain text.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Deleted : OneDriveResource
	{
		[DataMember(Name = "state")]
		public string State { get; set; }
	}
}
