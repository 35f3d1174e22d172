using System;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// The about reply: the account's name and quota.
	/// </summary>
	[Serializable]
	[DataContract]
	public class DriveAbout
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "quotaBytesTotal")]
		private string QuotaBytesTotalString { get; set; }

		[DataMember(Name = "quotaBytesUsed")]
		private string QuotaBytesUsedString { get; set; }

		/// <summary>
		/// The quota in bytes; the service sends these numbers as strings.
		/// </summary>
		public long? QuotaBytesTotal
		{
			get { return String.IsNullOrEmpty(QuotaBytesTotalString) ? (long?)null : Convert.ToInt64(QuotaBytesTotalString); }
		}

		public long? QuotaBytesUsed
		{
			get { return String.IsNullOrEmpty(QuotaBytesUsedString) ? (long?)null : Convert.ToInt64(QuotaBytesUsedString); }
		}
	}
}
