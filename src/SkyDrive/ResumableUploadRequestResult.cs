/*
 * Data contract for the reply to a resumable-upload request, giving the upload URL and the list of
 * next expected ranges, all as unparsed strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Result of RequestResumableUpload.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResumableUploadRequestResult : SkyDriveResource
    {
        [DataMember(Name = "uploadUrl")]
        public string UploadUrl { get; set; }

        [DataMember(Name = "nextExpectedRanges")]
        public List<string> NextExpectedRanges { get; set; }
    }
}
