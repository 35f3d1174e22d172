using System;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Id and name of a user, as the "from" object of a file and the top of the user profile.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserBase : SkyDriveResource
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
