using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public sealed class Addresses : SkyDriveResource
    {
        /// <summary>
        /// "Personal" is capitalised, and the data contract serializer matches names
        /// case-sensitively.
        /// </summary>
        [DataMember(Name = "Personal")]
        public Address Personal { get; set; }

        [DataMember(Name = "business")]
        public Address Business { get; set; }
    }
}
