/*
 * Shared OAuth setup for providers. The constructor leaves Authenticator null for a derived class
 * to supply, requires authentication always and sends form-encoded request bodies. TestTokens
 * checks the current tokens by opening a fresh instance of the same concrete type, so this
 * instance's own connection is not opened or changed. RefreshAccess forwards to
 * InternalRefreshAccess, which here just reports success.
 */
using System;
using System.Net;
using QuariBex.Authentication;

namespace QuariBex.Base
{
    public abstract class CloudOAuthStorageBase : CloudBase
    {
        protected CloudOAuthStorageBase()
        {
            base.Authenticator = null;
            _authenticationRequired = AuthenticationRequired.Always;
            RequestInfo.ContentType = "application/x-www-form-urlencoded";
        }


        public new OAuthAuthenticator Authenticator { get { return (OAuthAuthenticator)base.Authenticator; } }

        public bool RefreshAccess()
        {
            return InternalRefreshAccess();
        }

        public virtual TokensValidation TestTokens()
        {
            try
            {
                // Activator needs a public parameterless constructor on the concrete type. The
                // copy receives this instance's encryption key and tokens. If its Authenticator is
                // still null, the dereference throws and is reported as UnableToValidate.
                var testInstance = (CloudOAuthStorageBase)Activator.CreateInstance(GetType()); 
                testInstance.Authenticator.EncryptionKey = Authenticator.EncryptionKey;
                testInstance.Authenticator.SetTokens(Authenticator.GetTokens());
                testInstance.Open();
                return TokensValidation.TokensAreValid;
            }
            catch (Exception ex)
            {
                // Only an HTTP 401 counts as invalid tokens, whether it arrives as a WebException
                // with a response or as a CloudWebException. Every other failure, including a
                // network error with no response, gives UnableToValidate.
                if (ex is WebException)
                {
                    var response = ((WebException)ex).Response as HttpWebResponse;
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return TokensValidation.InvalidTokensOrExpired;
                    }
                }
                if (ex is CloudWebException && ((CloudWebException)ex).StatusCode == HttpStatusCode.Unauthorized)
                {
                    return TokensValidation.InvalidTokensOrExpired;
                }

                return TokensValidation.UnableToValidate;
            }
        }


        #region protected

        protected override bool CantOpen
        {
            get
            {
                // Both conditions must hold, so Authenticator must be set before this is read.
                return base.CantOpen && Authenticator.Opening;
            }
        }

        protected override bool InternalRefreshAccess()
        {
            return true;
        }

        #endregion
    }
}
