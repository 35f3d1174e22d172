/*
 * Data contract for a postal address in a cloud-drive JSON reply. Each property is filled from the
 * key named in its DataMember attribute, and a key absent from the reply leaves the property null.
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
    /// The address information for a person in SkyDrive.
    /// </summary>
    [DataContract, Serializable]
    public sealed class Address : SkyDriveResource
    {
        /// <summary>
        /// Gets or sets the street name.
        /// </summary>
        [DataMember(Name = "street")]
        public String Street { get; set; }
        /// <summary>
        /// Second street line, read from the "street_2" key.
        /// </summary>
        [DataMember(Name = "street_2")]
        public String Street2 { get; set; }
        [DataMember(Name = "city")]
        public String City { get; set; }
        [DataMember(Name = "state")]
        public String State { get; set; }
        [DataMember(Name = "postal_code")]
        public String PostalCode { get; set; }
        [DataMember(Name = "region")]
        public String Region { get; set; }
    }
}
