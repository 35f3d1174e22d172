/*
 * Token response that holds the access, refresh and authentication tokens. expires_in is kept as a
 * string, so a caller must parse it before doing any arithmetic on the expiry.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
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

        [DataMember(Name = "authentication_token")]
        public string AuthenticationToken { get; set; }
    }
}
