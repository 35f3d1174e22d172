/*
 * Data contract for a token response. Every member is kept as a string, including the expiry, so
 * callers must parse it themselves.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class OAuthToken
	{
		[DataMember(Name = "expires_in")]
		public string ExpiresIn { get; set; }

		[DataMember(Name = "access_token")]
		public string AccessToken { get; set; }

		[DataMember(Name = "refresh_token")]
		public string RefreshToken { get; set; }

		[DataMember(Name = "authentication_token")]
		public string AuthenticationToken { get; set; }
	}
}
