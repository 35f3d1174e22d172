/*
 * Data contract for the reply to one uploaded chunk: an expiration time and the list of ranges
 * still expected, both kept as the raw strings received.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Result of ResumableUploadChunk.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ResumableUploadChunkResult : SkyDriveResource
    {
        [DataMember(Name = "expirationDateTime")]
        public string ExpirationDateTime { get; set; }

        [DataMember(Name = "nextExpectedRanges")]
        public List<string> NextExpectedRanges { get; set; }
    }
}
