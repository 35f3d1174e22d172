using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// The body that creates a folder: its name and an empty folder facet.
	/// </summary>
	[DataContract]
	[Serializable]
	public sealed class CreateFolder : OneDriveResource
	{
		public CreateFolder(string strName)
		{
			Name = strName;
			Folder = new Folder();
		}

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "folder")]
		public Folder Folder { get; set; }
	}
}
