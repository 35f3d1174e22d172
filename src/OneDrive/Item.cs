using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// A file or folder as the service describes it, the base of MetaData. A shared item carries
	/// the original in RemoteItem.
	/// </summary>
	[DataContract]
	[Serializable]
	public class Item : OneDriveResource
	{
		[DataMember(Name = "id")]
		public string ID { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "size")]
		public long? Size { get; set; }

		[DataMember(Name = "fileSystemInfo")]
		public FileSystemInfo FileSystemInfo { get; set; }

		/// <summary>
		/// Present only on a folder.
		/// </summary>
		[DataMember(Name = "folder")]
		public Folder Folder { get; set; }

		/// <summary>
		/// Present only on a file.
		/// </summary>
		[DataMember(Name = "file")]
		public File File { get; set; }

		[DataMember(Name = "remoteItem")]
		public Item RemoteItem { get; set; }
	}
}
