/*
 * Connects a cloud storage component to the OneDrive REST API. The constructor configures OAuth 2
 * sign-in. The public item operations check their arguments and pass item IDs to protected
 * helpers. Those helpers build URLs under ApiBase, send GET, PUT, POST, PATCH or DELETE requests,
 * and parse the JSON reply into MetaData, which the caller loads back into the item. Open runs
 * OpenInit, which builds a single root folder with ID "root" on first open, and Close discards it.
 * Token exchange and refresh results are written into the authenticator's Values, and error
 * replies become CloudWebException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using QuariBex.Authentication;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.OneDrive
{
    [DesignTimeVisible(true)]
    public class OneDrive : CloudOAuthStorage<OneDriveItem, OneDriveRootFolder>
    {
        public const string ApiBase = "https://api.onedrive.com/v1.0";

        /// <summary>
        /// Scopes and request parameters are collected first and handed to a new
        /// OAuthAuthenticator; only after that are the endpoint URLs and the token hook set through
        /// the Authenticator property.
        /// </summary>
        public OneDrive()
        {
            ScopeCollection objScopes = new ScopeCollection();
            objScopes.Add("wl.offline_access");
            objScopes.Add("wl.skydrive_update");

            // Entries added without a step argument form one set, and later entries name the step
            // they belong to, so a key such as client_id appears once per step with its own value.
            OAuthInitParamCollection objInitParams = new OAuthInitParamCollection();
            objInitParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}"));
            objInitParams.Add("response_type", new OAuthInitParam("", "code"));
            objInitParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}"));
            objInitParams.Add("display", new OAuthInitParam("", "touch"));
            objInitParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}"));
            objInitParams.Add("scope", new OAuthInitParam("", "{SCOPETEXT}"));
            objInitParams.Add("state", new OAuthInitParam("", "STATE"));
            objInitParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.GetAuthTokens));
            objInitParams.Add("client_secret", new OAuthInitParam("", "{CLIENTSECRET}", OAuthRequestSteps.GetAuthTokens));
            objInitParams.Add("code", new OAuthInitParam("", "{VALUE:code}", OAuthRequestSteps.GetAuthTokens));
            objInitParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.GetAuthTokens));
            objInitParams.Add("grant_type", new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens));
            objInitParams.Add("access_token", new OAuthInitParam("", "{VALUE:access_token}", OAuthRequestSteps.AuthenticationHeaderRequest));


            this._authenticator = new OAuthAuthenticator(this, OAuthVersion.V2, objInitParams, objScopes);

            this.Authenticator.CallbackUrl = "https://login.live.com/oauth20_desktop.srf";
            this.Authenticator.AccessTokenUrl = "https://login.live.com/oauth20_token.srf";
            this.Authenticator.AuthorizationUrl = "https://login.live.com/oauth20_authorize.srf";

            // The token exchange goes through InternalBeforeGetOAuth, which posts the request
            // itself and marks the event handled.
            this.Authenticator.BeforeGetAuthTokens += new OAuthHandlerEvent(this.InternalBeforeGetOAuth);

            // No default content type is sent, because each post, put and patch passes its own
            // HttpRequestInfo. The no-cache URL parameter is on by default, and GetFileList turns
            // it off only while following next-page links.
            this.RequestInfo.ContentType = "";
            this.AddNoCacheUrlParam = true;
        }

        /// <summary>
        /// The finally block runs EndOpen on every way out of the try, including the early returns
        /// and an exception from OpenInit. OpenInit itself runs only when the component may open
        /// and is not already active.
        /// </summary>
        public override void Open()
        {
            try
            {
                if (this.CantOpen) return;

                this.BeginOpen();

                if (this.Active) return;

                this.OpenInit();
            }
            finally
            {
                this.EndOpen();
            }
        }

        /// <summary>
        /// Clearing _rootFolders after base.Close makes the next OpenInit build a new root
        /// collection and query storage info again, instead of reusing items from the earlier
        /// session.
        /// </summary>
        public override void Close()
        {
            base.Close();

            this._rootFolders = null;
        }

        /// <summary>
        /// Returns every page of the folder's children in a new collection, and each item is
        /// parented to that new collection.
        /// </summary>
        public override CloudStorageItemCollection<OneDriveItem> GetList(string strPathID)
        {
            MetaDataCollection objMetadataCollection = GetFileList(strPathID);

            OneDriveItemCollection objItemCollection = new OneDriveItemCollection();

            objItemCollection.LoadFromMetaData(objMetadataCollection);

            return objItemCollection;
        }

        public override void Copy(OneDriveItem itemToCopy, string strTarget)
        {
            if (itemToCopy == null) throw new ArgumentNullException("itemToCopy");
            if (string.IsNullOrEmpty(strTarget)) throw new ArgumentNullException("strTarget");

            MetaData objMetadata = this.CopyFile(itemToCopy.MetaData.ID, strTarget);
            var objItem = new OneDriveItem(null);
            objItem.LoadFromMetaData(objMetadata);
        }

        public override void Move(OneDriveItem itemToMove, string strTarget)
        {
            if (itemToMove == null) throw new ArgumentNullException("itemToMove");
            if (string.IsNullOrEmpty(strTarget)) throw new ArgumentNullException("strTarget");

            MetaData objMetadata = this.MoveFile(itemToMove.MetaData.ID, strTarget);
            itemToMove.LoadFromMetaData(objMetadata);
        }

        /// <summary>
        /// Folders go through CreateFolder. Files are uploaded by name into ParentID from
        /// LoadStream. UploadFile takes no dates, so when stream times are set a second PATCH
        /// applies them, and the item is reloaded from that reply.
        /// </summary>
        public override void Upload(OneDriveItem itemToUpload)
        {
            if (itemToUpload == null) throw new ArgumentNullException("itemToUpload");

            if (ItemType.Folder == itemToUpload.ItemType)
            {
                this.CreateFolder(itemToUpload);
            }
            else
            {
                MetaData objMetadata = this.UploadFile(itemToUpload.ParentID, itemToUpload.Name, itemToUpload.LoadStream);
                itemToUpload.LoadFromMetaData(objMetadata);

                if ((itemToUpload.StreamCreated != null) || (itemToUpload.StreamLastModified != null))
                {
                    // The name is null so only the times change. The ID comes from the metadata
                    // just loaded from the upload reply, so that load has to happen before this
                    // call.
                    objMetadata = this.Patch(itemToUpload.MetaData.ID, null, itemToUpload.StreamCreated, itemToUpload.StreamLastModified);
                    itemToUpload.LoadFromMetaData(objMetadata);
                }
            }
        }

        /// <summary>
        /// Folders return without any request. Files follow the same upload-then-patch sequence as
        /// Upload, which replaces the content under the same parent and name.
        /// </summary>
        public override void Update(OneDriveItem itemToUpdate)
        {
            if (itemToUpdate == null) throw new ArgumentNullException("itemToUpdate");

            if (ItemType.Folder == itemToUpdate.ItemType) return;

            MetaData objMetadata = this.UploadFile(itemToUpdate.ParentID, itemToUpdate.Name, itemToUpdate.LoadStream);
            itemToUpdate.LoadFromMetaData(objMetadata);

            if ((itemToUpdate.StreamCreated != null) || (itemToUpdate.StreamLastModified != null))
            {
                objMetadata = this.Patch(itemToUpdate.MetaData.ID, null, itemToUpdate.StreamCreated, itemToUpdate.StreamLastModified);
                itemToUpdate.LoadFromMetaData(objMetadata);
            }
        }

        public override void Download(OneDriveItem itemToDownload)
        {
            if (itemToDownload == null) throw new ArgumentNullException("item");

            this.DownloadFile(itemToDownload.MetaData.ID, itemToDownload.LoadStream);
        }

        /// <summary>
        /// ParentID is the root ID for items directly in a root collection. Loading the reply gives
        /// the item its server ID.
        /// </summary>
        public override void CreateFolder(OneDriveItem itemToCreate)
        {
            if (itemToCreate == null) throw new ArgumentNullException("itemToCreate");

            MetaData objMetadata = this.CreateFolder(itemToCreate.ParentID, itemToCreate.Name);
            itemToCreate.LoadFromMetaData(objMetadata);
        }

        public override void RemoveFolder(OneDriveItem itemToRemove)
        {
            if (itemToRemove == null) throw new ArgumentNullException("itemToRemove");

            this.DeleteItem(itemToRemove.MetaData.ID);
        }

        public override void DeleteFile(OneDriveItem itemToDelete)
        {
            if (itemToDelete == null) throw new ArgumentNullException("itemToDelete");

            this.DeleteItem(itemToDelete.MetaData.ID);
        }

        public override void Rename(OneDriveItem itemToRename, string strNewName)
        {
            if (itemToRename == null) throw new ArgumentNullException("itemToRename");
            if (string.IsNullOrEmpty(strNewName)) throw new ArgumentNullException("strNewName");

            MetaData objMetadata = this.Patch(itemToRename.MetaData.ID, strName: strNewName);
            itemToRename.LoadFromMetaData(objMetadata);
        }

        public override void SetFileTime(OneDriveItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            if (itemToSet == null) throw new ArgumentNullException("itemToSet");

            MetaData objMetadata = this.Patch(itemToSet.MetaData.ID, dateTimeCreated: dateTimeCreated, dateTimeLastModified: dateTimeLastModified);
            itemToSet.LoadFromMetaData(objMetadata);
        }

        public override ShareResult GetShare(OneDriveItem itemToShare, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
        {
            throw new NotImplementedException("GetShare");
        }

        /// <summary>
        /// Missing quota values become 0. For example, a total of 5000 and a used value of 1200
        /// give Remaining 3400. It does not call RequiredActiveState, and OpenInit calls it while
        /// opening.
        /// </summary>
        public override StorageInfo GetStorageInfo()
        {
            StorageInfo objStorageInfo = new StorageInfo();

            var objDrive = JsonComponentUtil.LoadFromJson<Drive>(Get(OneDrive.ApiBase + @"/drive"), null);
            var objQuota = objDrive.Quota;

            objStorageInfo.Total = objQuota.Total ?? 0;
            objStorageInfo.Used = objQuota.Used ?? 0;
            objStorageInfo.Remaining = objStorageInfo.Total - objStorageInfo.Used;

            return objStorageInfo;
        }

        /// <summary>
        /// The first page comes from the children URL. While a reply carries NextLink, that link is
        /// fetched and its values are appended to the first page's collection, which is the
        /// collection returned.
        /// </summary>
        protected MetaDataCollection GetFileList(string strPathID)
        {
            if (string.IsNullOrEmpty(strPathID)) throw new ArgumentNullException("strPathID");

            this.RequiredActiveState();

            var objValueObject = JsonComponentUtil.LoadFromJson<ValueObject<MetaDataCollection>>(Get(OneDrive.ApiBase + "/drive/items/" + strPathID + "/children"), this);

            var objItems = objValueObject.Value;

            while (objValueObject.NextLink != null)
            {
                // The no-cache parameter is switched off only for this request, so the
                // server-supplied URL is sent as given; the previous setting is then restored.
                bool fNoCache = AddNoCacheUrlParam;
                AddNoCacheUrlParam = false;
                string strResponse = base.Get(objValueObject.NextLink);
                AddNoCacheUrlParam = fNoCache;

                objValueObject = JsonComponentUtil.LoadFromJson<ValueObject<MetaDataCollection>>(strResponse, this);

                objItems.AddRange(objValueObject.Value);
            }

            return objItems;
        }

        protected void DownloadFile(string strFileID, Stream stream)
        {
            if (string.IsNullOrEmpty(strFileID)) throw new ArgumentNullException("strFileID");
            if (stream == null) throw new ArgumentNullException("stream");

            this.RequiredActiveState();

            string strUrl = "";
            // A value starting with "/" is treated as a path relative to the drive root and
            // URL-encoded with its slashes kept; anything else is treated as an item ID.
            if (strFileID.StartsWith("/"))
                strUrl = OneDrive.ApiBase + @"/drive/root:" + CloudBase.UrlEncode3986(strFileID).Replace("%2F", "/") + @":/content";
            else
                strUrl = OneDrive.ApiBase + @"/drive/items/" + strFileID + @"/content";

            // For example, "/Docs/report.txt" gives .../drive/root:/Docs/report.txt:/content,
            // while an ID such as "ABC123" gives .../drive/items/ABC123/content.
            Get(strUrl, stream);
        }

        /// <summary>
        /// Files under 1048576 bytes go up in one PUT to the parent's children/{name}/content URL.
        /// Larger files use an upload session and are sent in 1 MB chunks. The stream must report
        /// its Length, and the chunk ranges assume reading starts at position 0.
        /// </summary>
        protected MetaData UploadFile(string strPathIDParent, string strFileName, Stream stream, OverwriteType overwriteType = OverwriteType.True)
        {
            if (string.IsNullOrEmpty(strPathIDParent)) throw new ArgumentNullException("strPathIDParent");
            if (string.IsNullOrEmpty(strFileName)) throw new ArgumentNullException("strFileName");

            this.RequiredActiveState();
            
            var writeStream = new CloudStringStream();
            if (stream.Length < 1048576) // 1MB
                Put(OneDrive.ApiBase + @"/drive/items/" + strPathIDParent + @"/children/" + CloudBase.UrlEncode3986(strFileName) + @"/content", stream, writeStream, new HttpRequestInfo { ContentType = "text/plain" });
            else
            {
                const int ONE_MB = 1048576;
                int nNum = 0;
                byte[] buffer = new byte[ONE_MB];
                long lMin = 0, lMax = 0;

                var objItem = new UploadItem(strFileName);
                // The session is requested by posting an UploadItem body to the parent's
                // path-addressed createSession URL; every chunk is then sent to the returned
                // UploadUrl.
                var objUploadSession = JsonComponentUtil.LoadFromJson<UploadSession>(Post(OneDrive.ApiBase + @"/drive/items/" + strPathIDParent + @":/" + CloudBase.UrlEncode3986(strFileName) + @":/upload.createSession", JsonComponentUtil.GetJsonFrom(objItem, true, false), new HttpRequestInfo { ContentType = "application/json" }), this);

                var uploadInfo = new HttpRequestInfo();
                uploadInfo.DontSendAuthorization = true;

                while ((nNum = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    MemoryStream chunkStream = new MemoryStream(nNum);
                    chunkStream.Write(buffer, 0, nNum);
                    // Ranges are inclusive, so lMax is lMin plus the bytes read minus 1. For a
                    // 2,500,000-byte stream the ranges are 0-1048575, 1048576-2097151 and
                    // 2097152-2499999 (the last read is 402848 bytes), each ending in /2500000.
                    lMax = lMin + nNum - 1;
                    uploadInfo.Headers["Content-Range"] = @"bytes " + lMin.ToString() + @"-" + lMax.ToString() + @"/" + stream.Length;

                    var response = Put(objUploadSession.UploadUrl, chunkStream, writeStream, uploadInfo);

                    // A 200 or 201 reply means the upload is complete, and writeStream holds the
                    // item's metadata. Any other status apart from 202 goes to OnError, and
                    // ProcessError throws if OnError returns false.
                    if (HttpStatusCode.OK == response.StatusCode || HttpStatusCode.Created == response.StatusCode)
                        break;
                    else if (HttpStatusCode.Accepted == response.StatusCode)
                    {
                        // On 202 the next offset is the start of the first expected range, so
                        // "1048576-" gives 1048576. The stream is moved to that offset, so the
                        // next read sends what the server still expects.
                        lMin = Convert.ToInt64(JsonComponentUtil.LoadFromJson<UploadChunkResult>(writeStream.StringData, this).NextExpectedRanges[0].Split('-')[0].Trim());
                        stream.Seek(lMin, SeekOrigin.Begin);
                    }
                    else if (!OnError(response, writeStream))
                        this.ProcessError(response, writeStream);
                }
            }
            
            return JsonComponentUtil.LoadFromJson<MetaData>(writeStream.StringData, this);
        }

        /// <summary>
        /// Rename, SetFileTime, Upload and Update all change items through this single JSON PATCH,
        /// which returns the updated metadata.
        /// </summary>
        protected MetaData Patch(string strPathID, string strName = null, DateTime? dateTimeCreated = null, DateTime? dateTimeLastModified = null)
        {
            if (string.IsNullOrEmpty(strPathID)) throw new ArgumentNullException("strPathID");

            this.RequiredActiveState();

            PatchInfo objPatchInfo = new PatchInfo(strName, dateTimeCreated, dateTimeLastModified);

            return JsonComponentUtil.LoadFromJson<MetaData>(base.Patch(OneDrive.ApiBase + @"/drive/items/" + strPathID, JsonComponentUtil.GetJsonFrom(objPatchInfo, true, false), new HttpRequestInfo { ContentType = "application/json" }), this);
        }

        protected MetaData CreateFolder(string strPathIDParent, string strName)
        {
            if (string.IsNullOrEmpty(strPathIDParent)) throw new ArgumentNullException("strPathIDParent");
            if (string.IsNullOrEmpty(strName)) throw new ArgumentNullException("strName");

            this.RequiredActiveState();

            CreateFolder objCreateFolder = new CreateFolder(strName);

            return JsonComponentUtil.LoadFromJson<MetaData>(Post(OneDrive.ApiBase + @"/drive/items/" + strPathIDParent + @"/children", JsonComponentUtil.GetJsonFrom(objCreateFolder, true, false), new HttpRequestInfo { ContentType = "application/json" }), this);
        }

        /// <summary>
        /// Returns true once Delete has returned; the value carries no other outcome.
        /// </summary>
        protected bool DeleteItem(string strPathID)
        {
            if (string.IsNullOrEmpty(strPathID)) throw new ArgumentNullException("strPathID");

            this.RequiredActiveState();

            Delete(OneDrive.ApiBase + @"/drive/items/" + strPathID);

            return true;
        }

        protected MetaData CopyFile(string strSource, string strTargetFolder)
        {
            throw new NotImplementedException("CopyFile");
        }

        public MetaData MoveFile(string strSource, string strTargetFolder)
        {
            throw new NotImplementedException("MoveFile");
        }

        /// <summary>
        /// Reads one reply only and unwraps its Value; unlike GetFileList, it does not follow
        /// NextLink.
        /// </summary>
        protected T GetValueObject<T>(string strUrl)
        {
            this.RequiredActiveState();

            return JsonComponentUtil.LoadFromJson<ValueObject<T>>(this.Get(strUrl), this).Value;
        }

        /// <summary>
        /// If OnBeforeOpen returns true, opening ends with success and skips base.OpenInit and
        /// OnAfterOpen. After a successful base.OpenInit, the first open creates the root entry
        /// "root", which ParentID uses as the drive root ID, and runs a storage query whose result
        /// is not kept. A failed base.OpenInit returns false.
        /// </summary>
        protected override bool OpenInit()
        {
            if (this.OnBeforeOpen()) return true;

            if (base.OpenInit())
            {
                if (this._rootFolders == null)
                {
                    this._rootFolders = new OneDriveRootFolderCollection(this);
                    this._rootFolders.Add("root");
                    
                    GetStorageInfo();
                }

                this.OnAfterOpen();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Everything after the first '?' in strUrl is posted as the form body; with no '?',
        /// IndexOf gives -1 and the whole string is sent. The tokens are stored in the sender's
        /// Values, so sender must be an OAuthAuthenticator, and fHandled marks the exchange as
        /// done.
        /// </summary>
        protected void InternalBeforeGetOAuth(object sender, string strUrl, ref bool fHandled)
        {
            string strPost = strUrl.Substring(strUrl.IndexOf('?') + 1);

            var objToken = JsonComponentUtil.LoadFromJson<OAuthToken>(Post(this.Authenticator.AccessTokenUrl, strPost, new HttpRequestInfo { DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded" }), this);

            ((OAuthAuthenticator)sender).Values["refresh_token"] = objToken.RefreshToken;
            ((OAuthAuthenticator)sender).Values["access_token"] = objToken.AccessToken;
            ((OAuthAuthenticator)sender).Values["expires_in"] = objToken.ExpiresIn;
            ((OAuthAuthenticator)sender).Values["authentication_token"] = objToken.AuthenticationToken; 

            fHandled = true;
        }

        /// <summary>
        /// Posts a refresh_token grant that repeats the client credentials, code and redirect URL.
        /// The stored values are written only after the reply is parsed, so any failure returns
        /// false with the old values unchanged.
        /// </summary>
        protected override bool InternalRefreshAccess()
        {
            try
            {
                var objPostData = new RequestParameters();

                objPostData["client_id"] = Authenticator.ClientID;
                objPostData["client_secret"] = Authenticator.ClientSecret;
                objPostData["code"] = Authenticator.GetValues("code");
                objPostData["redirect_uri"] = Authenticator.CallbackUrl;
                objPostData["refresh_token"] = Authenticator.GetValues("refresh_token");
                objPostData["grant_type"] = "refresh_token";

                var objToken = JsonComponentUtil.LoadFromJson<OAuthToken>(Post(this.Authenticator.AccessTokenUrl, objPostData.Text, new HttpRequestInfo { DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded" }), this);

                Authenticator.Values["refresh_token"] = objToken.RefreshToken;
                Authenticator.Values["access_token"] = objToken.AccessToken;
                Authenticator.Values["expires_in"] = objToken.ExpiresIn;
                Authenticator.Values["authentication_token"] = objToken.AuthenticationToken;

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This method always throws. The body is read from the stream's current position; if it
        /// parses as an ErrorResponse, its message and code are used, otherwise the raw body is
        /// used, each together with the HTTP status.
        /// </summary>
        protected override void ProcessError(CloudResponse cloudResponse, Stream responseStream)
        {
            CloudStringStream stream = new CloudStringStream();
            responseStream.CopyTo(stream);

            ErrorResponse objErrorResponse;

            try
            {
                objErrorResponse = JsonComponentUtil.LoadFromJson<ErrorResponse>(stream.StringData, this);
            }
            catch
            {
                throw new CloudWebException(cloudResponse.StatusCode, stream.StringData);
            }

            throw new CloudWebException(cloudResponse.StatusCode, objErrorResponse.Error.Message, objErrorResponse.Error.Code);
        }
    }
}
