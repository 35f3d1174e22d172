using System;
using System.Runtime.Serialization;

namespace QuariBex.GoogleDrive
{
	/// <summary>
	/// The error reply of the Drive API: {"error": {"code": ..., "message": ...}}.
	/// </summary>
	[Serializable]
	[DataContract]
	public sealed class ErrorResponse
	{
		[DataMember(Name = "error")]
		public Error Error { get; set; }
	}

	[Serializable]
	[DataContract]
	public sealed class Error
	{
		[DataMember(Name = "code")]
		public string Code { get; set; }

		[DataMember(Name = "message")]
		public string Message { get; set; }
	}
}
