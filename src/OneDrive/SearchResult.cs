/*
 * Data contract for a search hit, holding only its telemetry link.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class SearchResult : OneDriveResource
	{
		[DataMember(Name = "onClickTelemetryUrl")]
		public string OnClickTelemetryUrl { get; set; }
	}
}
