/*
 * Identity fields shared by every user reference inside other records, such as created_by,
 * owned_by and enterprise: type, id, name and login.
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
	public class UserBase : BoxDriveResource
	{
		#region Properties

		/// <summary>
		/// Raw type text, not parsed to an enum.
		/// </summary>
		[DataMember(Name = "type")]
		public string UserType
		{
			get;
			set;
		}

		[DataMember(Name = "id")]
		public string ID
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

		[DataMember(Name = "login")]
		public string Login
		{
			get;
			set;
		}

		#endregion Properties
	}
}
