using System;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// The channel that a watch call asks the service to open.
	/// </summary>
	[Serializable]
	[DataContract]
	public class WatchRequest
	{
		public WatchRequest()
		{
			Type = "web_hook";
			Params = new WatchRequestParams();
		}

		[DataMember(Name = "id")]
		public string Id { get; set; }

		[DataMember(Name = "token")]
		public string Token { get; set; }

		[DataMember(Name = "type")]
		public string Type { get; set; }

		[DataMember(Name = "address")]
		public string Address { get; set; }

		[DataMember(Name = "params")]
		public WatchRequestParams Params { get; set; }
	}

	[Serializable]
	[DataContract]
	public class WatchRequestParams
	{
		[DataMember(Name = "ttl")]
		public string Ttl { get; set; }
	}

	/// <summary>
	/// The channel the service opened for a watch call.
	/// </summary>
	[Serializable]
	[DataContract]
	public class WatchRequestResponse : WatchRequest
	{
		[DataMember(Name = "resourceId")]
		public string ResourceId { get; set; }

		[DataMember(Name = "expiration")]
		public string Expiration { get; set; }
	}
}
