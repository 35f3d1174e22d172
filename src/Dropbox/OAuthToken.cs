/*
 * Data contract for an OAuth token response, mapping the access token, refresh token and expiry
 * fields, with ExpiresIn kept as the received string.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.Dropbox
{
    [Serializable]
    [DataContract]
    public sealed class OAuthToken
    {
        [DataMember(Name = "expires_in")]
        public string ExpiresIn { get; set; }

        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }
    }
}
