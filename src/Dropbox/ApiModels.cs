/*
 * Data contracts for Dropbox API JSON. Each DataMember Name sets the wire field name, so a
 * property can be renamed freely, but changing a Name changes the JSON. Request types take their
 * path or cursor in a constructor, while result types are filled by deserialization. The
 * upload-session types nest: a cursor carries a session ID and a byte offset, and the finish
 * parameter pairs such a cursor with commit info that describes the target file.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.Dropbox
{
	[Serializable]
	[DataContract]
	public class Account : DropboxResource
	{
		[DataMember(Name = "account_id")]
		public string AccountID { get; set; }
		[DataMember(Name = "name")]
		public AccountName Name { get; set; }
		[DataMember(Name = "email")]
		public string Email { get; set; }
	}

	[Serializable]
	[DataContract]
	public class AccountName
	{
		[DataMember(Name = "display_name")]
		public string DisplayName { get; set; }
	}

	[Serializable]
	[DataContract]
	public class SpaceUsage : DropboxResource
	{
		/// <summary>
		/// Used and Allocated are unsigned byte counts, so they cannot hold negative values.
		/// </summary>
		[DataMember(Name = "used")]
		public ulong Used { get; set; }
		[DataMember(Name = "allocation")]
		public SpaceAllocation Allocation { get; set; }
	}

	[Serializable]
	[DataContract]
	public class SpaceAllocation
	{
		[DataMember(Name = "allocated")]
		public ulong Allocated { get; set; }
	}

	[Serializable]
	[DataContract]
	public class DeleteParam : DropboxResource
	{
		[DataMember(Name = "path")]
		public string Path { get; set; }

		public DeleteParam(string strPath)
		{
			Path = strPath;
		}
	}

	[Serializable]
	[DataContract]
	public class ShareParam : DropboxResource
	{
		[DataMember(Name = "path")]
		public string Path { get; set; }

		public ShareParam(string strPath)
		{
			Path = strPath;
		}
	}

	[Serializable]
	[DataContract]
	public class SharedLinkResult : DropboxResource
	{
		[DataMember(Name = "url")]
		public string Url { get; set; }
		/// <summary>
		/// Expires is kept as the raw string from the reply and is not parsed.
		/// </summary>
		[DataMember(Name = "expires")]
		public string Expires { get; set; }
	}

	[Serializable]
	[DataContract]
	public class ListFolderContinueParam : DropboxResource
	{
		[DataMember(Name = "cursor")]
		public string Cursor { get; set; }

		public ListFolderContinueParam(string strCursor)
		{
			Cursor = strCursor;
		}
	}

	/// <summary>
	/// Reuses DeleteParam's single path member, so a download request serializes to the same
	/// one-field shape as a delete.
	/// </summary>
	[Serializable]
	[DataContract]
	public class DownloadParam : DeleteParam
	{
		public DownloadParam(string strPath) : base(strPath)
		{
		}
	}

	[Serializable]
	[DataContract]
	public class CommitInfo
	{
		[DataMember(Name = "path")]
		public string Path { get; set; }
		/// <summary>
		/// Every new commit starts in "overwrite" mode unless the caller changes it.
		/// </summary>
		[DataMember(Name = "mode")]
		public string Mode { get; set; } = "overwrite";
		[DataMember(Name = "client_modified")]
		public string ClientModified { get; set; }
	}

	[Serializable]
	[DataContract]
	public class UploadParam : CommitInfo
	{
		public UploadParam(string strPath)
		{
			Path = strPath;
		}
	}

	[Serializable]
	[DataContract]
	public class UploadSessionCursor
	{
		[DataMember(Name = "session_id")]
		public string SessionID { get; set; }
		/// <summary>
		/// Offset is an unsigned byte position within the upload session.
		/// </summary>
		[DataMember(Name = "offset")]
		public ulong Offset { get; set; }
	}

	/// <summary>
	/// Declares no members of its own.
	/// </summary>
	[Serializable]
	[DataContract]
	public class UploadSessionStartParam : DropboxResource
	{
	}

	[Serializable]
	[DataContract]
	public class UploadSessionStartResult : DropboxResource
	{
		[DataMember(Name = "session_id")]
		public string SessionID { get; set; }
	}

	[Serializable]
	[DataContract]
	public class UploadSessionAppendParam : DropboxResource
	{
		/// <summary>
		/// Starts with a fresh cursor, so callers can set its fields without creating it first.
		/// </summary>
		[DataMember(Name = "cursor")]
		public UploadSessionCursor Cursor { get; set; } = new UploadSessionCursor();
	}

	[Serializable]
	[DataContract]
	public class UploadSessionFinishParam : DropboxResource
	{
		/// <summary>
		/// Cursor and CommitInfo both start as fresh instances, so callers only fill in their
		/// fields.
		/// </summary>
		[DataMember(Name = "cursor")]
		public UploadSessionCursor Cursor { get; set; } = new UploadSessionCursor();
		[DataMember(Name = "commit")]
		public CommitInfo CommitInfo { get; set; } = new CommitInfo();
	}
}
