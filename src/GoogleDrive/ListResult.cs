using System;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// One page of a Drive list reply: its items and the link to the next page.
	/// </summary>
	[Serializable]
	[DataContract]
	public class ListResult<T> where T : class
	{
		[DataMember(Name = "items")]
		public T Items { get; set; }

		[DataMember(Name = "nextLink")]
		public string NextLink { get; set; }
	}
}
