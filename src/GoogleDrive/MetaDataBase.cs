using System;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// The fields of a Drive file resource that a request names: its ID, title and parents.
	/// </summary>
	[Serializable]
	[DataContract]
	public class MetaDataBase
	{
		[DataMember(Name = "id")]
		public string ID { get; set; }

		[DataMember(Name = "title")]
		public string Title { get; set; }

		[DataMember(Name = "parents")]
		public FileParentCollection FileParents { get; set; }
	}
}
