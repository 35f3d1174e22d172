/*
 * Contract for a UI that shows the OAuth authorization page to an OAuthAuthenticator.
 */
namespace QuariBex.Authentication
{
	public interface IOAuthPanel
	{
        object BaseObject { get;}
        bool Opening {get;}
        bool AsyncPanel { get;}
        void RequestForPanel(string strUrl, OAuthAuthenticator oAuth);
    }
}
