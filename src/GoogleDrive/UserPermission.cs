using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuariBex.Common;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// The ID of a permission, as the permissionIds call returns it.
	/// </summary>
	[Serializable]
	[DataContract]
	public class UserPermissionBase
	{
		[DataMember(Name = "id")]
		public string ID { get; set; }
	}

	/// <summary>
	/// A permission on a Drive file; role and type go over the wire in lower case.
	/// </summary>
	[Serializable]
	[DataContract]
	public class UserPermission : UserPermissionBase
	{
		[DataMember(Name = "role")]
		private string RoleString { get; set; }

		[DataMember(Name = "type")]
		private string TypeString { get; set; }

		[DataMember(Name = "value")]
		public string Value { get; set; }

		[DataMember(Name = "additionalRoles")]
		public StringList AdditionalRoles { get; set; }

		public GoogleDriveRole Role
		{
			get { GoogleDriveRole role; Enum.TryParse(RoleString, true, out role); return role; }
			set { RoleString = value.ToString().ToLower(); }
		}

		public GoogleAccountType PermissionType
		{
			get { GoogleAccountType type; Enum.TryParse(TypeString, true, out type); return type; }
			set { TypeString = value.ToString().ToLower(); }
		}
	}

	public class UserPermissionCollection : List<UserPermission>
	{
	}
}
