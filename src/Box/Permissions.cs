/*
 * Per-item permission flags from the service, each can_ field mapped to a nullable bool. Null
 * means the reply left the flag out, which is distinct from an explicit false.
 */
using System;
using System.Runtime.Serialization;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public class Permissions : BoxDriveResource
	{
		#region Properties

		[DataMember(Name="can_download")]
		public bool? CanDownload
		{
			get;
			set;
		}

		[DataMember(Name = "can_preview")]
		public bool? CanPreview
		{
			get;
			set;
		}

		[DataMember(Name = "can_upload")]
		public bool? CanUpload
		{
			get;
			set;
		}

		[DataMember(Name = "can_rename")]
		public bool? CanRename
		{
			get;
			set;
		}

		[DataMember(Name = "can_delete")]
		public bool? CanDelete
		{
			get;
			set;
		}

		[DataMember(Name = "can_share")]
		public bool? CanShare
		{
			get;
			set;
		}

		[DataMember(Name = "can_invite_collaborator")]
		public bool? CanInviteCollaborator
		{
			get;
			set;
		}

		[DataMember(Name = "can_set_share_access")]
		public bool? CanSetShareAccess
		{
			get;
			set;
		}

		#endregion Properties
	}
}
