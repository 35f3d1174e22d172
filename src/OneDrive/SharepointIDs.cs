/*
 * Data contract for a set of site, web and list identifiers. Each one is text except the list item
 * ID, which is a nullable long.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class SharepointIDs : OneDriveResource
	{
		[DataMember(Name = "siteId")]
		public string SiteID { get; set; }

		[DataMember(Name = "webId")]
		public string WebID { get; set; }

		[DataMember(Name = "listId")]
		public string ListID { get; set; }

		[DataMember(Name = "listItemId")]
		public long? ListItemID { get; set; }

		[DataMember(Name = "listItemUniqueId")]
		public string ListItemUniqueID { get; set; }
	}
}
