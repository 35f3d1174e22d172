/*
 * The shared link settings sent to the service: access level, optional unshare time as text, and
 * the download and preview permissions.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	internal sealed class ShareRequestBody
	{
		#region Properties

		[DataMember(Name = "access")]
		public string Access
		{
			get;
			set;
		}

		[DataMember(Name = "unshared_at")]
		public string UnsharedAt
		{
			get;
			set;
		}

		private ShareRequestPermission _permissions;
		[DataMember(Name = "permissions")]
		public ShareRequestPermission Permissions
		{
			get
			{
				// Created on read like ShareRequest.SharedLink, so a permissions object is always
				// serialized.
				_permissions = _permissions ?? new ShareRequestPermission();
				return _permissions;
			}
			set
			{
				_permissions = value;
			}
		}


		#endregion Properties
	}
}
