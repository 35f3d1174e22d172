/*
 * One sort entry of a listing, giving the field it is sorted by and the direction, both as raw
 * strings.
 */
using System.Runtime.Serialization;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[DataContract]
	public sealed class OrderType
	{
		#region Properties

		[DataMember(Name = "by")]
		public string By
		{
			get;
			set;
		}

		[DataMember(Name = "direction")]
		public string Direction
		{
			get;
			set;
		}

		#endregion Properties
	}
}
