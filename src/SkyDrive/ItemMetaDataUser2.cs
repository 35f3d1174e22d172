/*
 * Data contract holding only an "id" string, same shape as ItemMetaDataUser.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ItemMetaDataUser2
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
    }
}
