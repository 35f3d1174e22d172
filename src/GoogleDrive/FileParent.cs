using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// A reference to a parent folder of a Drive file.
	/// </summary>
	[Serializable]
	[DataContract]
	public class FileParent
	{
		[DataMember(Name = "id")]
		public string ID { get; set; }

		[DataMember(Name = "kind")]
		public string Kind { get; set; }

		[DataMember(Name = "isRoot")]
		public bool? IsRoot { get; set; }
	}

	public class FileParentCollection : List<FileParent>
	{
	}
}
