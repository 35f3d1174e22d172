/*
 * Maps the JSON body of an error reply: code, status, message, request id, type, help link and the
 * nested context_info errors. ErrorInfo flattens the nested errors into one string.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public sealed class ErrorResponse
	{
		#region Properties

		/// <summary>
		/// Entries are joined with no separator between them, as "name,reason,message". Empty when
		/// context_info or its errors list is absent.
		/// </summary>
		public string ErrorInfo
		{
			get
			{
				StringBuilder sb = new StringBuilder();

				if (ErrorList != null && ErrorList.Errors != null)
				{
					foreach (Error error in ErrorList.Errors)
					{
						// A null field adds nothing but its commas remain. For example, errors
						// (a,b,c) and (d,null,f) give "a,b,cd,,f".
						sb.Append(error.Name + "," + error.Reason + "," + error.Message);
					}
				}

				return sb.ToString();
			}
		}

		[DataMember(Name = "code")]
		public string Code
		{
			get;
			set;
		}

		[DataMember(Name = "context_info")]
		public ErrorList ErrorList
		{
			get;
			set;
		}

		[DataMember(Name = "help_url")]
		public string HelpUrl
		{
			get;
			set;
		}

		[DataMember(Name = "message")]
		public string Message
		{
			get;
			set;
		}

		[DataMember(Name = "request_id")]
		public string RequestID
		{
			get;
			set;
		}

		/// <summary>
		/// Status is kept as text, as are all the other mapped fields here.
		/// </summary>
		[DataMember(Name = "status")]
		public string Status
		{
			get;
			set;
		}

		[DataMember(Name = "type")]
		public string ErrorType
		{
			get;
			set;
		}

		#endregion
	}
}
