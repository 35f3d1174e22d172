/*
 * The request body for setting a shared link, wrapping the settings under shared_link.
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
	internal sealed class ShareRequest
	{
		#region Properties

		private ShareRequestBody _sharedLink;
		[DataMember(Name = "shared_link")]
		public ShareRequestBody SharedLink
		{
			get
			{
				// Created on read, so serializing always writes a shared_link object, and
				// assigning null lasts only until the next read.
				_sharedLink = _sharedLink ?? new ShareRequestBody();
				return _sharedLink;
			}
			set
			{
				_sharedLink = value;
			}
		}


		#endregion Properties
	}
}
