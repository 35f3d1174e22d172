/*
 * Data contract that holds only the new name for a rename request.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class RenameItem : OneDriveResource
	{
		/// <summary>
		/// The name is stored as given, with no check for null or empty.
		/// </summary>
		public RenameItem(string strName)
		{
			Name = strName;
		}

		[DataMember(Name = "name")]
		public string Name { get; set; }
	}
}
