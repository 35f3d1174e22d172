/*
 * Data contract for a last-modified-by record, mapping "application" and "user" to
 * ItemMetaDataApplication2 and ItemMetaDataUser2.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ItemMetaDataLastModifiedBy
    {
        [DataMember(Name = "application")]
        public ItemMetaDataApplication2 Application { get; set; }

        [DataMember(Name = "user")]
        public ItemMetaDataUser2 User { get; set; }
    }
}
