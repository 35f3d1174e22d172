// Test and example helper, not part of the library: stands in for the user at the provider's
// sign-in page, so that a program without a window can sign in to a stand-in server of stubs/.
using System;
using System.Collections.Specialized;
using System.Net;
using QuariBex.Authentication;

namespace QuariBex.Stubs
{
    /// <summary>
    /// Sign-in panel without a window: follows the authorize address to its redirect (the
    /// callback, or the authorize page with #code= for an out-of-band callback) and hands the
    /// result to the authenticator as the WinForms panel does with the callback.
    /// </summary>
    public class RedirectPanel : IOAuthPanel
    {
        public object BaseObject { get { return this; } }
        public bool Opening { get; private set; }
        public bool AsyncPanel { get { return true; } }

        /// <summary>
        /// The address that the page at strUrl redirects to.
        /// </summary>
        public static Uri Redirect(string strUrl)
        {
            var request = (HttpWebRequest)WebRequest.Create(strUrl);
            request.AllowAutoRedirect = false;
            using (var response = request.GetResponse())
                return new Uri(new Uri(strUrl), response.Headers["Location"]);
        }

        public void RequestForPanel(string strUrl, OAuthAuthenticator oAuth)
        {
            var location = Redirect(strUrl);
            NameValueCollection query = System.Web.HttpUtility.ParseQueryString(location.Query);
            if (location.Fragment.StartsWith("#code"))
                query.Add("code", location.Fragment.Substring(6));
            oAuth.ReadResultQuery(query);
            oAuth.GetAuthTokens();
            oAuth.Login();
        }
    }
}
