/*
 * Holds a person's e-mail addresses as plain strings, one per JSON key named in each DataMember
 * attribute. According to the class remarks, only the preferred and account keys appear in some
 * replies, so the other properties may stay null.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using QuariBex.Base;
using QuariBex.Common;


namespace QuariBex.SkyDrive
{
    /// <summary>
    /// The email addresses associated with a person's SkyDrive.
    /// </summary>
    /// <remarks>
    /// `preferred ` and `account` will be the only values present in the output of calls to <see cref="SkyDrive.GetMe"/> or <see cref="SkyDrive.GetFriends"/>.
    /// </remarks>
    [DataContract]
    public class Email
    {
        //  Use of email address as an identifier is not recommended.
        [DataMember(Name = "preferred")]
        public String Preferred { get; set; }
        [DataMember(Name = "account")]
        public String Account { get; set; }
        [DataMember(Name = "personal")]
        public String Personal { get; set; }
        [DataMember(Name = "business")]
        public String Business { get; set; }
        [DataMember(Name = "other")]
        public String Other { get; set; }
    }
}
