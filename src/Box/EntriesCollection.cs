/*
 * A page of a listing as the service returns it: limit, offset, total_count, the entries typed by
 * T, and the sort order. MetaData uses it with a list of MetaDataBase for its path and item
 * collections.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public sealed class EntriesCollection<T> : BoxDriveResource
	{
		#region Properties

		/// <summary>
		/// The paging fields are nullable, so an absent one stays null instead of reading as zero.
		/// </summary>
		[DataMember(Name = "limit")]
		public long? Limit
		{
			get;
			set;
		}

		[DataMember(Name = "offset")]
		public long? Offset
		{
			get;
			set;
		}

		[DataMember(Name = "total_count")]
		public long? TotalCount
		{
			get;
			set;
		}

		[DataMember(Name = "entries")]
		public T Entries
		{
			get;
			set;
		}

		[DataMember(Name = "order")]
		public List<OrderType> Order
		{
			get;
			set;
		}

		#endregion Properties
	}
}
