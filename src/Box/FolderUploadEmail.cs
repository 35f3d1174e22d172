/*
 * Holds a folder's upload email address and its access level, and maps the raw access text to
 * SharedLinkAccess.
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
	public class FolderUploadEmail : BoxDriveResource
	{
		#region Properties

		[DataMember(Name = "access")]
		public string AccessString
		{
			get;
			set;
		}

		public SharedLinkAccess Access
		{
			get
			{
				// Null, empty or unrecognized text yields SharedLinkAccess.None; otherwise member
				// names are matched regardless of case.
				SharedLinkAccess access = SharedLinkAccess.None;

				if (String.IsNullOrEmpty(AccessString))
				{
					return access;
				}

				if (!Enum.TryParse(AccessString, true, out access))
					access = SharedLinkAccess.None;
				return access;
			}
			set
			{
				// Writes the lowercase member name, which the case-insensitive getter parses back
				// to the same member.
				AccessString = value.ToString().ToLower();
			}
		}

		[DataMember(Name = "email")]
		public string Email
		{
			get;
			set;
		}

		#endregion Properties
	}
}
