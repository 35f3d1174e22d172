/*
 * Fields shared by every item record and by the short entries inside path and item listings: type,
 * id, etag, name and sequence_id. ItemType maps the type text to the ItemType enum.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Base;

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public class MetaDataBase : BoxDriveResource
	{
		#region Properties

		[DataMember(Name = "type")]
		public string TypeString
		{
			get;
			set;
		}

		public ItemType ItemType
		{
			get
			{
				ItemType type = ItemType.File;
				Enum.TryParse(TypeString, true, out type);
				return type;
			}
			set
			{
				// Writes the lowercase member name, so ItemType.Folder becomes "folder", which the
				// case-insensitive getter reads back.
				TypeString = value.ToString().ToLower();
			}
		}


		[DataMember(Name = "id")]
		public string ID
		{
			get;
			set;
		}

		[DataMember(Name = "etag")]
		public string ETag
		{
			get;
			set;
		}

		[DataMember(Name = "name")]
		public string Name
		{
			get;
			set;
		}

		[DataMember(Name = "sequence_id")]
		public string SequenceID
		{
			get;
			set;
		}

		#endregion Properties
	}
}
