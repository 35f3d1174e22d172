/*
 * The context_info object of an error response, wrapping its errors array. Errors stays null when
 * the array is absent.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

//http://developers.box.com/docs/
//http://developers.box.com/oauth/
//http://developers.box.com/developer-resources/

namespace QuariBex.Box
{
	[Serializable]
	[DataContract]
	public sealed class ErrorList
	{
		#region Properties

		[DataMember(Name = "errors")]
		public List<Error> Errors
		{
			get;
			set;
		}

		#endregion Properties
	}
}
