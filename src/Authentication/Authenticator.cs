namespace QuariBex.Authentication
{
	/// <summary>
	/// fHandled is an out parameter, so every handler must assign it.
	/// </summary>
	public delegate void AuthenticatorEventHandler(Authenticator sender, out bool fHandled);
	public delegate void AuthenticatorEvent(Authenticator sender);

    public enum OAuthVersion
	{
		V1,
        V2
    }
}

namespace QuariBex.Authentication
{
    using System.IO;
    using System.Net;
    using QuariBex.Base;

    /// <summary>
    /// Signs the requests of one component and tells it whether it may open.
    /// </summary>
    public abstract class Authenticator
    {
        protected Authenticator(CloudBase parent)
        {
            Parent = parent;
        }

        public CloudBase Parent { get; private set; }

        /// <summary>
        /// True when the component holds what it needs to send signed requests.
        /// </summary>
        public abstract bool CheckForAuthentication();

        /// <summary>
        /// Adds what belongs to the address or the body, before the request is made.
        /// </summary>
        public virtual void RequestAuthentication(ref string strUrl, ref Stream requestStream, HttpRequestInfo httpRequestInfo)
        {
        }

        /// <summary>
        /// Adds credentials or headers to the request that is about to be sent.
        /// </summary>
        public virtual void RequestAuthentication(HttpWebRequest httpWebRequest)
        {
        }

        public virtual void Logout()
        {
        }

        /// <summary>
        /// Forgets what was learned at sign-in.
        /// </summary>
        public virtual void Cleanup()
        {
        }
    }

    /// <summary>
    /// Sends a user name and password with each request (Basic or Digest, as the server asks).
    /// </summary>
    public class CredentialAuthenticator : Authenticator
    {
        public CredentialAuthenticator(CloudBase parent)
            : base(parent)
        {
        }

        public string UserName { get; set; }
        public string UserPassword { get; set; }

        public override bool CheckForAuthentication()
        {
            return !string.IsNullOrEmpty(UserName);
        }

        public override void RequestAuthentication(HttpWebRequest httpWebRequest)
        {
            if (string.IsNullOrEmpty(UserName))
                return;
            httpWebRequest.Credentials = new NetworkCredential(UserName, UserPassword);
            // Basic credentials go with the first request, so a body is not sent twice after a
            // challenge; a server that asks for Digest is still answered through Credentials.
            httpWebRequest.Headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(UserName + ":" + UserPassword));
        }
    }
}
