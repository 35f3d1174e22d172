/*
 * A shared link as the service reports it: the link and download addresses, an optional vanity
 * address, the password flag, the unshare time, download and preview counts, the access level and
 * the permissions.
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
	public class SharedLink : BoxDriveResource
	{
		#region Properties

		[DataMember(Name = "url")]
		public string Url
		{
			get;
			set;
		}

		[DataMember(Name = "download_url")]
		public string DownloadUrl
		{
			get;
			set;
		}

		[DataMember(Name = "vanity_url")]
		public string VanityUrl
		{
			get;
			set;
		}

		[DataMember(Name = "is_password_enabled")]
		public bool? IsPasswordEnabled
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

		/// <summary>
		/// Nullable, so a count missing from the reply stays null instead of 0.
		/// </summary>
		[DataMember(Name = "download_count")]
		public long? DownloadCount
		{
			get;
			set;
		}

		[DataMember(Name = "preview_count")]
		public long? PreviewCount
		{
			get;
			set;
		}

		/// <summary>
		/// Kept as raw text here, unlike FolderUploadEmail, which maps its access value to
		/// SharedLinkAccess.
		/// </summary>
		[DataMember(Name = "access")]
		public string Access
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

		#endregion Properties
	}
}
