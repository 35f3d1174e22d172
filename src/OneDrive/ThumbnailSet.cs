using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// The thumbnails of an identity; no member of it is read.
	/// </summary>
	[DataContract]
	[Serializable]
	public sealed class ThumbnailSet : OneDriveResource
	{
	}
}
