using System;
using System.Runtime.Serialization;

using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// A representation of HiDrive "meta" data.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From HiDrive
    /// </summary>
    [Serializable]
    [DataContract]
    public class MetaData : Item
    {
    }
}
