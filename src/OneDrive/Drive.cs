using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// The reply to a drive request; GetStorageInfo reads its quota.
	/// </summary>
	[DataContract]
	[Serializable]
	public sealed class Drive : OneDriveResource
	{
		[DataMember(Name = "quota")]
		public Quota Quota { get; set; }
	}
}
