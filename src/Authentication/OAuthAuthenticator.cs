using System;
using System.Xml.Serialization;
using QuariBex.Common;
using QuariBex.Base;

namespace QuariBex.Authentication
{
	public delegate void OAuthEvent(object sender, string strUrl);
	public delegate void OAuthHandlerEvent(object sender, string strUrl, ref bool fHandled);

    /// <summary>
    /// Flag values can be combined, for example Header | QueryString = 3.
    /// </summary>
    [Flags]
    public enum OAuthRenderLocation
    {
        Header =                1,
        QueryString =           2,
        Content =               4
    }

    [Flags]
    public enum OAuthRequestSteps
    {
        /// <summary>
        /// All is 0, so a HasFlag(All) test is always true; compare the value with All instead.
        /// </summary>
        All =                                   0,
        GetTokens =                             1,
        GetAuthTokens =                         2,
        Authentication =                        4,
        AuthenticationHeaderRequest =           8
    }
}
