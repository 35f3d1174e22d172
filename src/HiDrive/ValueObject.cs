using System;
using System.Runtime.Serialization;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// The root-level object of a HiDrive listing, whose members are the value.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ValueObject<T>
    {
        /// <summary>
        /// Gets or sets the members of the listing.
        /// </summary>
        [DataMember(Name = "members")]
        public T Value { get; set; }
    }
}
