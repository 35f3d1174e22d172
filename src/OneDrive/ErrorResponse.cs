/*
 * Data contracts for an error payload: ErrorResponse wraps one Error, which carries a code, a
 * message and an optional nested InnerError with its own code.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public class InnerError
	{
		[DataMember(Name = "code")]
		public string Code { get; set; }
	}

	[DataContract]
	[Serializable]
	public class ErrorResponse
	{
		[DataMember(Name = "error")]
		public Error Error { get; set; }
	}

	[DataContract]
	[Serializable]
	public class Error
	{
		[DataMember(Name = "code")]
		public string Code { get; set; }

		[DataMember(Name = "message")]
		public string Message { get; set; }

		/// <summary>
		/// Null when the payload has no nested error member.
		/// </summary>
		[DataMember(Name = "innererror")]
		public InnerError InnerError { get; set; }
	}
}
