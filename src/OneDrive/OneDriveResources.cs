using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    #region Identity
    [Serializable, DataContract]
    public sealed class Identity : OneDriveResource
    {
        [DataMember(Name = "id")]
        public string ID { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "thumbnails")]
        public ThumbnailSet Thumbnails { get; set; }
    }
    #endregion

    #region IdentitySet
    [Serializable, DataContract]
    public sealed class IdentitySet : OneDriveResource
    {
        [DataMember(Name = "user")]
        public Identity User { get; set; }

        [DataMember(Name = "application")]
        public Identity Application { get; set; }

        [DataMember(Name = "device")]
        public Identity Device { get; set; }

        [DataMember(Name = "organization")]
        public Identity Organization { get; set; }
    }
    #endregion

    #region UploadItem
    [Serializable, DataContract]
    public class UploadItem : OneDriveResource
    {
        [DataMember(Name = "item")]
        public UploadItemName item { get; set; }

        /// <summary>
        /// Produces the createSession body {"item":{"name":...}}.
        /// </summary>
        public UploadItem(string strName)
        {
            item = new UploadItemName();
            item.Name = strName;
        }
    }
    #endregion

    #region UploadItemName
    [Serializable, DataContract]
    public class UploadItemName : OneDriveResource
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Left null unless set; the serializer options then decide whether it is sent.
        /// </summary>
        [DataMember(Name = "@name.conflictBehavior")]
        public string ConflictBehavior { get; set; }
    }
    #endregion

    #region UploadSession
    [Serializable, DataContract]
    public sealed class UploadSession : OneDriveResource
    {
        [DataMember(Name = "uploadUrl")]
        public string UploadUrl { get; set; }

        [DataMember(Name = "expirationDateTime")]
        public string ExpirationDateTime { get; set; }

        /// <summary>
        /// Each entry is a byte range such as "1048576-"; the upload loop reads only the start of
        /// the first entry.
        /// </summary>
        [DataMember(Name = "nextExpectedRanges")]
        public string[] NextExpectedRanges { get; set; }
    }
    #endregion
}
