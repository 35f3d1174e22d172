/*
 * Download and preview flags sent inside a share request; each stays null unless it is set.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	internal sealed class ShareRequestPermission
	{
		#region Properties

		[DataMember(Name = "can_download")]
		public bool? CanDownload
		{
			get;
			set;
		}

		[DataMember(Name = "can_preview")]
		public bool? CanPreview
		{
			get;
			set;
		}

		#endregion Properties
	}
}
