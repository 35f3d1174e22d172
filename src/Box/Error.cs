/*
 * One entry in an error's context_info list, holding its name, reason and message as raw strings
 * that ErrorResponse.ErrorInfo formats.
 */
using System;
using System.Runtime.Serialization;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public sealed class Error
	{
		#region Properties

		[DataMember(Name = "message")]
		public string Message
		{
			get;
			set;
		}

		[DataMember(Name = "name")]
		public string Name
		{
			get;
			set;
		}

		[DataMember(Name = "reason")]
		public string Reason
		{
			get;
			set;
		}

		#endregion Properties
	}
}
