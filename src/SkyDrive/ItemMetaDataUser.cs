/*
 * Data contract holding only a user's "id" string.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class ItemMetaDataUser
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
    }
}
