using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// OAuthToken container. 
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From HiDrive
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class OAuthToken
    {
        /// <summary>
        /// Gets or Sets the ExpiresIn.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public string ExpiresIn { get; set; }

        /// <summary>
        /// Gets or Sets the AccessToken.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Gets or Sets the RefreshToken.
        /// </summary>
        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets or Sets the TokenType.
        /// </summary>
        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }
    }
}
