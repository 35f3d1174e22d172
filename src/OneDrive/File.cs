using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// The file facet; only its presence is read, to tell a file from a folder.
	/// </summary>
	[DataContract]
	[Serializable]
	public sealed class File : OneDriveResource
	{
	}
}
