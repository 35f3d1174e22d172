/*
 * Extends Item with a nullable count member.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class MetaData : Item
	{
		[DataMember(Name = "count")]
		public int? Count { get; set; }
	}
}
