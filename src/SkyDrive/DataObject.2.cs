/*
 * Generic wrapper whose single member, data, carries a payload of type T.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    [Serializable]
    [DataContract]
    public class DataObject<T>
    {
        [DataMember(Name = "data")]
        public T Data { get; set; }
    }
}
