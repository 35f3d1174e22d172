/*
 * Groups a personal and a business Address under the members personal and business. Either one is
 * null when the data omits it.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public sealed class Addresses : SkyDriveResource
    {
        [DataMember(Name = "personal")]
        public Address Personal { get; set; }

        [DataMember(Name = "business")]
        public Address Business { get; set; }
    }
}
