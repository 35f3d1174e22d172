/*
 * Data contract for an invitation: the target email, whether sign-in is needed and who sent it.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class SharingInvitation : OneDriveResource
	{
		[DataMember(Name = "email")]
		public string Email { get; set; }

		/// <summary>
		/// Null when the payload leaves the flag out.
		/// </summary>
		[DataMember(Name = "signInRequired")]
		public bool? SignInRequired { get; set; }

		[DataMember(Name = "invitedBy")]
		public Identity InvitedBy { get; set; }
	}
}
