/*
 * A FileObject with one extra nullable count member.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class Folder : FileObject
    {
        [DataMember(Name = "count")]
        public int? Count { get; set; }
    }
}
