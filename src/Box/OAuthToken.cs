/*
 * The token reply of the OAuth 2.0 flow: the access token, its lifetime, the token type, the
 * refresh token and any scopes it is restricted to. It does not derive from BoxDriveResource, so
 * it has no parent.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Common;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public class OAuthToken
	{
		#region Properties

		[DataMember(Name = "access_token")]
		public string AccessToken
		{
			get;
			set;
		}

		/// <summary>
		/// Nullable, so a reply without expires_in leaves it null rather than zero.
		/// </summary>
		[DataMember(Name = "expires_in")]
		public int? ExpiresIn
		{
			get;
			set;
		}

		[DataMember(Name = "restricted_to")]
		public StringList RestrictedTo
		{
			get;
			set;
		}

		[DataMember(Name = "token_type")]
		public string TokenType
		{
			get;
			set;
		}

		[DataMember(Name = "refresh_token")]
		public string RefreshToken
		{
			get;
			set;
		}

		#endregion
	}
}
