/*
 * JSON body for creating a chunked upload session: UploadItem wraps an "item" object holding the
 * file name and a conflict behavior. UploadFile serializes this when a stream reaches 1 MiB.
 */
using System;
using System.Runtime.Serialization;

using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.OneDrive
{
    [Serializable, DataContract]
    public class UploadItem : OneDriveResource
    {
        [DataMember(Name="item")]
        public UploadItemName Item { get; set; }

        public UploadItem(string strName)
        {
            Item = new UploadItemName();
            Item.Name = strName;
            // With "replace", the session overwrites an existing file of the same name instead of
            // failing or renaming.
            Item.ConflictBehavior = "replace";
        }
    }

    [Serializable, DataContract]
    public class UploadItemName : OneDriveResource
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name="@name.conflictBehavior")]
        public string ConflictBehavior { get; set; }
    }
}
