/*
 * A data contract that maps the snake_case fields of an OAuth token reply. Any field missing from
 * the reply stays null, and ExpiresIn is nullable so an absent expires_in is not read as zero.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	[Serializable]
	[DataContract]
	public class OAuthToken
	{
		#region Properties

		[DataMember(Name = "access_token")]
		public string AccessToken
		{
			get;
			set;
		}

		[DataMember(Name = "expires_in")]
		public int? ExpiresIn
		{
			get;
			set;
		}

		[DataMember(Name = "id_token")]
		public string IdToken
		{
			get;
			set;
		}

		[DataMember(Name = "token_type")]
		public string TokenType
		{
			get;
			set;
		}

		[DataMember(Name = "refresh_token")]
		public string RefreshToken
		{
			get;
			set;
		}

		#endregion
	}
}
