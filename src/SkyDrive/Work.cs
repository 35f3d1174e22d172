using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// One entry of the user's "work" field.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Work : SkyDriveResource
    {
    }
}
