using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	/// <summary>
	/// The body of a copy or a move: the target folder, named by its ID.
	/// </summary>
	[DataContract]
	[Serializable]
	public sealed class ParentReferenceInfo : OneDriveResource
	{
		public ParentReferenceInfo(string strParentID)
		{
			ParentReference = new Identity { ID = strParentID };
		}

		[DataMember(Name = "parentReference")]
		public Identity ParentReference { get; set; }
	}
}
