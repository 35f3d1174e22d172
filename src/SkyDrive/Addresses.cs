using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using QuariBex.Base;
using QuariBex.Common;


namespace QuariBex.SkyDrive
{
    /// <summary>
    /// The complete set of address information for a person in SkyDrive.
    /// </summary>
    [DataContract, Serializable]
    public sealed class Addresses : SkyDriveResource
    {
        /// <summary>
        /// Gets or sets a <see cref="Address"/> value containing personal address information.
        /// </summary>
        [DataMember(Name = "personal")]
        public Address Personal { get; set; }
        /// <summary>
        /// Gets or sets a <see cref="Address"/> value containing business address information.
        /// </summary>
        [DataMember(Name = "business")]
        public Address Business { get; set; }
    }
}
