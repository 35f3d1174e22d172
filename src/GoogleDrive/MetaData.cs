/*
 * A data contract for a Drive file or folder that adds content fields to MetaDataBase. Two strings
 * from the service are exposed as typed values: fileSize as a nullable long and mimeType as an
 * ItemType.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Base;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// A Drive file or folder resource.
	/// </summary>
	[Serializable]
	[DataContract]
	public class MetaData : MetaDataBase
	{
		[DataMember(Name = "mimeType")]
		public string MimeType { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "createdDate")]
		public string CreatedDate { get; set; }

		[DataMember(Name = "modifiedDate")]
		public string ModifiedDate { get; set; }

		[DataMember(Name = "downloadUrl")]
		public string DownloadUrl { get; set; }

		[DataMember(Name = "alternateLink")]
		public string AlternateLink { get; set; }

		/// <summary>
		/// The size in bytes, which the service sends as a string.
		/// </summary>
		[DataMember(Name = "fileSize")]
		public string FileSize { get; set; }

		public long? Size
		{
			// A missing or empty fileSize gives null; a non-numeric one makes Convert.ToInt64
			// throw a FormatException.
			get { return String.IsNullOrEmpty(FileSize) ? (long?)null : Convert.ToInt64(FileSize); }
		}

		public ItemType ItemType
		{
			get { return MimeType == "application/vnd.google-apps.folder" ? ItemType.Folder : ItemType.File; }
			// Only Folder sets a MIME type; setting File clears MimeType to null, which discards
			// whatever type was there.
			set { MimeType = value == ItemType.Folder ? "application/vnd.google-apps.folder" : null; }
		}
	}
}
