/*
 * Handles BoxDrive's connection plumbing: opening, the OAuth token exchange and refresh, and
 * turning failed responses into exceptions. Each token request posts form fields to the
 * authenticator's AccessTokenUrl without the Authorization header. It then stores access_token,
 * refresh_token and expires_in in the authenticator's Values and sets HeaderParam to "Bearer "
 * plus the new access token. HeaderParam is the parameter rendered as the Authorization header.
 */
using System;
using System.Collections.Generic;
using System.IO;

using QuariBex.Base;
using QuariBex.Authentication;
using QuariBex.Common;

namespace QuariBex.Box
{
	public partial class BoxDrive
	{
    protected override void BeginOpen()
    {
      base.BeginOpen();
      
      // The header is rebuilt from the stored access token on each open, so a token already held
      // in the authenticator's values is used without a new authorization.
      this.HeaderParam.Value = "Bearer " + Authenticator.GetValues("access_token");
    }

    protected override bool OpenInit()
    {
      if(this.OnBeforeOpen())
        return true;

      if(base.OpenInit())
      {
        // Only the first open after construction or after Close builds the root folder collection,
        // with the single entry "0", and calls GetAccountInfo; the result of that call is
        // discarded.
        if (_rootFolders == null)
        {
          _rootFolders = new BoxDriveRootFolderCollection(this);
          _rootFolders.Add("0");
          this.GetAccountInfo();
        }
        OnAfterOpen();
        return true;
      }
      else
        return false;
    }

    protected void InternalBeforeGetOAuth(
      object sender,
      string strUrl,
			ref bool fHandled)
		{
			RequestParameters parameters = new RequestParameters();
			parameters["code"] = this.Authenticator.GetValues("code");
			parameters["client_id"] = this.Authenticator.ClientID;
			parameters["client_secret"] = this.Authenticator.ClientSecret;
			parameters["redirect_uri"] = this.Authenticator.CallbackUrl;
			parameters["grant_type"] = "authorization_code";
			// DontSendAuthorization keeps the bearer header off the token request itself.
			string strResponse = this.Post(this.Authenticator.AccessTokenUrl, parameters.Text, new HttpRequestInfo { DontSendAuthorization = true });
			OAuthToken token = JsonComponentUtil.LoadFromJson<OAuthToken>(strResponse, this);
      
			((OAuthAuthenticator)sender).Values["access_token"] = token.AccessToken;
			((OAuthAuthenticator)sender).Values["refresh_token"] = token.RefreshToken;
			((OAuthAuthenticator)sender).Values["expires_in"] = token.ExpiresIn.ToString();
      this.HeaderParam.Value = "Bearer " + token.AccessToken;
			fHandled = true;
		}
		
		protected override bool InternalRefreshAccess()
		{
      try
      {
        RequestParameters parameters = new RequestParameters();
        parameters["grant_type"] = "refresh_token";
        parameters["client_id"] = Authenticator.ClientID;
        parameters["client_secret"] = Authenticator.ClientSecret;
        parameters["refresh_token"] = Authenticator.GetValues("refresh_token");
        parameters["redirect_uri"] = Authenticator.CallbackUrl;
        
				// The header is cleared before the refresh post. If the post or the parsing
				// throws, the header stays null and the method returns false.
				this.HeaderParam.Value = null;
        string strResult = this.Post(Authenticator.AccessTokenUrl, parameters.Text, new HttpRequestInfo { DontSendAuthorization = true });
        OAuthToken oauthtoken = JsonComponentUtil.LoadFromJson<OAuthToken>(strResult, this);
        
        Authenticator.Values["access_token"] = oauthtoken.AccessToken;
        Authenticator.Values["refresh_token"] = oauthtoken.RefreshToken;
        Authenticator.Values["expires_in"] = oauthtoken.ExpiresIn.ToString();
        this.HeaderParam.Value = "Bearer " + oauthtoken.AccessToken;
			  return true;
      }
      catch
      {
        return false;
      }
    }

		/// <summary>
		/// Always throws. The body is read into a string first so it can serve both for JSON
		/// parsing and, when parsing fails, as the raw message of the CloudWebException.
		/// </summary>
		protected override void ProcessError(CloudResponse cloudResponse, Stream responseStream)
		{
			CloudStringStream stream = new CloudStringStream();
			responseStream.CopyTo(stream);

			ErrorResponse jsonError;
			try
			{
				jsonError = JsonComponentUtil.LoadFromJson<ErrorResponse>(stream.StringData, this);
			}
			catch
			{
				throw new CloudWebException(cloudResponse.StatusCode, stream.StringData);
			}

			throw new CloudWebException(cloudResponse.StatusCode, jsonError.Message, jsonError.Status);
		}
	}
}
