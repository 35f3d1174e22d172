/*
 * Builds the body of an update request that sets only the name and the timestamps the caller
 * passes. Any argument left out stays null, so that member keeps its unset value.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Common;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public class PatchInfo : OneDriveResource
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "fileSystemInfo")]
		public FileSystemInfo FileSystemInfo { get; set; }

		public PatchInfo(string strName = null, DateTime? dateTimeCreated = null, DateTime? dateTimeLastModified = null)
		{
			// An empty name counts as absent, so Name stays null and is not sent as blank text.
			if (!String.IsNullOrEmpty(strName))
				Name = strName;

			// FileSystemInfo is created only when at least one date is given, so a rename alone
			// carries no timestamp object.
			if (dateTimeCreated != null || dateTimeLastModified != null)
			{
				FileSystemInfo = new FileSystemInfo();

				// Each given date is turned into ISO 8601 text by DateTimeHelpers; a null date
				// leaves its member null.
				if (dateTimeCreated != null)
					FileSystemInfo.CreatedDateTime = DateTimeHelpers.DateTimeToIso8601((DateTime)dateTimeCreated, "-", ":", "");

				if (dateTimeLastModified != null)
					FileSystemInfo.LastModifiedDateTime = DateTimeHelpers.DateTimeToIso8601((DateTime)dateTimeLastModified, "-", ":", "");
			}
		}
	}
}
