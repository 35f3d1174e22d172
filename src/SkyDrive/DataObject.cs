/*
 * Generic wrapper for JSON replies whose payload sits under a "data" key; T is the payload type.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.SkyDrive
{
    [DataContract, Serializable]
    public class DataObject<T>
    {
        [DataMember(Name = "data")]
        public T Data { get; set; }
    }
}
