using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Application referenced by item metadata (last modified by).
    /// </summary>
    [Serializable]
    [DataContract]
    public class ItemMetaDataApplication2
    {
    }
}
