/*
 * The full record of a file or folder as the service sends it, extending the type, id, name and
 * version fields of MetaDataBase. Timestamps stay as ISO 8601 strings, and BoxDriveItem parses the
 * created and modified times, preferring the content_ variants. Nested records reuse MetaDataBase,
 * UserBase, SharedLink, Permissions and this class itself for the parent folder.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using QuariBex.Common;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public class MetaData : MetaDataBase
	{
		#region Properties

		/// <summary>
		/// Raw text that BoxDriveItem uses only when content_created_at is null or empty.
		/// </summary>
		[DataMember(Name = "created_at")]
		public string CreatedAt
		{
			get;
			set;
		}

		[DataMember(Name = "modified_at")]
		public string ModifiedAt
		{
			get;
			set;
		}

		[DataMember(Name = "description")]
		public string Description
		{
			get;
			set;
		}

		/// <summary>
		/// Null when the reply leaves out size, in which case BoxDriveItem.Size reports 0.
		/// </summary>
		[DataMember(Name = "size")]
		public long? Size
		{
			get;
			set;
		}

		/// <summary>
		/// Entries are read as MetaDataBase, so they carry only type, id, etag, name and
		/// sequence_id.
		/// </summary>
		[DataMember(Name = "path_collection")]
		public EntriesCollection<List<MetaDataBase>> PathCollection
		{
			get;
			set;
		}

		[DataMember(Name = "created_by")]
		public UserBase CreatedBy
		{
			get;
			set;
		}

		[DataMember(Name = "modified_by")]
		public UserBase ModifiedBy
		{
			get;
			set;
		}

		[DataMember(Name = "trashed_at")]
		public string TrashedAt
		{
			get;
			set;
		}

		[DataMember(Name = "purged_at")]
		public string PurgedAt
		{
			get;
			set;
		}

		[DataMember(Name = "content_created_at")]
		public string ContentCreatedAt
		{
			get;
			set;
		}

		[DataMember(Name = "content_modified_at")]
		public string ContentModifiedAt
		{
			get;
			set;
		}

		[DataMember(Name = "owned_by")]
		public UserBase OwnedBy
		{
			get;
			set;
		}

		[DataMember(Name = "shared_link")]
		public SharedLink SharedLink
		{
			get;
			set;
		}

		[DataMember(Name = "folder_upload_email")]
		public FolderUploadEmail FolderUploadEmail
		{
			get;
			set;
		}

		/// <summary>
		/// Uses the same record shape as this class, so it can hold its own nested parent if the
		/// reply includes one.
		/// </summary>
		[DataMember(Name = "parent")]
		public MetaData ParentFolder
		{
			get;
			set;
		}

		[DataMember(Name = "item_status")]
		public string ItemStatus
		{
			get;
			set;
		}

		/// <summary>
		/// The folder's children with paging fields. Like the path entries, they carry only the
		/// base fields.
		/// </summary>
		[DataMember(Name = "item_collection")]
		public EntriesCollection<List<MetaDataBase>> ItemCollection
		{
			get;
			set;
		}

		[DataMember(Name = "sync_state")]
		public string SyncStateString
		{
			get;
			set;
		}

		/// <summary>
		/// BoxDrive's static helpers convert this to and from the raw sync_state text.
		/// </summary>
		public SyncState SyncState
		{
			get
			{
				return BoxDrive.StringToSyncState(SyncStateString);
			}
			set
			{
				SyncStateString = BoxDrive.SyncStateToString(value);
			}
		}

		/// <summary>
		/// Kept as raw text, like version_number, comment_count and lock below.
		/// </summary>
		[DataMember(Name = "has_collaborations")]
		public string HasCollaborations
		{
			get;
			set;
		}

		[DataMember(Name = "permissions")]
		public Permissions Permissions
		{
			get;
			set;
		}

		[DataMember(Name = "tags")]
		public StringList Tags
		{
			get;
			set;
		}

		[DataMember(Name = "sha1")]
		public string SHA1
		{
			get;
			set;
		}

		[DataMember(Name = "version_number")]
		public string VersionNumber
		{
			get;
			set;
		}

		[DataMember(Name = "comment_count")]
		public string CommentCount
		{
			get;
			set;
		}

		[DataMember(Name = "lock")]
		public string Lock
		{
			get;
			set;
		}

		#endregion Properties
	}
}
