/*
 * Generic wrapper for a list payload: the items and a link to the next page.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public class ValueObject<T>
	{
		[DataMember(Name = "value")]
		public T Value { get; set; }

		/// <summary>
		/// Null or empty when there is no further page.
		/// </summary>
		[DataMember(Name = "@odata.nextLink")]
		public string NextLink { get; set; }
	}
}
