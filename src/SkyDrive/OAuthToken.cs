using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using QuariBex.Base;
using QuariBex.Common;
namespace QuariBex.SkyDrive
{
    /// <summary>
    /// The token generated after authenticating.
    /// </summary>
    [DataContract, Serializable]
    public sealed class OAuthToken
    {
        /// <summary>
        /// Gets the remaining lifetime (in seconds) of the access token. This will usually be one hour. 
        /// If you have requested the "<c>wl.offline_access</c>" a change to be less than one hour can signal that the current session will soon expire.
        /// If that happens, a new access token will need to be attained by silent authentication using the refresh token.
        /// </summary>
        /// <remarks>
        /// Normally it will be better to rely on your app attempting to use an expired access token and responding to the <c>ApiAuthException</c> by getting a new one.
        /// </remarks>
        [DataMember(Name = "expires_in")]
        public String ExpiresIn { get; set; }
        /// <summary>
        /// Gets the string of characters that is your <c>access token</c> used to access scoped services.
        /// </summary>
        [DataMember(Name = "access_token")]
        public String AccessToken { get; set; }
        /// <summary>
        /// Gets the string of characters that is your <c>refresh token</c> used to silently get new access tokens when they expire.
        /// </summary>
        [DataMember(Name = "refresh_token")]
        public String RefreshToken { get; set; }
        /// <summary>
        /// Gets the string of characters that is the secure session token.
        /// </summary>
        [DataMember(Name = "authentication_token")]
        public String AuthenticationToken { get; set; }
    }
}
