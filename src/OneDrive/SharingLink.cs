/*
 * Data contract for a sharing link. The link type and scope travel as strings, and the typed Type
 * and Scope properties translate them to and from enums, along with the link's HTML and URL.
 */
using System;
using System.Runtime.Serialization;

namespace QuariBex.OneDrive
{
	[DataContract]
	[Serializable]
	public sealed class SharingLink : OneDriveResource
	{
		[DataMember(Name = "application")]
		public Identity Application { get; set; }

		[DataMember(Name = "type")]
		public string TypeString { get; set; }

		/// <summary>
		/// Returns View when TypeString is null or empty and parses case-insensitively otherwise.
		/// On a failed parse, TryParse leaves the enum's zero value in retVal.
		/// </summary>
		public SharingLinkType Type
		{
			get
			{
				var retVal = SharingLinkType.View;
				if (String.IsNullOrEmpty(TypeString))
					return retVal;

				Enum.TryParse(TypeString, true, out retVal);
				return retVal;
			}

			// Stores the lowercase enum name, so View is written as "view".
			set { TypeString = value.ToString().ToLower(); }
		}

		[DataMember(Name = "scope")]
		public string ScopeString { get; set; }

		/// <summary>
		/// Same rule as Type, but an empty ScopeString yields Anonymous.
		/// </summary>
		public SharingLinkScope Scope
		{
			get
			{
				var retVal = SharingLinkScope.Anonymous;
				if (String.IsNullOrEmpty(ScopeString))
					return retVal;

				Enum.TryParse(ScopeString, true, out retVal);
				return retVal;
			}

			set { ScopeString = value.ToString().ToLower(); }
		}

		[DataMember(Name = "webHtml")]
		public string WebHtml { get; set; }

		[DataMember(Name = "webUrl")]
		public string WebUrl { get; set; }
	}
}
