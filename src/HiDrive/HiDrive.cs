using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

using QuariBex.Base;
using QuariBex.Authentication;
using QuariBex.Common;

namespace QuariBex.HiDrive
{
    // *****************************************************************************

    /// <summary>
    /// Represents the API hierarchy within the HiDrive API.
    /// 
    /// Revision:  1.2.4.6
    ///  - Updated to new ErrorResponse
    ///  
    /// Revision:  1.2.4.5
    ///  - Created from HiDrive
    /// 
    /// </summary>
    [DesignTimeVisibleAttribute(true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class HiDrive : CloudOAuthStorage<HiDriveItem, HiDriveRootFolder>
    {
        /// <summary>
        /// Gets or sets the API for web access to HiDrive.
        /// </summary>
        public const string ApiBase = "https://api.hidrive.strato.com/2.1"; 

        /// <summary>
        /// Initializes HiDrive, this is the only constructor for HiDrive.
        /// </summary>
        public HiDrive() 
            : base()
        {
            // http://developer.hidrive.strato.com/docs/oauth/index.html

            // Instantiate our OAuthAuthenticator to handle the layer, make wild use of 
            //  OAuthInitParam's which are fine grained little structures that select what
            //  items used in the optmized callbacks {CLIENTID}.
            var scopes = new ScopeCollection(",", true);
            // Scopes are joined with "," into {SCOPETEXT}, so this collection renders as "user,rw"
            // in the authorization request.
            scopes.Add("user");
            scopes.Add("rw");

            // Each parameter is tagged with the OAuth step it belongs to, and only parameters for
            // the current step are rendered. That is why "client_id" and "redirect_uri" are each
            // added twice, once for Authentication and once for GetAuthTokens.
            OAuthInitParamCollection paramCollection = new OAuthInitParamCollection();

            // Placeholders in braces such as {CLIENTID} are filled in by the authenticator when
            // the request is built. Literal values such as "code" are sent as written.
            paramCollection.Add("client_id", new OAuthInitParam("",
                "{CLIENTID}",
                OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            paramCollection.Add("grant_type", new OAuthInitParam("",
                "authorization_code",
                OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            paramCollection.Add("response_type", new OAuthInitParam("",
                "code",
                OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            paramCollection.Add("redirect_uri", new OAuthInitParam("",
                "{CALLBACKURL}",
                OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content)); 

            // The state value is the fixed text "STATE", so every authorization request carries
            // the same state.
            paramCollection.Add("state", new OAuthInitParam("",
                "STATE", 
                OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            paramCollection.Add("scope", new OAuthInitParam("",
                "{SCOPETEXT}",
                OAuthRequestSteps.Authentication,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            // This second "client_id" belongs to the GetAuthTokens step. The first one only
            // reaches the authorization request.
            paramCollection.Add("client_id", new OAuthInitParam("",
                "{CLIENTID}",
                OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            // {VALUE:code} takes the code returned by the authorization step from the
            // authenticator's stored values.
            paramCollection.Add("code", new OAuthInitParam("",
                "{VALUE:code}",
                OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            paramCollection.Add("client_secret", new OAuthInitParam("",
                "{CLIENTSECRET}",
                OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            paramCollection.Add("redirect_uri", new OAuthInitParam("",
                "{CALLBACKURL}", 
                OAuthRequestSteps.GetAuthTokens,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            // The access token is stored under "access_token" by InternalBeforeGetOAuth and
            // InternalRefreshAccess. This parameter reads it back for authenticated requests.
            paramCollection.Add("access_token", new OAuthInitParam("",
                "{VALUE:access_token}",
                OAuthRequestSteps.AuthenticationHeaderRequest,
                OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));

            // The authenticator needs the full parameter collection and scopes when it is built,
            // so every Add above must run before this line.
            _authenticator = new OAuthAuthenticator(
                this,
                OAuthVersion.V2,
                paramCollection,
                scopes);

            /*
            The oob flow is intended for limited-input devices or computer-based applications. 
            If you choose to use the oob flow, set your application's redirect_uri parameter 
             to urn:ietf:wg:oauth:2.0:oob when you direct the person's browser to the 
             authorization endpoint.
            */
            Authenticator.CallbackUrl = "urn:ietf:wg:oauth:2.0:oob";

            /*
            https://www.hidrive.strato.com/oauth2/authorize
                ?client_id=INSERT_CLIENT_ID
                &scope=user,rw&response_type=code&state=x&redirect_uri=urn:ietf:wg:oauth:2.0:oob
            */
            Authenticator.AccessTokenUrl = "https://www.hidrive.strato.com/oauth2/token";

            Authenticator.AuthorizationUrl = "https://www.hidrive.strato.com/oauth2/authorize";

            // The oob callback points at the authorize endpoint itself, because the redirect_uri
            // "urn:ietf:wg:oauth:2.0:oob" has no page of its own to land on.
            Authenticator.OobCallbackUrl = "https://www.hidrive.strato.com/oauth2/authorize";

            // The token exchange is taken over by InternalBeforeGetOAuth, which posts the request
            // itself and sets fHandled.
            Authenticator.BeforeGetAuthTokens += new OAuthHandlerEvent(InternalBeforeGetOAuth);
        }

        /// <summary>
        /// Opens the extended cloud component.
        /// </summary>
        public override void Open()
        {
            // EndOpen runs in the finally block, so it also runs on the early return for an
            // already active component and when OpenInit throws. It does not run when CantOpen
            // returns, because BeginOpen has not been called yet.
            try
            {
                if (this.CantOpen)
                {
                    return; 
                }

                BeginOpen();

                // This check comes after BeginOpen, so a repeated Open still calls BeginOpen and
                // EndOpen as a pair.
                if (this.Active)   // Check to see if the cloud component is already active.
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

        /// <summary>
        /// Closes the cloud component.
        /// </summary>
        public override void Close()
        {
            base.Close();   // Call the Active = false; to perform deactivation.

            // Clearing the root folders makes the next OpenInit rebuild them, together with their
            // cached listings.
            _rootFolders = null;
        }

        /// <summary>
        /// Gets the list of all items.
        /// </summary>
        /// <returns>A new obtained list.</returns>
        public override CloudStorageItemCollection<HiDriveItem> GetList(string strPath)
        {
            // strPath may be a path starting with "/" or a folder ID. GetFileList throws if it is
            // null or empty.
            MetaDataCollection metaDataCollection = GetFileList(strPath);

            HiDriveItemCollection list = new HiDriveItemCollection();
            // LoadFromMetaData clears the new list first and marks it LoadedFromServer.
            list.LoadFromMetaData(metaDataCollection);

            return list;
        }

        /// <summary>
        /// Copies an item to a target folder.
        /// </summary>
        /// <param name="itemToCopy">Item to copy.</param>
        /// <param name="strTarget">Target folder to copy item to.</param>
        public override void Copy(HiDriveItem itemToCopy, string strTarget)
        {
            if (itemToCopy == null)
            {
                throw new ArgumentNullException("itemToCopy");
            }

            if (String.IsNullOrEmpty(strTarget))
            {
                throw new ArgumentNullException("strTarget");
            }

            // Arguments are checked before this throw, so bad arguments still raise
            // ArgumentNullException rather than NotSupportedException.
            throw new NotSupportedException("Copy");
        }

        /// <summary>
        /// Moves an item to a target folder.
        /// </summary>
        /// <param name="itemToMove">Item to move.</param>
        /// <param name="strTarget">Target folder to move item to.</param>
        public override void Move(HiDriveItem itemToMove, string strTarget)
        {
            if (itemToMove == null)
            {
                throw new ArgumentNullException("itemToMove");
            }

            if (String.IsNullOrEmpty(strTarget))
            {
                throw new ArgumentNullException("strTarget");
            }

            // As in Copy, the argument checks come first, then the operation is rejected.
            throw new NotSupportedException("Move");
        }

        /// <summary>
        /// Uploads an item to the cloud.
        /// </summary>
        /// <param name="itemToUpload">Item to upload.</param>
        public override void Upload(HiDriveItem itemToUpload)
        {
            if (itemToUpload == null)
            {
                throw new ArgumentNullException("itemToUpload");
            }

            // A folder has no stream, so uploading a folder means creating it.
            if (ItemType.Folder == itemToUpload.ItemType)
            {
                CreateFolder(itemToUpload);
            }
            else
            {
                // The item's Folder already carries the root prefix, so the parent sent here
                // starts with "/" and is sent as "dir".
                MetaData metaData = UploadFile(itemToUpload.Folder, itemToUpload.Name, itemToUpload.LoadStream);

                // Make sure that new data is loaded into the item.
                //   This also forces any other values to be reloaded.
                itemToUpload.LoadFromMetaData(metaData);

                // The modification time can only be set by a separate call after the upload, and
                // that call needs the ID from the returned metadata. This must therefore follow
                // LoadFromMetaData.
                if (null != itemToUpload.StreamLastModified)
                {
                    // If this call throws, the file stays uploaded but keeps the time the server
                    // gave it.
                    SetDateTimeModified(itemToUpload.MetaData.ID, itemToUpload.StreamLastModified.Value);

                    // This set will also set the LastModifiedDateTime to the same value.
                    itemToUpload.LastModifiedDateTime = itemToUpload.StreamLastModified.Value;
                }
            }
        }

        /// <summary>
        /// Updates an item to the cloud, it must already exist.
        /// </summary>
        /// <param name="itemToUpdate">Item to Update.</param>
        public override void Update(HiDriveItem itemToUpdate)
        {
            if (itemToUpdate == null)
            {
                throw new ArgumentNullException("itemToUpdate");
            }

            // A folder has no content to send, so updating it does nothing.
            if (ItemType.Folder == itemToUpdate.ItemType)
            {
                return;     // Nothing to do, folder already there.
            }

            // Date is not sent with the upload, it is set afterwards by SetDateTimeModified.
            MetaData metaData = UploadFile(
                itemToUpdate.Folder,
                itemToUpdate.Name,
                itemToUpdate.LoadStream);

            // LoadFromMetaData resets the item's attributes, so the returned metadata must be
            // loaded before the time is changed, or the reset would discard the new time.
            itemToUpdate.LoadFromMetaData(metaData);

            if (null != itemToUpdate.StreamLastModified)
            {
                // This uses the ID from the metadata just loaded, not the item's path.
                SetDateTimeModified(itemToUpdate.MetaData.ID, itemToUpdate.StreamLastModified.Value);

                // This set will also set the LastModifiedDateTime to the same value.
                itemToUpdate.LastModifiedDateTime = itemToUpdate.StreamLastModified.Value;
            }
        }

        /// <summary>
        /// Downloads an item from the cloud data store.
        /// </summary>
        /// <param name="itemToDownload">Item to be downloaded.</param>
        public override void Download(HiDriveItem itemToDownload)
        {
            if (itemToDownload == null)
            {
                throw new ArgumentNullException("itemToDownload");
            }

            // FullPath includes the root prefix and so starts with "/", which sends the request as
            // a path rather than an ID.
            DownloadFile(itemToDownload.FullPath, itemToDownload.LoadStream);
        }

        /// <summary>
        /// Creates a folder in the cloud data store.
        /// </summary>
        /// <param name="itemToCreate">Item to be created.</param>
        public override void CreateFolder(HiDriveItem itemToCreate)
        {
            if (itemToCreate == null)
            {
                throw new ArgumentNullException("itemToCreate");
            }

            // The service returns the folder's metadata. Loading it gives the item its ID, which
            // later renames and time changes need.
            MetaData metaData = CreateFolder(itemToCreate.Folder, itemToCreate.Name);

            itemToCreate.LoadFromMetaData(metaData);
        }

        /// <summary>
        /// Removes a folder in the cloud data store.
        /// </summary>
        /// <param name="itemToRemove">Item to be removed.</param>
        public override void RemoveFolder(HiDriveItem itemToRemove)
        {
            if (itemToRemove == null)
            {
                throw new ArgumentNullException("itemToRemove");
            }

            // FullPath begins with the root "/", so this delete is always by path.
            DeleteFolder(itemToRemove.FullPath);
        }

        /// <summary>
        /// Deletes the specified item from the cloud data store.
        /// </summary>
        /// <param name="itemToDelete">Item to be deleted.</param>
        public override void DeleteFile(HiDriveItem itemToDelete)
        {
            if (itemToDelete == null)
            {
                throw new ArgumentNullException("itemToDelete");
            }

            // This calls the protected string overload, not this method again.
            DeleteFile(itemToDelete.FullPath);
        }

        /// <summary>
        /// Renames the specified item to strNewName.
        /// </summary>
        /// <param name="itemToRename">Item to be renamed.</param>
        /// <param name="strNewName">The new name of the item.</param>
        public override void Rename(HiDriveItem itemToRename, string strNewName)
        {
            if (itemToRename == null)
            {
                throw new ArgumentNullException("itemToRename");
            }

            if (String.IsNullOrEmpty(strNewName))
            {
                throw new ArgumentNullException("strNewName");
            }

            MetaData metaData = null;

            // Folders and files are renamed through different endpoints, so the item type chooses
            // the call.
            if (ItemType.Folder == itemToRename.ItemType)
            {
                // Renaming uses MetaData.ID. An item that was never loaded from the server gets an
                // empty MetaData, which then fails the null-or-empty check in RenameFolder or
                // RenameFile.
                metaData = RenameFolder(itemToRename.MetaData.ID, strNewName);
            }
            else
            {
                metaData = RenameFile(itemToRename.MetaData.ID, strNewName);
            }

            itemToRename.LoadFromMetaData(metaData);
        }

        /// <summary>
        /// Sets the file time. 
        /// </summary>
        /// <param name="itemToSet">The item to set the file time.</param>
        /// <param name="dateTimeCreated">Date and time file was created.</param>
        /// <param name="dateTimeLastModified">Date and time file was last modified.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Nullable<T> DateTime is validated as null.")]
        public override void SetFileTime(HiDriveItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            // The creation time cannot be set here. Only the modification time is sent.
            if (itemToSet == null)
            {
                throw new ArgumentNullException("itemToSet");
            }

            // dateTimeCreated is not used.
            if (dateTimeLastModified != null)
            {
                // This needs the item's ID from the server metadata, just as in Upload.
                SetDateTimeModified(itemToSet.MetaData.ID, dateTimeLastModified.Value);

                // This set will also set the LastModifiedDateTime to the same value.
                itemToSet.LastModifiedDateTime = dateTimeLastModified;
            }
        }

        /// <summary>
        /// Sets share permissions for the specified item.
        /// </summary>
        /// <param name="item">Item to set permissions on.</param>
        /// <param name="visibility">The visibility of the permission.</param>
        /// <param name="nShareValidityInMinutes">Share validity in minutes.</param>
        /// <returns>A ShareResult containing the share Url.</returns>
        public override ShareResult GetShare(HiDriveItem item, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
        {
            // The service is not asked for shares, so this always throws, whatever the arguments.
            throw new NotSupportedException("GetShare");
        }

        /// <summary>
        /// Returns the storage account information. 
        /// </summary>
        public override StorageInfo GetStorageInfo()
        {
            // Every figure is returned as zero. The account is not queried.
            StorageInfo storageInfo = new StorageInfo();
            storageInfo.Total = 0;
            storageInfo.Used = 0;
            storageInfo.Remaining = 0;

            return storageInfo;
        }

        /// <summary>
        /// Gets the account information. 
        /// </summary>
        public void GetAccountInfo()
        {
        }

        /// <summary>
        /// Gets the meta data for a folder.
        /// </summary>
        /// <param name="strPathID">Path or ID of the folder.</param>
        /// <returns>A MetaDataCollection.</returns>
        public MetaDataCollection GetFileList(string strPathID)
        {
            // An empty string throws, so the root must be passed as "/", never "".
            if (string.IsNullOrEmpty(strPathID))
            {
                throw new ArgumentNullException("strPathID");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            // Everywhere in this class, a value starting with "/" is a path and anything else is
            // an ID.
            if (strPathID.StartsWith("/"))
            {
                rp["path"] = strPathID;
            }
            else
            {
                rp["pid"] = strPathID;
            }

            // Only these fields are returned by the service. A MetaData property whose field is
            // not listed here stays at its default after deserialization.
            rp["fields"] =
            "members,members.chash,members.ctime,members.has_dirs,members.id,members.image.exif," +
            "members.image.height,members.image.width,members.mhash,members.mime_type,members.mohash," +
            "members.mtime,members.name,members.nmembers,members.nhash,members.parent_id,members.path," +
            "members.readable,members.rshare,members.size,members.type,members.writable,mhash,mohash," +
            "mtime,name,nhash,nmembers";

            // The listing is wrapped in a root-level value object, so GetValueObject unwraps it.
            return GetValueObject<MetaDataCollection>(
                ApiBase + "/dir?" + rp.Text);
        }

        /// <summary>
        /// Uploads a file to a given parent folder.  Supports old files and new files.
        /// </summary>
        /// <param name="strPathIDParent">The ID of the parent folder.</param>
        /// <param name="strFileName">The name of the file.</param>
        /// <param name="stream">A stream containg the file to upload.</param>
        /// <returns>The metadata describing the file uploaded.</returns>
        public MetaData UploadFile(string strPathIDParent, string strFileName, Stream stream)
        {
            if (string.IsNullOrEmpty(strPathIDParent))
            {
                throw new ArgumentNullException("strPathIDParent");
            }

            if (string.IsNullOrEmpty(strFileName))
            {
                throw new ArgumentNullException("strFileName");
            }

            RequiredActiveState();

            // NOTE: The file data is sent with a PUT, which also overwrites an existing file.

            RequestParameters rp = new RequestParameters();

            // name=example.txt&dir=/users/MyHiDrive/newDirectory
            rp["name"] = strFileName;

            // UploadFile takes a parent folder, so its parameters are "dir" and "dir_id" rather
            // than the "path" and "pid" used by the other calls.
            if (strPathIDParent.StartsWith("/"))
            {
                rp["dir"] = strPathIDParent;
            }
            else
            {
                rp["dir_id"] = strPathIDParent;
            }

            CloudStringStream responseStream = new CloudStringStream();

            // The request body is the raw stream. The service's JSON reply is collected in
            // responseStream so it can be parsed afterwards.
            Put(ApiBase + "/file?" + rp.Text, stream, responseStream,
                new HttpRequestInfo()
                {
                    ContentType = "application/octet-stream"
                });

            return JsonComponentUtil.LoadFromJson<MetaData>(responseStream.StringData, this);
        }

        /// <summary>
        /// Downloads the file from HiDrive with the path strPathID into the stream.
        /// </summary>
        /// <param name="strPathID">Path ID to the file.</param>
        /// <param name="stream">WRITTEN.  Stream to write the file to.</param>
        public void DownloadFile(string strPathID, Stream stream)
        {
            if (string.IsNullOrEmpty(strPathID))
            {
                throw new ArgumentNullException("strPathID");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            // The downloaded bytes are written into the caller's stream, which this method neither
            // seeks nor closes.
            if (strPathID.StartsWith("/"))
            {
                rp["path"] = strPathID;
            }
            else
            {
                rp["pid"] = strPathID;
            }

            Get(ApiBase + "/file?" + rp.Text, stream);
        }

        /// <summary>
        /// Creates a folder in the HiDrive with the parent strPathIDParent and the name strName.
        /// </summary>
        /// <param name="strPathIDParent">Parent path to create folder in.</param>
        /// <param name="strName">Name of folder to create.</param>
        /// <returns>A MetaData object containing information about the folder created.</returns>
        protected MetaData CreateFolder(string strPathIDParent, string strName)
        {
            if (string.IsNullOrEmpty(strPathIDParent))
            {
                throw new ArgumentNullException("strPathIDParent");
            }

            if (string.IsNullOrEmpty(strName))
            {
                throw new ArgumentNullException("strName");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            // With a path parent, the full new path is built, for example "/Docs" when the parent
            // is the root "/".
            if (strPathIDParent.StartsWith("/"))
            {
                rp["path"] = strPathIDParent.TrimEnd('/') + "/" + strName;
            }
            else
            {
                // With an ID parent, the name goes in "path" and is resolved relative to "pid".
                rp["path"] = strName;
                rp["pid"] = strPathIDParent;
            }

            return JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/dir?" + rp.Text),
                this);
        }

        /// <summary>
        /// Deletes a file at a specific path or file id within the HiDrive.
        /// </summary>
        /// <param name="strPathID">Path or file ID to delete file at.</param>
        protected void DeleteFile(string strPathID)
        {
            if (string.IsNullOrEmpty(strPathID))
            {
                throw new ArgumentNullException("strPathID");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            if (strPathID.StartsWith("/"))
            {
                rp["path"] = strPathID;
            }
            else
            {
                rp["pid"] = strPathID;
            }

            Delete(ApiBase + "/file?" + rp.Text);
        }

        /// <summary>
        /// Deletes a folder at a specific path or folder id within the HiDrive.
        /// </summary>
        /// <param name="strPathID">Path or folder ID to delete Folder at.</param>
        protected void DeleteFolder(string strPathID)
        {
            if (string.IsNullOrEmpty(strPathID))
            {
                throw new ArgumentNullException("strPathID");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            if (strPathID.StartsWith("/"))
            {
                rp["path"] = strPathID;
            }
            else
            {
                rp["pid"] = strPathID;
            }

            Delete(ApiBase + "/dir?" + rp.Text);
        }

        /// <summary>
        /// Renames a file at strPath with strNewName.
        /// </summary>
        /// <param name="strPathID">File path or ID to rename.</param>
        /// <param name="strNewName">New name of the folder.</param>
        /// <returns>A MetaData allowing interaction to reload itself and other details.</returns>
        protected MetaData RenameFile(string strPathID, string strNewName)
        {
            if (string.IsNullOrEmpty(strPathID))
            {
                throw new ArgumentNullException("strPathID");
            }

            if (string.IsNullOrEmpty(strNewName))
            {
                throw new ArgumentNullException("strNewName");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            // Only the new name is sent, so the item stays in its current folder.
            rp["name"] = strNewName;
            if (strPathID.StartsWith("/"))
            {
                rp["path"] = strPathID;
            }
            else
            {
                rp["pid"] = strPathID;
            }

            return JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/file/rename?" + rp.Text),
                this);
        }

        /// <summary>
        /// Renames a folder at strPath with strNewName.
        /// </summary>
        /// <param name="strPathID">Folder path or ID to rename.</param>
        /// <param name="strNewName">New name of the folder.</param>
        /// <returns>A MetaData allowing interaction to reload itself and other details.</returns>
        protected MetaData RenameFolder(string strPathID, string strNewName)
        {
            if (string.IsNullOrEmpty(strPathID))
            {
                throw new ArgumentNullException("strPathID");
            }

            if (string.IsNullOrEmpty(strNewName))
            {
                throw new ArgumentNullException("strNewName");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            rp["name"] = strNewName;
            if (strPathID.StartsWith("/"))
            {
                rp["path"] = strPathID;
            }
            else
            {
                rp["pid"] = strPathID;
            }

            return JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/dir/rename?" + rp.Text),
                this);
        }

        /// <summary>
        /// Sets the date time modified on the path or ID within HiDrive to dateTimeLastModified.
        /// </summary>
        /// <param name="strPathID">Path or ID to item to set modified date time on.</param>
        /// <param name="dateTimeLastModified">Modified time to set for item.</param>
        protected void SetDateTimeModified(string strPathID, DateTime dateTimeLastModified)
        {
            if (string.IsNullOrEmpty(strPathID))
            {
                throw new ArgumentNullException("strPathID");
            }

            RequiredActiveState();

            RequestParameters rp = new RequestParameters();
            // The service expects Unix seconds, and DateTimeHelpers does the conversion, for
            // example 1970-01-01 00:00:10 becomes "10".
            rp["mtime"] = DateTimeHelpers.DateTimeToUnix(dateTimeLastModified).ToString();
            if (strPathID.StartsWith("/"))
            {
                rp["path"] = strPathID;
            }
            else
            {
                rp["pid"] = strPathID;
            }

            // PATCH on /meta changes only the fields sent, which here is just mtime.
            Patch(ApiBase + "/meta?" + rp.Text);
        }

        /// <summary>
        /// Initializes the access layer with the context of making calls that may not succeed during debugging.
        /// </summary>
        /// <returns>True if it succeeds, false if it fails.</returns>
        protected override bool OpenInit()
        {
            // If OnBeforeOpen returns true, that is treated as success and skips the base
            // initialization, the root folder setup and OnAfterOpen.
            if (OnBeforeOpen())
            {
                return true;
            }

            if (base.OpenInit())
            {
                // Root folders are built only once per open session. Close sets them to null so
                // the next open rebuilds them.
                if (_rootFolders == null)
                {
                    _rootFolders = new HiDriveRootFolderCollection(this);
                    // HiDrive has a single root, "/". Every item Folder and FullPath is prefixed
                    // with this value.
                    _rootFolders.Add("/");

                    GetAccountInfo();
                }

                OnAfterOpen();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a value from HiDrive and converts it to the object specified.  
        /// 
        /// This allows a generic format of a value Json descriptor at the root level 
        ///  that is not in strict form to the shema to be handled.
        /// </summary>
        /// <typeparam name="T">Type of object to be extracted from the Value.</typeparam>
        /// <param name="strUrl">Url to download from HiDrive.</param>
        /// <returns>The value contained in a Json descriptor as the type specified within the json descriptor.</returns>
        protected T GetValueObject<T>(string strUrl)
        {
            RequiredActiveState();

            // The JSON is read as a wrapper object, and its Value is the part returned.
            return JsonComponentUtil.LoadFromJson<ValueObject<T>>(
                Get(strUrl), this).Value;
        }

        /// <summary>
        /// Special case that gets authentication tokens from request and sets the values.
        /// </summary>
        /// <param name="sender">Sending OAuthAuthenticator object.</param>
        /// <param name="strUrl">Url to use for the GetAuthTokens() call, specialized for HiDrive.</param>
        /// <param name="fHandled">True if handled, false if not.</param>
        protected void InternalBeforeGetOAuth(object sender, string strUrl, ref bool fHandled)
        {
            // The token request is posted without an Authorization header, since no access token
            // exists yet and the credentials travel as parameters.
            OAuthToken token = JsonComponentUtil.LoadFromJson<OAuthToken>(
                Post(strUrl, null, new HttpRequestInfo()
                {
                    DontSendAuthorization = true
                }), this);

            ((OAuthAuthenticator)sender).Values["access_token"] = token.AccessToken;
            ((OAuthAuthenticator)sender).Values["expires_in"] = token.ExpiresIn;
            ((OAuthAuthenticator)sender).Values["refresh_token"] = token.RefreshToken;

            // Setting fHandled stops the authenticator from running its own token request as well.
            fHandled = true;
        }

        /// <summary>
        /// Refreshes the Access Token using the Refresh Token if we have one.
        /// </summary>
        /// <returns>True if it succeeds, false if it fails.</returns>
        protected override bool InternalRefreshAccess()
        {
            // Any failure, whether the network, the parse or a missing refresh token, returns
            // false instead of throwing. The caller decides whether to sign in again.
            try
            {
                RequestParameters rp = new RequestParameters();
                rp["client_id"] = Authenticator.ClientID;
                rp["client_secret"] = Authenticator.ClientSecret;
                // This reads the refresh token saved by InternalBeforeGetOAuth. The reply's
                // refresh token is not stored, so the same one is used again on later refreshes.
                rp["refresh_token"] = Authenticator.GetValues("refresh_token");
                rp["grant_type"] = "refresh_token";

                // The refresh request also goes out without an Authorization header, so an expired
                // access token is not sent.
                OAuthToken token = JsonComponentUtil.LoadFromJson<OAuthToken>(
                    Post(Authenticator.AccessTokenUrl, rp.Text, new HttpRequestInfo()
                    {
                        DontSendAuthorization = true
                    }), this);

                Authenticator.Values["access_token"] = token.AccessToken;
                Authenticator.Values["token_type"] = token.TokenType;
                Authenticator.Values["expires_in"] = token.ExpiresIn.ToString();
                // Refresh token field, not needed

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Routine to convert errors returned from the server to CloudAccessException.
        /// </summary>
        /// <param name="cloudResponse">Cloud response.</param>
        /// <param name="responseStream">Stream representing the response data.</param>
        protected override void ProcessError(CloudResponse cloudResponse, Stream responseStream)
        {
            CloudStringStream stringResponseStream = new CloudStringStream();
            // The response is copied to a string first, so the raw text is still available for the
            // exception when JSON parsing fails.
            responseStream.CopyTo(stringResponseStream);

            ErrorResponse er;
            // A body that is not the expected JSON still produces a CloudWebException, carrying
            // the raw text instead of a code.
            try
            {
                er = JsonComponentUtil.LoadFromJson<ErrorResponse>(stringResponseStream.StringData, this);
            }
            catch
            {
                throw new CloudWebException(
                    cloudResponse.StatusCode,
                    stringResponseStream.StringData);
            }

            // This method always throws. Both branches end in a CloudWebException.
            throw new CloudWebException(
                cloudResponse.StatusCode,
                er.Message, 
                er.Code);
        }
    }
}
