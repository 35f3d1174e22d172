using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using System.Net;
using System.Security.Cryptography;

using QuariBex;
using QuariBex.Base;
using QuariBex.Authentication;
using QuariBex.StructData;
using QuariBex.Common;

namespace QuariBex.SkyDrive
{
    /// <summary>
    /// Summary description for SkyDrive.
    /// </summary>
    [DesignTimeVisible(true)]
    public class SkyDrive : CloudOAuthStorage<SkyDriveItem, SkyDriveRootFolder>
    {
        public const string ApiBase = "https://apis.live.net/v5.0";
        public const string ApiBaseOneDrive = "https://api.onedrive.com/v1.0";
        public SkyDrive()
            : base()
        {
            ScopeCollection scopes = new ScopeCollection{ "wl.offline_access", "wl.skydrive_update" };
            OAuthInitParamCollection initParams = new OAuthInitParamCollection();
            // add to request the authentication
            initParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("response_type", new OAuthInitParam("", "code", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("locale", new OAuthInitParam("", "{VALUE:localcode}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("display", new OAuthInitParam("", "touch", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("scope", new OAuthInitParam("", "{SCOPETEXT}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("state", new OAuthInitParam("", "STATE", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            // add to get the auth tokens
            initParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("grant_type", new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("client_secret", new OAuthInitParam("", "{CLIENTSECRET}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("code", new OAuthInitParam("", "{VALUE:code}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("grant_type", new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
            initParams.Add("access_token", new OAuthInitParam("", "{VALUE:access_token}", OAuthRequestSteps.AuthenticationHeaderRequest, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));

            _authenticator = new OAuthAuthenticator(this, OAuthVersion.V2, initParams, scopes);
            Authenticator.CallbackUrl = "https://login.live.com/oauth20_desktop.srf";
            Authenticator.AccessTokenUrl = "https://login.live.com/oauth20_token.srf";
            Authenticator.AuthorizationUrl = "https://login.live.com/oauth20_authorize.srf";
            Authenticator.BeforeGetAuthTokens += InternalBeforeGetOAuth;
            RequestInfo.ContentType = "";
        }
        #region Opening & closing
        public override void Open()
        {
            try
            {
                if (CantOpen)
                {
                    return;
                }
                BeginOpen();
                if (Active)
                {
                    return;
                }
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
            _rootFolders = null;
        }
        #endregion
        public override CloudStorageItemCollection<SkyDriveItem> GetList(string strPath)
        {
            MetaDataCollection mdCollection = GetFileList(strPath);
            SkyDriveItemCollection items = new SkyDriveItemCollection();
            items.LoadFromMetaData(mdCollection);
            return items;
        }
        public override void Copy(SkyDriveItem itemToCopy, string strTarget)
        {
            if (itemToCopy == null)
            {
                throw new ArgumentNullException("itemToCopy");
            }
            MetaData md = CopyFile(itemToCopy.MetaData.ID, strTarget);
            SkyDriveItem newItem = new SkyDriveItem(null);
            newItem.LoadFromMetaData(md);
        }
        public override void Move(SkyDriveItem itemToMove, string strTarget)
        {
            if (itemToMove == null)
            {
                throw new ArgumentNullException("itemToMove");
            }
            MetaData md = MoveFile(itemToMove.MetaData.ID, strTarget);
            itemToMove.LoadFromMetaData(md);
        }
        public override void Upload(SkyDriveItem itemToUpload)
        {
            if (itemToUpload == null)
            {
                throw new ArgumentNullException("itemToUpload");
            }
            if (itemToUpload.ItemType == ItemType.Folder)
            {
                CreateFolder(itemToUpload);
                return;
            }
            {
                FileStream fStream = null;
                using (fStream = new FileStream(itemToUpload.LocalFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (fStream.CanRead && fStream.Length > (512 * 1024 * 2))
                    {
                        MetaData md = UploadChunkedFile(itemToUpload, fStream);
                        itemToUpload.LoadFromMetaData(md);
                    }
                    else
                    {
                        UploadSimple(itemToUpload);
                    }
                    fStream.Close();
                }
            }
        }
        public override void Download(SkyDriveItem itemToDownload)
        {
            if (itemToDownload == null)
            {
                throw new ArgumentNullException("item");
            }
            DownloadFile(itemToDownload.MetaData.ID, itemToDownload.LoadStream);
        }
        public override void Update(SkyDriveItem itemToUpdate)
        {
            if (itemToUpdate == null)
            {
                throw new ArgumentNullException("itemToUpdate");
            }
            MetaData newMetaData = null;
            if (ItemType.Folder == itemToUpdate.ItemType)
            {
                newMetaData = UpdateItem(itemToUpdate.MetaData.ID, itemToUpdate.Name, itemToUpdate.Description);
            }
            else
            {
                newMetaData = UpdateFile(itemToUpdate.MetaData.UploadLocation, itemToUpdate.Name, itemToUpdate.LoadStream);
            }
            itemToUpdate.LoadFromMetaData(newMetaData);
        }
        public override void CreateFolder(SkyDriveItem itemToCreate)
        {
            if (itemToCreate == null)
            {
                throw new ArgumentNullException("itemToCreate");
            }

            MetaData md = CreateFolder(itemToCreate.ParentFolderUrl, itemToCreate.Name, itemToCreate.Description);
            itemToCreate.LoadFromMetaData(md);
        }
        public override void RemoveFolder(SkyDriveItem itemToRemove)
        {
            if (itemToRemove == null)
            {
                throw new ArgumentNullException("itemToRemove");
            }
            DeleteItem(itemToRemove.MetaData.ID);
        }
        public override void DeleteFile(SkyDriveItem itemToDelete)
        {
            if (itemToDelete == null)
            {
                throw new ArgumentNullException("itemToDelete");
            }
            DeleteItem(itemToDelete.MetaData.ID);
        }
        public override void Rename(SkyDriveItem itemToRename, string strNewName)
        {
            if (itemToRename == null)
            {
                throw new ArgumentNullException("itemToRename");
            }
            MetaData newMetaData = UpdateItem(itemToRename.MetaData.ID, strNewName, itemToRename.Description);
            itemToRename.LoadFromMetaData(newMetaData);
        }
        /// <summary>
        /// (Not Supported) The item update of this API takes only a name and a description.
        /// </summary>
        public override void SetFileTime(SkyDriveItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            throw new NotSupportedException("SetFileTime");
        }
        public override ShareResult GetShare(SkyDriveItem itemToShare, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
        {
            if (itemToShare == null)
            {
                throw new ArgumentNullException("itemToShare");
            }
            ShareResult result = new ShareResult();
            ShareInfo info = ShareAFile(itemToShare.MetaData.ID);
            result.Link = info.Link;
            return result;
        }
        #region The internal functions
        /// <summary>
        /// Get the storage information.
        /// </summary>
        /// <returns>The storage information.</returns>
        public override StorageInfo GetStorageInfo()
        {
            StorageInfo storageInfo = new StorageInfo();
            DriveInfo quota = JsonComponentUtil.LoadFromJson<DriveInfo>(this.Get(ApiBase + "/me/skydrive/quota"));
            storageInfo.Total = quota.Quota.GetValueOrDefault();
            storageInfo.Remaining = quota.Available.GetValueOrDefault();
            storageInfo.Used = storageInfo.Total - storageInfo.Remaining;
            storageInfo.UserID = this.GetAccountInfo().Name;
            return storageInfo;
        }

        public User GetAccountInfo()
        {
            return GetUserObject("me");
        }
        
        public void GetUserPicture(Stream stream , string strUserID = "me", UserPhotoSize photoSize = UserPhotoSize.Large)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            RequiredActiveState();
            Get(ApiBase + "/" + strUserID + "/photos?size=" + photoSize.ToString().ToLower() , stream);
        }

        public User GetUserObject(string strUserID = "me")
        {
            RequiredActiveState();
            return JsonComponentUtil.LoadFromJson<User>(Get(ApiBase + "/" + strUserID), this);
        }

        public DriveInfo GetQuota(string strUserID = "me")
        {
            return JsonComponentUtil.LoadFromJson<DriveInfo>(Get(ApiBase + "/" + strUserID + "/skydrive/quota"));
        }
        public MetaDataCollection GetFileList(string strFolderID, SkyDriveItemType? filter = null, int? nLimit = null, int? nOffset = null, string strUserID = "me")
        {
            if (String.IsNullOrEmpty(strFolderID))
            {
                throw new ArgumentNullException("folderId");
            }
            RequiredActiveState();
            RequestParameters rp = new RequestParameters();
            if (nOffset != null)
            {
                rp["offset"] = nOffset.ToString();
            }
            if (nLimit != null)
            {
                rp["limit"] = nLimit.ToString();
            }
            #region Build the additional parameters
            if (filter != null)
            {
                StringList filterList = new StringList();
                if ((filter & SkyDriveItemType.Albums) != 0)
                {
                    filterList.Add("albums");
                }
                if ((filter & SkyDriveItemType.Audio) != 0)
                {
                    filterList.Add("audio");
                }
                if ((filter & SkyDriveItemType.Folders) != 0)
                {
                    filterList.Add("folders");
                }
                if ((filter & SkyDriveItemType.Photos) != 0)
                {
                    filterList.Add("photos");
                }
                if ((filter & SkyDriveItemType.Videos) != 0)
                {
                    filterList.Add("videos");
                }
                rp["filter"] = filterList.CommaText;
            }
            #endregion
            return GetDataObject<MetaDataCollection>(ApiBase + "/" + strFolderID + "/files?" + rp.Text);
        }
        public MetaDataCollection Search(string strQuery, int? nLimit = null, int? nOffset = null, string strUserID = "me")
        {
            if (String.IsNullOrEmpty(strQuery))
            {
                throw new ArgumentNullException("query");
            }
            RequiredActiveState();
            RequestParameters rp = new RequestParameters();
            rp["q"] = strQuery;
            if (nOffset != null)
            {
                rp["offset"] = nOffset.ToString();
            }
            if (nLimit != null)
            {
                rp["limit"] = nLimit.ToString();
            }
            return GetDataObject<MetaDataCollection>(ApiBase + "/" + strUserID + "/skydrive/search?" + rp.Text);
        }
        // http://msdn.microsoft.com/en-us/library/live/hh243648.aspx#get_metadata
        //=====================================================
        #region Files related function
        public MetaData GetFileProperties(string strPath)
        {
            RequiredActiveState();
            return JsonComponentUtil.LoadFromJson<MetaData>(Get(ApiBase + "/" + strPath), this);
        }
        public ShareInfo ShareAFile(string strPath)
        {
            RequiredActiveState();
            return JsonComponentUtil.LoadFromJson<ShareInfo>(Get(ApiBase + "/" + strPath + "/shared_read_link"), this);
        }
        public void DownloadFile(string strPath, Stream stream)
        {
            RequiredActiveState();
            Get(ApiBase + "/" + strPath + "/content", stream);
        }
        #endregion

        //=====================================================
        #region Uploading functions
        public MetaData CreateFile(string strUploadLocation, string strFileName, Stream stream, OverwriteType overwriteType = OverwriteType.True)
        {
            RequiredActiveState();
            RequestParameters rps = new RequestParameters();
            rps.AddStream("file", strFileName, stream, "False", null, null, true);
            CloudStringStream rStream = new CloudStringStream();
            HttpRequestInfo newRequestInfo = new HttpRequestInfo();
            newRequestInfo.ContentType = "multipart/form-data; boundary=" + rps.Boundary;
            Post(FixUploadPath(strUploadLocation), rps.Stream, rStream, newRequestInfo);

            MetaData md = JsonComponentUtil.LoadFromJson<MetaData>(rStream.StringData, this);
            return GetFileProperties(md.ID);
        }

        public MetaData UpdateFile(string strUploadLocation, string strFileName, OverwriteType overwriteType = OverwriteType.True)
        {
            Stream stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            using (stream)
            {
                return CreateFile(strUploadLocation, strFileName, stream, overwriteType);
            }
        }

        public MetaData UpdateFile(string strUploadLocation, string strFileName, Stream stream, OverwriteType overwriteType = OverwriteType.True)
        {
            RequiredActiveState();
            RequestParameters rps = new RequestParameters();
            rps.AddStream("file", strFileName, stream, "auto", null, null, true);
            CloudStringStream rStream = new CloudStringStream();
            HttpRequestInfo newRequestInfo = new HttpRequestInfo();
            newRequestInfo.ContentType = "multipart/form-data; boundary=" + rps.Boundary;
            Put(FixUploadPath(strUploadLocation), rps.Stream, rStream, newRequestInfo);

            return JsonComponentUtil.LoadFromJson<MetaData>(rStream.StringData, this);
        }

        #endregion
        //=====================================================
        #region Deleting functions

        public MetaData DeleteItem(string strPath)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("path");
            }
            RequiredActiveState();
            Delete(CloudBase.MergerPath(ApiBase, strPath),"");            
            return null;
        }
        #endregion
        //=====================================================
        #region Creating functions
        public MetaData CreateFolder(string strFolderPath, string strName, string strDescription)
        {
            if (String.IsNullOrEmpty(strName))
            {
                throw new ArgumentNullException("name");
            }
            RequiredActiveState();
            ResourceProperty newProperty = new ResourceProperty();
            newProperty.Name = strName;
            newProperty.Description = strDescription;

            HttpRequestInfo hriCreateFolder = new HttpRequestInfo();
            hriCreateFolder.ContentType = "application/json";
            return JsonComponentUtil.LoadFromJson<MetaData>(Post(CloudBase.MergerPath(ApiBase, strFolderPath), JsonComponentUtil.GetJsonFrom(newProperty, true), hriCreateFolder), this);
        }
        #endregion
        //=====================================================
        #region Folders operations
        public MetaData GetRoot(string strUserID)
        {
            RequiredActiveState();
            return JsonComponentUtil.LoadFromJson<MetaData>(Get(ApiBase + "/" + strUserID), this);
        }
        #endregion
        //=====================================================
        #region Updating functions
        public MetaData UpdateItem(string strResourcePath, string strName, string strDescription)
        {
            RequiredActiveState();
            ResourceProperty newProperty = new ResourceProperty();
            newProperty.Name = strName;
            newProperty.Description = strDescription;

            HttpRequestInfo hriInfo = new HttpRequestInfo();
            hriInfo.ContentType = "application/json";
            return JsonComponentUtil.LoadFromJson<MetaData>(Put(ApiBase + "/" + strResourcePath, JsonComponentUtil.GetJsonFrom(newProperty,true), hriInfo), this);
        }
        #endregion
        //=====================================================
        #region Copy & move functions
        public MetaData CopyFile(string strSource, string strTargetFolder)
        {
            RequiredActiveState();
            RequestMoveOrCopy moveOrCopyRequest = new RequestMoveOrCopy();
            moveOrCopyRequest.Destination = strTargetFolder;
            return JsonComponentUtil.LoadFromJson<MetaData>(Copy(CloudBase.MergerPath(ApiBase, strSource), JsonComponentUtil.GetJsonFrom(moveOrCopyRequest,true), new HttpRequestInfo{ContentType = "application/json"}), this);
        }

        public MetaData MoveFile(string strSource, string strTargetFolder)
        {
            RequiredActiveState();
            RequestMoveOrCopy moveOrCopyRequest = new RequestMoveOrCopy();
            moveOrCopyRequest.Destination = strTargetFolder;
            return JsonComponentUtil.LoadFromJson<MetaData>(Move(CloudBase.MergerPath(ApiBase, strSource), JsonComponentUtil.GetJsonFrom(moveOrCopyRequest,true), new HttpRequestInfo{ContentType = "application/json"}), this);
        }
        #endregion
        #endregion
        #region Internal functions
        protected void UploadSimple(SkyDriveItem itemToUpload)
        {
            RequiredActiveState();
            MetaData md = this.CreateFile(itemToUpload.ParentFolderUrl, itemToUpload.Name, itemToUpload.LoadStream);
            itemToUpload.LoadFromMetaData(md);
        }
        protected MetaData UploadChunkedFile(SkyDriveItem itemToUpload, FileStream fileStream)
        {
            RequiredActiveState();
            int cbBuffer = 512 * 1024 * 2;
            int nReadSize = 0;
            byte[] lpBuffer = new byte[cbBuffer];
            long rangeBegin = 0;
            long rangeEnd = 0;
            string rootPath = "me/skydrive";
            string creatingUrl = ApiBaseOneDrive + "/drive/root:" + CloudBase.UrlEncode3986(itemToUpload.FullPath.Substring(rootPath.Length)) + ":/upload.createSession";
            ResumableUploadRequestResult rcResult = JsonComponentUtil.LoadFromJson<ResumableUploadRequestResult>(this.Post(creatingUrl, ""), this);
            CloudStringStream sResult = new CloudStringStream();
            HttpRequestInfo requestInfo = new HttpRequestInfo(){DontSendAuthorization = true};
            while ((nReadSize = fileStream.Read(lpBuffer, 0, lpBuffer.Length)) > 0)
            {
                MemoryStream uploadStream = new MemoryStream(nReadSize);
                uploadStream.Write(lpBuffer, 0, nReadSize);
                rangeEnd = rangeBegin + nReadSize - 1;
                requestInfo.Headers["Content-Range"] = "bytes " + rangeBegin.ToString() + "-" + rangeEnd.ToString() + "/" + fileStream.Length;
                CloudResponse response = this.Put(rcResult.UploadUrl, uploadStream, sResult, requestInfo);
                if (HttpStatusCode.OK == response.StatusCode ||
                    HttpStatusCode.Created == response.StatusCode)
                {
                    break;
                }
                else if (HttpStatusCode.Accepted == response.StatusCode)
                {
                    rangeBegin = Convert.ToInt64(JsonComponentUtil.LoadFromJson<ResumableUploadChunkResult>(sResult.StringData, this).
                        NextExpectedRanges[0].Split('-')[0].Trim());
                    fileStream.Seek(rangeBegin, SeekOrigin.Begin);
                }
                else
                {
                    fileStream.Close();
                    if (!OnError(response, sResult))
                    {
                        ProcessError(response, sResult);
                    }
                }
            }
            ItemMetaData resultMetaData = JsonComponentUtil.LoadFromJson<ItemMetaData>(sResult.StringData, this);
            return GetFileProperties("file." + resultMetaData.ParentReference.DriveId + "." + resultMetaData.Id);
        }
        protected override bool OpenInit()
        {
            if (OnBeforeOpen())
            {
                return true;
            }
            if (base.OpenInit())
            {
                // Init the file list collection
                if (_rootFolders == null)
                {
                    _rootFolders = new SkyDriveRootFolderCollection(this);
                    _rootFolders.Add("me/skydrive");
                    GetAccountInfo();
                }
                OnAfterOpen();
                return true;
            }
            return false;
        }
        protected string FixUploadPath(string strPath)
        {
            string strFolder = CloudBase.GetFileName(strPath);
            if (strFolder.ToLower() != "files")
            {
                return CloudBase.MergerPath(ApiBase, strPath + "/files");
            }
            return CloudBase.MergerPath(ApiBase, strPath);
        }
        protected T GetDataObject<T>(string strUrl)
        {
            return JsonComponentUtil.LoadFromJson<DataObject<T>>(this.Get(strUrl),this).Data;
        }
        protected void InternalBeforeGetOAuth(object sender, string strUrl, ref bool fHandled)
        {
            string strDataBody = strUrl.Substring(strUrl.IndexOf('?') + 1);
            OAuthToken token = JsonComponentUtil.LoadFromJson<OAuthToken>(this.Post(Authenticator.AccessTokenUrl, strDataBody, new HttpRequestInfo{DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded"}), this);
            ((OAuthAuthenticator)sender).Values["refresh_token"] = token.RefreshToken;
            ((OAuthAuthenticator)sender).Values["access_token"] = token.AccessToken;
            ((OAuthAuthenticator)sender).Values["expires_in"] = token.ExpiresIn;
            ((OAuthAuthenticator)sender).Values["authentication_token"] = token.AuthenticationToken;
            fHandled = true;
        }

        protected override bool InternalRefreshAccess()
        {
            try
            {
                RequestParameters rp = new RequestParameters();
                rp["client_id"] = Authenticator.ClientID;
                rp["client_secret"] = Authenticator.ClientSecret;
                rp["code"] = Authenticator.GetValues("code");
                rp["redirect_uri"] = Authenticator.CallbackUrl;
                rp["refresh_token"] = Authenticator.GetValues("refresh_token");
                rp["grant_type"] = "refresh_token";
                OAuthToken token = JsonComponentUtil.LoadFromJson<OAuthToken>(this.Post("https://login.live.com/oauth20_token.srf", rp.Text, new HttpRequestInfo{DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded"}), this);
                Authenticator.Values["refresh_token"] = token.RefreshToken;
                Authenticator.Values["access_token"] = token.AccessToken;
                Authenticator.Values["expires_in"] = token.ExpiresIn;
                Authenticator.Values["authentication_token"] = token.AuthenticationToken;
                return true;
            }
            catch
            {
                return false;
            }
        }
        protected override void ProcessError(CloudResponse cloudResponse, Stream responseStream)
        {
            CloudStringStream rsStringStream = new CloudStringStream();
            responseStream.CopyTo(rsStringStream);
            ErrorResponse errorResponse;
            try
            {
                errorResponse = JsonComponentUtil.LoadFromJson<ErrorResponse>(rsStringStream.StringData, this);
            }
            catch
            {
                throw new CloudWebException(cloudResponse.StatusCode, rsStringStream.StringData);
            }
            throw new CloudWebException(cloudResponse.StatusCode, errorResponse.Error.Message, errorResponse.Error.Code);
        }
        #endregion
    }
    public abstract class SkyDriveCollectionBase<T> : CloudCollectionBase<T>, ISkyDriveComponent, IParent where T: SkyDriveResource
    {
        private object _parent;
        #region IParent members
        object IParent.Parent
        {
            get
            {
                return Parent;
            }
            set
            {
                Parent = value;
            }
        }

        SkyDrive ISkyDriveComponent.SkyDrive
        {
            get
            {
                object parent = Parent;
                while (parent != null)
                {
                    if (parent is SkyDrive)
                    {
                        return (SkyDrive)parent;
                    }
                    parent = ((ISkyDriveComponent)parent).Parent;
                }
                return null;
            }
        }

        protected object Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
                SetParent();
            }
        }
        #endregion
        public virtual void SetParent()
        {
        }
    }
}
