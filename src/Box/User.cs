/*
 * A full user record on top of the UserBase identity fields, adding dates, role, quota figures,
 * status, contact fields and flags. Role and Status parse their raw strings into enums and write
 * lowercase member names back. UserEnterpriseRole and UserStatus list the members those parses
 * accept.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Common;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	public enum UserEnterpriseRole
	{
		/// <summary>
		/// Member names are matched without regard to case, so "Admin" and "admin" both give admin.
		/// </summary>
		admin,
		coadmin,
		User
	}

	public enum UserStatus
	{
		/// <summary>
		/// None is the zero value, so it is what a failed status parse leaves.
		/// </summary>
		None,
		Active,
		Inactive,
		CannotDelete,
		PendingActive
	}

	[Serializable]
	[DataContract]
	public class User : UserBase
	{
		#region Properties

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

		[DataMember(Name = "role")]
		public string RoleString
		{
			get;
			set;
		}

		public UserEnterpriseRole Role
		{
			get
			{
				UserEnterpriseRole role;
				// A failed parse sets role to the first member, so the default is given here.
				if (!Enum.TryParse(RoleString, true, out role))
					role = UserEnterpriseRole.User;
				// Null or unknown role text falls back to User; for example, "x" gives User.
				return role;
			}
			set
			{
				// Writes the lowercase name, so User becomes "user".
				RoleString = value.ToString().ToLower();
			}
		}

		[DataMember(Name = "language")]
		public string LanguageString
		{
			get;
			set;
		}

		/// <summary>
		/// The quota fields are nullable longs, and null means the reply left them out.
		/// </summary>
		[DataMember(Name = "space_amount")]
		public long? SpaceAmount
		{
			get;
			set;
		}

		[DataMember(Name = "space_used")]
		public long? SpaceUsed
		{
			get;
			set;
		}

		[DataMember(Name = "max_upload_size")]
		public long? MaxUploadSize
		{
			get;
			set;
		}

		[DataMember(Name = "can_see_managed_users")]
		public bool? CanSeeManagedUsers
		{
			get;
			set;
		}

		[DataMember(Name = "is_sync_enabled")]
		public bool? IsSyncEnabled
		{
			get;
			set;
		}

		[DataMember(Name = "status")]
		public string StatusString
		{
			get;
			set;
		}

		public UserStatus Status
		{
			get
			{
				UserStatus status = UserStatus.None;
				// Unrecognized, empty or null status text leaves None.
				Enum.TryParse(StatusString, true, out status);
				return status;
			}
			set
			{
				// Lowercase output such as "pendingactive" parses back, because matching ignores
				// case.
				StatusString = value.ToString().ToLower();
			}
		}

		[DataMember(Name = "job_title")]
		public string JobTitle
		{
			get;
			set;
		}

		[DataMember(Name = "phone")]
		public string Phone
		{
			get;
			set;
		}

		[DataMember(Name = "address")]
		public string Address
		{
			get;
			set;
		}

		[DataMember(Name = "avatar_url")]
		public string AvatarUrl
		{
			get;
			set;
		}

		[DataMember(Name = "is_exempt_from_device_limits")]
		public bool? IsExemptFromDeviceLimits
		{
			get;
			set;
		}

		[DataMember(Name = "is_exempt_from_login_verification")]
		public bool? IsExemptFromLoginVerification
		{
			get;
			set;
		}

		[DataMember(Name = "enterprise")]
		public UserBase Enterprise
		{
			get;
			set;
		}

		[DataMember(Name = "my_tags")]
		public StringList MyTags
		{
			get;
			set;
		}

		#endregion Properties
	}
}
