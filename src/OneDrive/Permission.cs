using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// What the service answers for a sharing link it created: the permission and its link.
	/// </summary>
	[DataContract]
	[Serializable]
	public sealed class Permission : OneDriveResource
	{
		[DataMember(Name = "id")]
		public string ID { get; set; }

		[DataMember(Name = "link")]
		public SharingLink Link { get; set; }
	}
}
