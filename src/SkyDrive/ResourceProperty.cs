using System;
using System.Runtime.Serialization;

namespace QuariBex.StructData
{
    /// <summary>
    /// Body of a folder creation or an item update: the new name and description.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResourceProperty
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
