/*
 * Data contract for storage quota: byte-style totals as nullable longs and a state string that the
 * typed State property maps to and from StorageState.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class Quota : OneDriveResource
	{
		[DataMember(Name = "total")]
		public long? Total { get; set; }

		[DataMember(Name = "used")]
		public long? Used { get; set; }

		[DataMember(Name = "remaining")]
		public long? Remaining { get; set; }

		[DataMember(Name = "deleted")]
		public long? Deleted { get; set; }

		[DataMember(Name = "state")]
		public string StateString { get; set; }

		/// <summary>
		/// The getter returns Normal for a null or empty string and parses case-insensitively
		/// otherwise, so "NORMAL" also gives Normal. When parsing fails, Enum.TryParse writes the
		/// enum's zero value into retVal.
		/// </summary>
		public StorageState State
		{
			get
			{
				StorageState retVal = StorageState.Normal;
				if (String.IsNullOrEmpty(StateString))
					return retVal;

				Enum.TryParse(StateString, true, out retVal);
				return retVal;
			}

			// Writes the lowercase enum name, so Normal becomes "normal".
			set { StateString = value.ToString().ToLower(); }
		}
	}
}
