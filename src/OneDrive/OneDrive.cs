/*
 * Implements the storage operations against the service's REST API, behind an OAuth 2 sign-in. The
 * constructor registers the parameters for each sign-in step plus one header parameter,
 * HeaderParam, whose value BeginOpen, OpenInit and InternalRefreshAccess rewrite to "Bearer " and
 * the current access token. Most public item methods check their arguments, call a protected
 * request helper that first calls RequiredActiveState, and, where the service returns metadata,
 * load it back into the item passed in. Open must succeed before those helpers run, and Close
 * drops the root folder list so the next open rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.ComponentModel;

using QuariBex.Base;
using QuariBex.Common;
using QuariBex.Authentication;

namespace QuariBex.OneDrive
{
    [DesignTimeVisible(true)]
    public class OneDrive : CloudOAuthStorage<OneDriveItem, OneDriveRootFolder>
    {
        #region FIELD(S)

        /// <summary>
        /// Every request URL in this class is built from this base, except the token endpoint,
        /// paging links and upload session URLs.
        /// </summary>
        public const string ApiBase = "https://api.onedrive.com/v1.0";

        #endregion

        #region PROPERTY(IES)

        /// <summary>
        /// Kept as a property because it is the same object registered under "Authorization" in the
        /// constructor, so setting its Value later changes the header that is sent without
        /// rebuilding the parameter collection.
        /// </summary>
        protected OAuthInitParam HeaderParam { get; set; }

        #endregion

        #region CONSTRUCTOR(S)

        public OneDrive()
        {
            // Only these two scopes are requested; OpenInit checks them by making a real request
            // after the first sign-in.
            ScopeCollection scopes = new ScopeCollection();
            scopes.Add("wl.offline_access");
            scopes.Add("wl.skydrive_update");

            OAuthInitParamCollection initParams = new OAuthInitParamCollection();
            // Parameters for the authorization step; each one is rendered into both the query
            // string and the content.
            initParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}",
                OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("response_type", new OAuthInitParam("", "code", 
                OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("display", new OAuthInitParam("", "touch", OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto)); //Required twice: it's not a mistake
            initParams.Add("scope", new OAuthInitParam("", "{SCOPETEXT}", OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("state", new OAuthInitParam("", "STATE", OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, 
                UrlEncodingType.Auto));

            // Parameters for the token step; InternalBeforeGetOAuth posts that step's query text
            // itself instead of letting the authenticator send it.
            initParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, 
                UrlEncodingType.Auto));
            initParams.Add("client_secret", new OAuthInitParam("", "{CLIENTSECRET}", OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("code", new OAuthInitParam("", "{VALUE:code}", OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content,
                UrlEncodingType.Auto));
            initParams.Add("grant_type", new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, 
                UrlEncodingType.Auto));
            // Starts with an empty value because no access token exists yet; it is filled once
            // tokens are stored.
            HeaderParam = new OAuthInitParam("", "", OAuthRequestSteps.AuthenticationHeaderRequest,
                OAuthRenderLocation.Header,
                UrlEncodingType.Auto);
            initParams.Add("Authorization", HeaderParam);

            _authenticator = new OAuthAuthenticator(this, OAuthVersion.V2, initParams, scopes);
            Authenticator.CallbackUrl = "https://login.live.com/oauth20_desktop.srf";
            Authenticator.AccessTokenUrl = "https://login.live.com/oauth20_token.srf";
            Authenticator.AuthorizationUrl = "https://login.live.com/oauth20_authorize.srf";
            // The handler performs the code-for-token exchange and marks it handled.
            Authenticator.BeforeGetAuthTokens += new OAuthHandlerEvent(InternalBeforeGetOAuth);
            RequestInfo.ContentType = ""; //Form data is not supported

            // GetFileList turns this off for the duration of each paging request and then restores
            // it.
            AddNoCacheUrlParam = true;
        }

        #endregion

        #region METHOD(S)

        #region PUBLIC

        public override void Open()
        {
            // EndOpen sits in finally, so it runs on every exit: the CantOpen return, the Active
            // return, normal completion and exceptions.
            try
            {
                if (CantOpen)
                    return;

                BeginOpen();

                // An instance that is already active only has its header refreshed from the stored
                // token by BeginOpen and skips OpenInit.
                if (Active)
                    return;

                OpenInit();
            }
            finally
            {
                EndOpen();
            }
        }

        public override void Close()
        {
            base.Close();

            // OpenInit builds root folders only while this is null, so clearing it makes the next
            // open create a fresh root and re-check access.
            _rootFolders = null; //clear all local items
        }

        public override CloudStorageItemCollection<OneDriveItem> GetList(string strPathID)
        {
            // GetFileList has already followed every page, so the collection holds all children,
            // each item parented to the new collection.
            MetaDataCollection metaDataCollection = GetFileList(strPathID);

            OneDriveItemCollection collection = new OneDriveItemCollection();
            collection.LoadFromMetaData(metaDataCollection);
            return collection;
        }

        public override void Copy(OneDriveItem itemToCopy, string strTarget)
        {
            if (itemToCopy == null)
                throw new ArgumentNullException("itemToCopy");

            if (string.IsNullOrEmpty(strTarget))
                throw new ArgumentNullException("strTarget");

            // The result is loaded into a new, unparented item; itemToCopy is not changed.
            MetaData metaData = CopyFile(itemToCopy.MetaData.ID, strTarget);
            OneDriveItem copiedItem = new OneDriveItem(null);
            copiedItem.LoadFromMetaData(metaData);
        }

        public override void Move(OneDriveItem itemToMove, string strTarget)
        {
            if (itemToMove == null)
                throw new ArgumentNullException("itemToMove");

            if (string.IsNullOrEmpty(strTarget))
                throw new ArgumentNullException("strTarget");

            MetaData metaData = MoveFile(itemToMove.MetaData.ID, strTarget);
            itemToMove.LoadFromMetaData(metaData);
        }

        public override void Upload(OneDriveItem itemToUpload)
        {
            if (itemToUpload == null)
                throw new ArgumentNullException("itemToUpload");

            // A folder item is created rather than uploaded; a file goes through UploadFile and
            // then an optional time patch.
            if (ItemType.Folder == itemToUpload.ItemType)
                CreateFolder(itemToUpload);
            else
            {
                MetaData metaData = UploadFile(itemToUpload.ParentID, itemToUpload.Name, itemToUpload.LoadStream);
                itemToUpload.LoadFromMetaData(metaData);

                // The upload sends no timestamps, so the stream times are applied by a second
                // PATCH, sending back the name from the upload response unchanged.
                if (itemToUpload.StreamCreated != null || itemToUpload.StreamLastModified != null)
                {
                    metaData = Patch(itemToUpload.MetaData.ID, metaData.Name,
                        itemToUpload.StreamCreated, itemToUpload.StreamLastModified);
                    itemToUpload.LoadFromMetaData(metaData);
                }
            }
        }

        public override void Update(OneDriveItem itemToUpdate)
        {
            if (itemToUpdate == null)
                throw new ArgumentNullException("itemToUpdate");

            // Folders have no content, so updating one returns without any request.
            if (ItemType.Folder == itemToUpdate.ItemType)
                return;

            MetaData metaData = UploadFile(itemToUpdate.ParentID, itemToUpdate.Name, itemToUpdate.LoadStream);
            itemToUpdate.LoadFromMetaData(metaData);

            if (itemToUpdate.StreamCreated != null || itemToUpdate.StreamLastModified != null)
            {
                // Unlike Upload, no new name is passed here; only the two times go to Patch.
                metaData = Patch(itemToUpdate.MetaData.ID, null,
                    itemToUpdate.StreamCreated, itemToUpdate.StreamLastModified);
                itemToUpdate.LoadFromMetaData(metaData);
            }
        }

        public override void Download(OneDriveItem itemToDownload)
        {
            if (itemToDownload == null)
                throw new ArgumentNullException("item");

            // The content is written into the item's LoadStream.
            DownloadFile(itemToDownload.MetaData.ID, itemToDownload.LoadStream);
        }

        public override void CreateFolder(OneDriveItem itemToCreate)
        {
            if (itemToCreate == null)
                throw new ArgumentNullException("itemToCreate");

            MetaData metaData = CreateFolder(itemToCreate.ParentID, itemToCreate.Name);
            itemToCreate.LoadFromMetaData(metaData);
        }

        public override void RemoveFolder(OneDriveItem itemToRemove)
        {
            if (itemToRemove == null)
                throw new ArgumentNullException("itemToRemove");

            DeleteItem(itemToRemove.MetaData.ID);
        }

        public override void DeleteFile(OneDriveItem itemToDelete)
        {
            if (itemToDelete == null)
                throw new ArgumentNullException("itemToDelete");

            DeleteItem(itemToDelete.MetaData.ID);
        }

        public override void Rename(OneDriveItem itemToRename, string strNewName)
        {
            if (itemToRename == null)
                throw new ArgumentNullException("itemToRename");

            if (string.IsNullOrEmpty(strNewName))
                throw new ArgumentNullException("strNewName");

            MetaData metaData = Patch(itemToRename.MetaData.ID, strNewName);
            itemToRename.LoadFromMetaData(metaData);
        }

        public override void SetFileTime(OneDriveItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            if (itemToSet == null)
                throw new ArgumentNullException("itemToSet");

            MetaData metaData = Patch(itemToSet.MetaData.ID, null, dateTimeCreated, dateTimeLastModified);
            itemToSet.LoadFromMetaData(metaData);
        }

        public override ShareResult GetShare(OneDriveItem itemToShare,
            ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
        {
            if (itemToShare == null)
                throw new ArgumentNullException("itemToShare");

            RequiredActiveState();

            // A public share is a view link for anyone; any other visibility keeps the link
            // within the organization.
            SharingLink sharingLink = new SharingLink
            {
                Type = SharingLinkType.View,
                Scope = visibility == ShareVisibility.Public ? SharingLinkScope.Anonymous : SharingLinkScope.Organization
            };
            Permission permission = JsonComponentUtil.LoadFromJson<Permission>(
                Post(ApiBase + "/drive/items/" + itemToShare.MetaData.ID + "/action.createLink",
                    JsonComponentUtil.GetJsonFrom(sharingLink, true), new HttpRequestInfo() { ContentType = "application/json" }), this);
            return new ShareResult { Link = permission.Link.WebUrl, Visibility = visibility };
        }

        /// <summary>
        /// Totals the service leaves out become 0; for example Total 5000 and Used 1200 give
        /// Remaining 3800.
        /// </summary>
        public override StorageInfo GetStorageInfo()
        {
            StorageInfo info = new StorageInfo();

            Drive drive = JsonComponentUtil.LoadFromJson<Drive>(Get(ApiBase + "/drive"));
            Quota quota = drive.Quota;

            info.Total = quota.Total.GetValueOrDefault();
            info.Used = quota.Used.GetValueOrDefault();
            info.Remaining = info.Total - info.Used;

            return info;
        }
        #endregion

        #region INTERNAL

        protected MetaDataCollection GetFileList(string strPathID)
        {
            if (string.IsNullOrEmpty(strPathID))
                throw new ArgumentNullException("strPathID");

            RequiredActiveState();

            // The service returns children one page at a time; each page may carry a NextLink to
            // the following page.
            ValueObject<MetaDataCollection> data = JsonComponentUtil.LoadFromJson<ValueObject<MetaDataCollection>>(
                Get(ApiBase + "/drive/items/" + strPathID + "/children"), this);

            MetaDataCollection resultMetaDataCollection = data.Value;
            // Pages are appended until a response has no NextLink, so a large folder costs one
            // request per page.
            while (data.NextLink != null)
            {
                // NextLink is a complete URL from the service, so the no-cache flag is switched
                // off while it is requested and then set back.
                bool fSaveNoCacheUrlParam = AddNoCacheUrlParam;
                AddNoCacheUrlParam = false;
                string dataString = Get(data.NextLink);
                AddNoCacheUrlParam = fSaveNoCacheUrlParam;

                data = JsonComponentUtil.LoadFromJson<ValueObject<MetaDataCollection>>(dataString, this);
                resultMetaDataCollection.AddRange(data.Value);
            }

            return resultMetaDataCollection;
        }

        protected void DownloadFile(string strFileID, Stream stream)
        {
            if (string.IsNullOrEmpty(strFileID))
                throw new ArgumentNullException("strFileID");

            if (stream == null)
                throw new ArgumentNullException("stream");

            RequiredActiveState();

            string downloadUrl = "";
            // A value starting with "/" is a path under the drive root and is URL-encoded into the
            // root path form, each name on its own with the slashes kept; any other value is used
            // as an item ID.
            if (strFileID.StartsWith("/"))
                downloadUrl = ApiBase + "/drive/root:" + CloudBase.UrlEncode3986(strFileID).Replace("%2F", "/") + ":/content";
            else
                downloadUrl = ApiBase + "/drive/items/" + strFileID + "/content";

            Get(downloadUrl, stream);
        }

        protected MetaData UploadFile(string strPathIDParent, string strFileName, Stream stream,
            OverwriteType overwriteType = OverwriteType.True)
        {
            if (string.IsNullOrEmpty(strPathIDParent))
                throw new ArgumentNullException("strPathIDParent");

            if (string.IsNullOrEmpty(strFileName))
                throw new ArgumentNullException("strFileName");

            RequiredActiveState();

            CloudStringStream responseStream = new CloudStringStream();
            // Streams under 1 MiB (1048576 bytes) go in one PUT; a stream of exactly 1048576 bytes
            // or more takes the chunked session path.
            if (stream.Length < 1024 * 1024)
            {
                Put(ApiBase + "/drive/items/" + strPathIDParent + "/children/" +
                    CloudBase.UrlEncode3986(strFileName) + "/content",
                    stream, responseStream,
                    new HttpRequestInfo() { ContentType = "text/plain" });
            }
            else
            {
                int nChunkSize = 1024 * 1024;
                int nChunkRead = 0;
                byte[] buffer = new byte[nChunkSize];
                long lStart = 0;
                long lEnd = 0;

                // The session request names the file and asks for replace on conflict, then
                // returns the URL that the chunks are sent to.
                UploadSession uploadSession = JsonComponentUtil.LoadFromJson<UploadSession>(
                    Post(ApiBase + "/drive/items/" + strPathIDParent + ":/" + CloudBase.UrlEncode3986(strFileName) +
                        ":/upload.createSession",
                            JsonComponentUtil.GetJsonFrom(new UploadItem(strFileName), true),
                            new HttpRequestInfo() { ContentType = "application/json" }),
                    this);

                // Chunks are sent to the session URL without the bearer header.
                HttpRequestInfo chunkRequestInfo = new HttpRequestInfo();
                chunkRequestInfo.DontSendAuthorization = true;

                // Each pass reads up to 1048576 bytes from the stream's current position and sends
                // them as one chunk.
                while ((nChunkRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    MemoryStream chunk = new MemoryStream(nChunkRead);
                    chunk.Write(buffer, 0, nChunkRead);

                    // For a 2621440-byte file the headers are "bytes 0-1048575/2621440", then
                    // "1048576-2097151", then "2097152-2621439".
                    lEnd = lStart + nChunkRead - 1;

                    chunkRequestInfo.Headers["Content-Range"] = "bytes " + lStart.ToString() + "-" + lEnd.ToString() + "/" +
                        stream.Length.ToString();

                    CloudResponse result = Put(uploadSession.UploadUrl, chunk, responseStream, chunkRequestInfo);
                    // OK or Created ends the upload, and that response holds the item metadata;
                    // Accepted means the service wants more bytes.
                    if (HttpStatusCode.OK == result.StatusCode || HttpStatusCode.Created == result.StatusCode)
                        break;
                    else if (HttpStatusCode.Accepted == result.StatusCode)
                    {
                        //Continue to server
                        UploadChunkResult uploadChunkResult = JsonComponentUtil.LoadFromJson<UploadChunkResult>(
                            responseStream.StringData, this);

                        // The first expected range, such as "1048576-", gives the next start
                        // offset 1048576, and the stream is repositioned there so the next chunk
                        // starts where the service asks.
                        lStart = Convert.ToInt64(uploadChunkResult.NextExpectedRanges[0].Split('-')[0].Trim());
                        stream.Seek(lStart, SeekOrigin.Begin);
                    }
                    else if (!OnError(result, responseStream))
                        ProcessError(result, responseStream);
                }
            }

            // The response from the single PUT or the last chunk is parsed into the item's
            // metadata.
            return JsonComponentUtil.LoadFromJson<MetaData>(responseStream.StringData, this);
        }

        protected MetaData Patch(string strPathID, string strName = null,
            DateTime? dateTimeCreated = null, DateTime? dateTimeLastModified = null)
        {
            if (string.IsNullOrEmpty(strPathID))
                throw new ArgumentNullException("strPathID");

            RequiredActiveState();

            // One PatchInfo carries the optional name and both optional times, so rename and time
            // changes share this request.
            PatchInfo patchInfo = new PatchInfo(strName, dateTimeCreated, dateTimeLastModified);
            string dataString;
            int nRetryCount = 0;
            while (true)
            {
                try
                {
                    dataString = base.Patch(ApiBase + "/drive/items/" + strPathID,
                        JsonComponentUtil.GetJsonFrom(patchInfo, true), new HttpRequestInfo() { ContentType = "application/json" });
                }
                catch (CloudWebException e)
                {
                    // A Conflict status is retried at once with the same body: up to five retries,
                    // so six attempts in all, before the exception is rethrown; any other status
                    // is rethrown at once.
                    if (HttpStatusCode.Conflict == e.StatusCode)
                    {
                        if (nRetryCount++ < 5)
                            continue;
                    }

                    throw e;
                }

                break;
            }

            return JsonComponentUtil.LoadFromJson<MetaData>(dataString, this);
        }

        protected MetaData CreateFolder(string strPathIDParent, string strName)
        {
            if (string.IsNullOrEmpty(strPathIDParent))
                throw new ArgumentNullException("strPathIDParent");

            if (string.IsNullOrEmpty(strName))
                throw new ArgumentNullException("strName");

            RequiredActiveState();

            // The folder is created by POSTing to the parent's children list, and the service's
            // metadata for the new folder is returned.
            CreateFolder createFolder = new CreateFolder(strName);
            return JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/drive/items/" + strPathIDParent + "/children",
                    JsonComponentUtil.GetJsonFrom(createFolder, true), new HttpRequestInfo() { ContentType = "application/json" }), this);
        }

        protected bool DeleteItem(string strPathID)
        {
            if (string.IsNullOrEmpty(strPathID))
                throw new ArgumentNullException("strPathID");

            RequiredActiveState();

            Delete(ApiBase + "/drive/items/" + strPathID);
            // Returns true whenever Delete returns; failures surface as exceptions.
            return true;
        }

        protected MetaData CopyFile(string strSource, string strTargetFolder)
        {
            if (string.IsNullOrEmpty(strSource))
                throw new ArgumentNullException("strSource");

            RequiredActiveState();

            // The copy is made in the folder that the parentReference names.
            return JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/drive/items/" + strSource + "/action.copy",
                    JsonComponentUtil.GetJsonFrom(new ParentReferenceInfo(strTargetFolder), true), new HttpRequestInfo() { ContentType = "application/json" }), this);
        }

        public MetaData MoveFile(string strSource, string strTargetFolder)
        {
            if (string.IsNullOrEmpty(strSource))
                throw new ArgumentNullException("strSource");

            RequiredActiveState();

            // A move is an update of the item's parentReference.
            return JsonComponentUtil.LoadFromJson<MetaData>(
                base.Patch(ApiBase + "/drive/items/" + strSource,
                    JsonComponentUtil.GetJsonFrom(new ParentReferenceInfo(strTargetFolder), true), new HttpRequestInfo() { ContentType = "application/json" }), this);
        }

        protected T GetValueObject<T>(string strUrl)
        {
            RequiredActiveState();

            // Unwraps the "value" member of the service's wrapper object for a single request,
            // without paging.
            return JsonComponentUtil.LoadFromJson<ValueObject<T>>(Get(strUrl), this).Value;
        }

        protected override void BeginOpen()
        {
            base.BeginOpen();

            // Rebuilt on every open so an already active instance still sends the current stored
            // token.
            HeaderParam.Value = "Bearer " + Authenticator.GetValues("access_token");
        }

        protected override bool OpenInit()
        {
            // When OnBeforeOpen returns true, the open counts as successful without base.OpenInit
            // or root setup.
            if (OnBeforeOpen())
                return true;

            if (base.OpenInit())
            {
                // Root setup runs only once per open cycle, because Close sets _rootFolders back
                // to null.
                if (_rootFolders == null)
                {
                    _rootFolders = new OneDriveRootFolderCollection(this);
                    _rootFolders.Add("root");

                    // Set before GetStorageInfo so that request carries the token base.OpenInit
                    // has just left in the authenticator.
                    HeaderParam.Value = "Bearer " + Authenticator.GetValues("access_token");

                    //Test all needed scopes
                    GetStorageInfo();
                }

                OnAfterOpen();

                return true;
            }

            return false;
        }

        protected void InternalBeforeGetOAuth(object sender, string strUrl, ref bool fHandled)
        {
            // Keeps the text after the first "?" as the form body; a URL without "?" gives IndexOf
            // -1, so the whole string is posted.
            string strRequest = strUrl.Substring(strUrl.IndexOf('?') + 1);

            // The token request goes out without an Authorization header and as form data, and the
            // four returned values are stored on the authenticator that raised the event.
            OAuthToken token = JsonComponentUtil.LoadFromJson<OAuthToken>(Post(Authenticator.AccessTokenUrl,
                strRequest, new HttpRequestInfo() { DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded" }), this);

            ((OAuthAuthenticator)sender).Values["refresh_token"] = token.RefreshToken;
            ((OAuthAuthenticator)sender).Values["access_token"] = token.AccessToken;
            ((OAuthAuthenticator)sender).Values["expires_in"] = token.ExpiresIn;
            ((OAuthAuthenticator)sender).Values["authentication_token"] = token.AuthenticationToken;

            // Marks the token step as done here.
            fHandled = true;
        }

        protected override bool InternalRefreshAccess()
        {
            try
            {
                // Builds a refresh_token grant from the stored client values, code, callback URL
                // and refresh token.
                RequestParameters requestParameters = new RequestParameters();
                requestParameters["client_id"] = Authenticator.ClientID;
                requestParameters["client_secret"] = Authenticator.ClientSecret;
                requestParameters["code"] = Authenticator.GetValues("code");
                requestParameters["redirect_uri"] = Authenticator.CallbackUrl;
                requestParameters["refresh_token"] = Authenticator.GetValues("refresh_token");
                requestParameters["grant_type"] = "refresh_token";

                // The header stays empty while the refresh runs, and it is set only after a new
                // token arrives.
                HeaderParam.Value = null;

                OAuthToken token = JsonComponentUtil.LoadFromJson<OAuthToken>(Post(Authenticator.AccessTokenUrl,
                    requestParameters.Text, new HttpRequestInfo() { DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded" }), this);
                Authenticator.Values["refresh_token"] = token.RefreshToken;
                Authenticator.Values["access_token"] = token.AccessToken;
                Authenticator.Values["expires_in"] = token.ExpiresIn;
                Authenticator.Values["authentication_token"] = token.AuthenticationToken;

                // Later requests use the new access token straight away.
                HeaderParam.Value = "Bearer " + token.AccessToken;

                return true;
            }
            catch
            {
                // Any failure, including a bad response, reports false; the header then stays null
                // until the next open or refresh.
                return false;
            }
        }

        protected override void ProcessError(CloudResponse cloudResponse, Stream responseStream)
        {
            // The body is copied into a string stream so it can be parsed and still quoted in the
            // exception.
            CloudStringStream stream = new CloudStringStream();
            responseStream.CopyTo(stream);

            ErrorResponse response;
            try
            {
                // Every path through this method throws: with the service's error message and code
                // when the body parses, or else with the raw body text.
                response = JsonComponentUtil.LoadFromJson<ErrorResponse>(stream.StringData, this);
            }
            catch
            {
                throw new CloudWebException(cloudResponse.StatusCode, stream.StringData);
            }
            throw new CloudWebException(cloudResponse.StatusCode, response.Error.Message, response.Error.Code);
        }

        #endregion

        #endregion
    }
}
