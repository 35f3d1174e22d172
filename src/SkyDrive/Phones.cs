/*
 * Data contract for a user's phone numbers, with personal, business and mobile each held as a
 * plain string that stays null when its key is absent.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Phone information of user.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class Phones
    {
        [DataMember(Name = "personal")]
        public string Personal { get; set; }

        [DataMember(Name = "business")]
        public string Business { get; set; }

        [DataMember(Name = "mobile")]
        public string Mobile { get; set; }
    }
}
