/*
 * Data contract for a postal address. Each string property maps to the snake_case member named in
 * its DataMember attribute, such as street_2 for Street2, and any of them stays null when that
 * member is absent.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public sealed class Address : SkyDriveResource
    {
        [DataMember(Name = "street")]
        public string Street { get; set; }

        [DataMember(Name = "street_2")]
        public string Street2 { get; set; }

        [DataMember(Name = "city")]
        public string City { get; set; }

        [DataMember(Name = "state")]
        public string State { get; set; }

        [DataMember(Name = "postal_code")]
        public string PostalCode { get; set; }

        [DataMember(Name = "region")]
        public string Region { get; set; }
    }
}
