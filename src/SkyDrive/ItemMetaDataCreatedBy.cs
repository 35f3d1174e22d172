/*
 * Data contract holding the application and user found under the "application" and "user" keys of
 * a created-by record.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ItemMetaDataCreatedBy
    {
        [DataMember(Name = "application")]
        public ItemMetaDataApplication Application { get; set; }

        [DataMember(Name = "user")]
        public User User { get; set; }
    }
}
