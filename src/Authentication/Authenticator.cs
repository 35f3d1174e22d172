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
