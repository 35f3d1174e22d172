/*
 * Contract for email addresses stored as five strings: preferred, account, personal, business and
 * other. Unlike the other contracts here, it has no Serializable attribute and no base class.
 */
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [DataContract]
    public class Email
    {
        [DataMember(Name = "preferred")]
        public string Preferred { get; set; }

        [DataMember(Name = "account")]
        public string Account { get; set; }

        [DataMember(Name = "personal")]
        public string Personal { get; set; }

        [DataMember(Name = "business")]
        public string Business { get; set; }

        [DataMember(Name = "other")]
        public string Other { get; set; }
    }
}
