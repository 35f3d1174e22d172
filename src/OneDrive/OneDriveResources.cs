/*
 * Upload session reply mapped from the named JSON fields; UploadFile sends chunks to UploadUrl.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    #region UploadSession
    [Serializable, DataContract]
    public sealed class UploadSession : OneDriveResource
    {
        [DataMember(Name = "uploadUrl")]
        public string UploadUrl { get; set; }

        [DataMember(Name = "expirationDateTime")]
        public string ExpirationDateTime { get; set; }

        /// <summary>
        /// UploadFile reads the start offset of the first range listed here.
        /// </summary>
        [DataMember(Name = "nextExpectedRanges")]
        public string[] NextExpectedRanges { get; set; }
    }
    #endregion
}
