/*
 * Maps one entry of the Drive change list as a data contract, plus a plain list type to hold many
 * entries. Deleted is nullable, so a reply that omits it leaves null rather than false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// One entry of the Drive change list.
	/// </summary>
	[Serializable]
	[DataContract]
	public class Change
	{
		[DataMember(Name = "id")]
		public string ID { get; set; }

		[DataMember(Name = "fileId")]
		public string FileID { get; set; }

		[DataMember(Name = "deleted")]
		public bool? Deleted { get; set; }

		[DataMember(Name = "file")]
		public MetaData File { get; set; }
	}

	public class ChangeCollection : List<Change>
	{
	}
}
