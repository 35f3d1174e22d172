/*
 * Runs OAuth 2 sign-in for a CloudBase component and then signs that component's requests with
 * what sign-in returned. CheckForAuthentication hands the authorization address to an IOAuthPanel.
 * The panel passes the callback's values to ReadResultQuery and then calls GetAuthTokens and
 * Login. Every address, body and header is built from the init parameters that SelectParams picks
 * for one step and place, with placeholders filled by FillValue. The Values dictionary is the
 * shared state: sign-in writes it, request signing reads it, GetTokens and SetTokens save and
 * restore it, and Cleanup empties it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using QuariBex.Common;
using QuariBex.Base;

namespace QuariBex.Authentication
{
	public delegate void OAuthEvent(object sender, string strUrl);
	/// <summary>
	/// This is the delegate of BeforeGetAuthTokens. The ref flag is shared by all subscribed
	/// handlers, and its value after the last one has run is what GetAuthTokens reads.
	/// </summary>
	public delegate void OAuthHandlerEvent(object sender, string strUrl, ref bool fHandled);

    /// <summary>
    /// A parameter is sent in a place when its mask shares that place's bit. Example: the default
    /// QueryString | Content (6) matches QueryString (2) and Content (4), but not Header (1).
    /// </summary>
    [Flags]
    public enum OAuthRenderLocation
    {
        Header =                1,
        QueryString =           2,
        Content =               4
    }

    /// <summary>
    /// SelectParams compares a parameter's Steps to the step with equality rather than a bit test,
    /// so a parameter takes part in exactly one step.
    /// </summary>
    [Flags]
    public enum OAuthRequestSteps
    {
        All =                                   0,
        GetTokens =                             1,
        GetAuthTokens =                         2,
        Authentication =                        4,
        AuthenticationHeaderRequest =           8
    }

    /// <summary>
    /// One parameter of a sign-in step. Its value may name placeholders that the authenticator
    /// fills in: {CLIENTID}, {CLIENTSECRET}, {CALLBACKURL}, {SCOPETEXT} and {VALUE:name}.
    /// </summary>
    public class OAuthInitParam
    {
        /// <summary>
        /// By default a parameter goes out during the Authentication step, in both the query string
        /// and the body, with Auto encoding.
        /// </summary>
        public OAuthInitParam(string strName, string strValue, OAuthRequestSteps steps = OAuthRequestSteps.Authentication,
            OAuthRenderLocation renderLocation = OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
            UrlEncodingType urlEncodingType = UrlEncodingType.Auto)
        {
            Name = strName;
            Value = strValue;
            Steps = steps;
            RenderLocation = renderLocation;
            UrlEncodingType = urlEncodingType;
        }

        /// <summary>
        /// The name sent; an empty one means the name it was added under.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
        public OAuthRequestSteps Steps { get; set; }
        public OAuthRenderLocation RenderLocation { get; set; }
        public UrlEncodingType UrlEncodingType { get; set; }
    }

    /// <summary>
    /// Parameters in the order added; a name may be added again, and the first one counts.
    /// </summary>
    public class OAuthInitParamCollection : List<KeyValuePair<string, OAuthInitParam>>
    {
        /// <summary>
        /// Appends without checking the name, so the same name may appear more than once.
        /// </summary>
        public void Add(string strName, OAuthInitParam param)
        {
            Add(new KeyValuePair<string, OAuthInitParam>(strName, param));
        }
    }

    /// <summary>
    /// OAuth 2 code flow: the panel shows the authorization page, the code that comes back is
    /// swapped for tokens, and each request then carries the access token.
    /// </summary>
    public class OAuthAuthenticator : Authenticator
    {
        /// <summary>
        /// The collections are fixed at construction; only their contents can change afterwards.
        /// </summary>
        private readonly OAuthInitParamCollection _initParams;
        private readonly ScopeCollection _scopes;
        /// <summary>
        /// Filled by ReadResultQuery and GetAuthTokens, and read through GetValues and FillValue.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public OAuthAuthenticator(CloudBase parent, OAuthVersion version, OAuthInitParamCollection initParams, ScopeCollection scopes)
            : base(parent)
        {
            Version = version;
            // Null arguments become empty collections, so later loops and _scopes.Text need no
            // null checks.
            _initParams = initParams ?? new OAuthInitParamCollection();
            _scopes = scopes ?? new ScopeCollection();
        }

        /// <summary>
        /// A handler receives the token address with the query parameters of the GetAuthTokens
        /// step.
        /// </summary>
        public event OAuthHandlerEvent BeforeGetAuthTokens;

        public OAuthVersion Version { get; private set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
        public string CallbackUrl { get; set; }
        public string OobCallbackUrl { get; set; }
        public string AccessTokenUrl { get; set; }
        public string AuthorizationUrl { get; set; }
        /// <summary>
        /// Key that GetTokens encrypts with and SetTokens decrypts with; empty keeps the text plain.
        /// </summary>
        public string EncryptionKey { get; set; }
        public IOAuthPanel OAuthPanel { get; set; }
        public ScopeCollection Scopes { get { return _scopes; } }

        /// <summary>
        /// True while the sign-in page is being shown.
        /// </summary>
        public bool Opening { get; private set; }

        /// <summary>
        /// What sign-in returned (code, access_token, refresh_token, expires_in...).
        /// </summary>
        public Dictionary<string, object> Values { get { return _values; } }

        public string GetValues(string strName)
        {
            object value;
            // Missing keys and null values both give an empty string. Other values go through
            // Convert.ToString, so a long expires_in of 3600 reads as "3600".
            return _values.TryGetValue(strName, out value) && value != null ? Convert.ToString(value) : "";
        }

        public override bool CheckForAuthentication()
        {
            // A stored access token is enough to succeed; its expiry is not looked at here.
            if (!string.IsNullOrEmpty(GetValues("access_token")))
                return true;
            // Without a token, the panel is the only way to get one.
            if (OAuthPanel == null)
                throw new InvalidOperationException("No access token and no OAuthPanel to sign in with.");
            // Login acts only while Opening is true, so Opening is set before the panel starts.
            Opening = true;
            try
            {
                OAuthPanel.RequestForPanel(AuthorizationUrl + "?" + RenderParams(OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString), this);
            }
            finally
            {
                // An asynchronous panel returns before sign-in ends, so Opening stays true until
                // Login clears it. A synchronous panel has finished by now, so Opening is cleared
                // here, even if the panel threw.
                if (!OAuthPanel.AsyncPanel)
                    Opening = false;
            }
            // An asynchronous panel always gives false here, and the component is opened later
            // through Login. A synchronous panel gives true only when it left an access token.
            return !OAuthPanel.AsyncPanel && !string.IsNullOrEmpty(GetValues("access_token"));
        }

        /// <summary>
        /// Keeps what the callback address carried (code, state, error...).
        /// </summary>
        public void ReadResultQuery(NameValueCollection resultQuery)
        {
            // Each non-null key overwrites any stored value of the same name; null keys are
            // skipped.
            foreach (string strKey in resultQuery.AllKeys)
                if (strKey != null)
                    _values[strKey] = resultQuery[strKey];
            // Values are stored before this check, so the error and the fields that came with it
            // stay readable in Values after the exception.
            if (!string.IsNullOrEmpty(resultQuery["error"]))
                throw new CloudWebException(HttpStatusCode.Unauthorized, resultQuery["error"]);
        }

        /// <summary>
        /// Swaps the code for tokens. A BeforeGetAuthTokens handler that sets fHandled has done it.
        /// </summary>
        public void GetAuthTokens()
        {
            // This address is only handed to BeforeGetAuthTokens. The request itself posts the
            // Content parameters of the same step.
            string strUrl = AccessTokenUrl + "?" + RenderParams(OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString);
            bool fHandled = false;
            if (BeforeGetAuthTokens != null)
                BeforeGetAuthTokens(this, strUrl, ref fHandled);
            if (fHandled)
                return;
            // Sent as a form body. Example: a GetAuthTokens parameter with the value
            // "{VALUE:code}" sends the code that ReadResultQuery stored.
            string strResponse = Parent.Post(AccessTokenUrl, RenderParams(OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.Content),
                new HttpRequestInfo { DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded" });
            TokenResponse token = JsonComponentUtil.LoadFromJson<TokenResponse>(strResponse, Parent);
            _values["access_token"] = token.AccessToken;
            // A reply without a refresh token leaves any earlier refresh token in place.
            if (!string.IsNullOrEmpty(token.RefreshToken))
                _values["refresh_token"] = token.RefreshToken;
            // Stored here as a long; after a SetTokens round trip, the same key holds a string.
            _values["expires_in"] = token.ExpiresIn;
        }

        /// <summary>
        /// Ends a sign-in started by an asynchronous panel by opening the component.
        /// </summary>
        public void Login()
        {
            // Opening is read and cleared first, so a repeated call, or a call with no sign-in
            // under way, does nothing.
            bool fOpening = Opening;
            Opening = false;
            // Parent must implement IAuthorizable, or the cast throws InvalidCastException.
            if (fOpening && !Parent.Active)
                ((IAuthorizable)Parent).DoLogin();
        }

        public override void Logout()
        {
            // Only stops a pending sign-in from opening the component; tokens stay until Cleanup.
            Opening = false;
        }

        public override void Cleanup()
        {
            // Drops tokens and callback values alike, so the next CheckForAuthentication goes
            // through the panel again.
            _values.Clear();
        }

        public override void RequestAuthentication(ref string strUrl, ref Stream requestStream, HttpRequestInfo httpRequestInfo)
        {
            // Query-capable parameters of the AuthenticationHeaderRequest step are appended to
            // every request address. The stream and the request info are left as they are.
            string strQuery = RenderParams(OAuthRequestSteps.AuthenticationHeaderRequest, OAuthRenderLocation.QueryString);
            // '&' joins an address that already has '?', and '?' starts a new query. Nothing is
            // appended when no parameter matched.
            if (strQuery.Length > 0)
                strUrl += (strUrl.IndexOf('?') > -1 ? "&" : "?") + strQuery;
        }

        public override void RequestAuthentication(HttpWebRequest httpWebRequest)
        {
            // Header-capable parameters of the same step become headers and replace any header of
            // that name. A value that fills to empty, such as "{VALUE:access_token}" before
            // sign-in, is not sent.
            foreach (var param in SelectParams(OAuthRequestSteps.AuthenticationHeaderRequest, OAuthRenderLocation.Header))
                if (!string.IsNullOrEmpty(param.Value))
                    httpWebRequest.Headers[param.Key] = param.Value;
        }

        /// <summary>
        /// The sign-in values as one string, encrypted when EncryptionKey is set, for SetTokens.
        /// </summary>
        public string GetTokens()
        {
            // Every stored value is written as text under its own key.
            RequestParameters rp = new RequestParameters();
            foreach (var pair in _values)
                rp[pair.Key] = Convert.ToString(pair.Value);
            // SetTokens decrypts only when EncryptionKey is set, so both sides need the same key.
            return string.IsNullOrEmpty(EncryptionKey) ? rp.Text : rp.Text.Encrypt(EncryptionKey);
        }

        public void SetTokens(string strTokens)
        {
            // If decryption throws, the old values are still in place, because clearing comes
            // after it.
            if (!string.IsNullOrEmpty(EncryptionKey))
                strTokens = strTokens.Decrypt(EncryptionKey);
            _values.Clear();
            // Read through ReadResultQuery, so saved text that holds an error key throws just as a
            // callback error would.
            ReadResultQuery(HttpValueCollection.ParseQueryString(strTokens));
        }

        /// <summary>
        /// Returns pairs in the order the parameters were added, with placeholders already filled.
        /// </summary>
        private List<KeyValuePair<string, string>> SelectParams(OAuthRequestSteps step, OAuthRenderLocation location)
        {
            var result = new List<KeyValuePair<string, string>>();
            var names = new HashSet<string>();
            foreach (var pair in _initParams)
            {
                OAuthInitParam param = pair.Value;
                // An empty Name falls back to the key the parameter was added under.
                string strName = string.IsNullOrEmpty(param.Name) ? pair.Key : param.Name;
                // names.Add fails for a name already taken, so only the first matching parameter
                // sent under a name is used.
                if (param.Steps != step || (param.RenderLocation & location) == 0 || !names.Add(strName))
                    continue;
                result.Add(new KeyValuePair<string, string>(strName, FillValue(param.Value)));
            }
            return result;
        }

        /// <summary>
        /// The same Text serves as a query string after "?" and as a form body for Post.
        /// </summary>
        private string RenderParams(OAuthRequestSteps step, OAuthRenderLocation location)
        {
            RequestParameters rp = new RequestParameters();
            foreach (var pair in SelectParams(step, location))
                rp[pair.Key] = pair.Value;
            return rp.Text;
        }

        private string FillValue(string strValue)
        {
            // Null and empty values are returned unchanged.
            if (string.IsNullOrEmpty(strValue))
                return strValue;
            // {SCOPETEXT} takes the scope list as joined by ScopeCollection.Text.
            strValue = strValue.Replace("{CLIENTID}", ClientID).Replace("{CLIENTSECRET}", ClientSecret)
                .Replace("{CALLBACKURL}", CallbackUrl).Replace("{SCOPETEXT}", _scopes.Text);
            int nStart;
            // Each pass replaces the first {VALUE:name} with GetValues(name), which is empty for
            // an unknown name. Example: "Bearer {VALUE:access_token}" gives nStart 7 and nEnd 26,
            // so the name is the 12 characters "access_token".
            while ((nStart = strValue.IndexOf("{VALUE:")) > -1)
            {
                int nEnd = strValue.IndexOf('}', nStart);
                string strName = strValue.Substring(nStart + 7, nEnd - nStart - 7);
                strValue = strValue.Substring(0, nStart) + GetValues(strName) + strValue.Substring(nEnd + 1);
            }
            return strValue;
        }

        /// <summary>
        /// Reads the token endpoint's JSON reply; the DataMember names map the snake_case fields to
        /// properties.
        /// </summary>
        [DataContract]
        private class TokenResponse
        {
            [DataMember(Name = "access_token")]
            public string AccessToken { get; set; }
            [DataMember(Name = "refresh_token")]
            public string RefreshToken { get; set; }
            [DataMember(Name = "expires_in")]
            public long ExpiresIn { get; set; }
        }
    }
}
