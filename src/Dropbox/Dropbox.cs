/*
 * Connects the generic cloud storage component to the Dropbox API v2, authorized with an OAuth 2
 * Bearer token. The data contract classes are request and response shapes that travel as JSON,
 * either in a request body or in the Dropbox-API-Arg header. Each storage override maps an item
 * operation onto an API method. That method posts to the RPC or content base URL and parses the
 * JSON reply, usually into MetaData that the override loads back into the item. One shared
 * Authorization header parameter holds the token; it is filled after the token exchange and again
 * on each open.
 */
using System;
using System.ComponentModel;
using QuariBex.Authentication;
using QuariBex.Base;
using QuariBex.Common;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;

namespace QuariBex.Dropbox
{
    #region Requests and Responses
    /// <summary>
    /// Class represent a create folder parameter class for a dropbox resource
    /// Refer from dropbox API v2 create folder
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class CreateFolderParam : DropboxResource
    {
        /// <summary>
        /// Serialized as the JSON body of files/create_folder; the only member is path, which the
        /// constructor sets once.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "path")]
        /// <summary>
        /// Path in the user's Dropbox to create.
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        public CreateFolderParam(string strPath)
        {
            Path = strPath;
        }
    }

    /// <summary>
    /// Class represent a list folder result for a dropbox resource
    /// Refer from dropbox API v2 list folder
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ListFolderResult : DropboxResource
    {
        /// <summary>
        /// Deserialized from both list_folder and list_folder/continue responses. ListFolder keeps
        /// requesting pages while HasMore is true and merges each page's Entries into the first
        /// page's collection.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "entries")]
        /// <summary>
        /// Metadata of items.
        /// </summary>
        public MetaDataCollection Entries
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(Name = "cursor")]
        /// <summary>
        /// Pass the cursor into list_folder/continue to see what's changed in the folder since your previous query.
        /// </summary>
        public string Cursor
        {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMember(Name = "has_more")]
        /// <summary>
        /// If true, then there are more entries available. Pass the cursor to list_folder/continue to retrieve the rest.
        /// </summary>
        public bool HasMore
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Class represent a list folder parameter for a dropbox resource
    /// Refer from dropbox API v2 list folder
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class ListFolderParam : DropboxResource
    {
        /// <summary>
        /// The constructor turns every flag off, so a request built from a path alone asks for
        /// plain metadata. ListFolder then copies its own arguments over the three include flags.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "path")]
        /// <summary>
        /// A string(utf8), up to 4096 bytes collapsed.	
        ///	The path to the folder you want to see the contents of.
        /// </summary>
        public string Path
        {
            get;
            set;
        }
        /// <summary>
        /// If true, the list folder operation will be applied recursively to all subfolders and the response will contain contents of all subfolders.
        /// </summary>
        public bool Recursive { get; set; }

        
        [System.Runtime.Serialization.DataMember(Name = "include_media_info")]
        /// <summary>
        ///If true, FileMetadata.media_info is set for photo and video.
        /// </summary>
        public bool IncludeMediaInfo { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "include_deleted")]
        /// <summary>
        /// If true, DeletedMetadata will be returned for deleted file or folder, otherwise DeletedMetadata will not be returned. 
        /// Note: Deletion Tracking is only available for a folder over a year in retrospect.
        /// </summary>
        public bool IncludeDeleted { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "include_has_explicit_shared_members")]
        /// <summary>
        /// If true, FileSharingInfo.has_explicit_shared_members is set for the shared file or folder.
        /// </summary>
        public bool IncludeHasExplicitSharedMembers { get; set; }

        public ListFolderParam(string strPath)
        {
            Path = strPath;
            Recursive = false;
            IncludeMediaInfo = false;
            IncludeDeleted = false;
            IncludeHasExplicitSharedMembers = false;
        }
    }

    /// <summary>
    /// Class represent a get metadata parameter for a dropbox resource
    /// Refer from dropbox API v2 get metadata
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class GetMetaDataParam : DropboxResource
    {
        /// <summary>
        /// Same shape as ListFolderParam without the recursion flag; the constructor turns all
        /// three include flags off.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "path")]
        /// <summary>
        ///The path of a file or folder on Dropbox.
        /// </summary>
        public string Path
        {
            get;
            set;
        }
        [System.Runtime.Serialization.DataMember(Name = "include_media_info")]
        /// <summary>
        ///If true, FileMetadata.media_info is set for photo and video.
        /// </summary>
        public bool IncludeMediaInfo { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "include_deleted")]
        /// <summary>
        /// If true, DeletedMetadata will be returned for deleted file or folder, otherwise LookupError.not_found will be returned.
        /// Default false
        /// </summary>
        public bool IncludeDeleted { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "include_has_explicit_shared_members")]
        /// <summary>
        ///If true, the results will include a flag for each file indicating whether or not that file has any explicit members.
        /// </summary>
        public bool IncludeHasExplicitSharedMembers { get; set; }

        public GetMetaDataParam(string strPath)
        {
            Path = strPath;
            IncludeMediaInfo = false;
            IncludeDeleted = false;
            IncludeHasExplicitSharedMembers = false;
        }
    }
    #endregion

    [DesignTimeVisible(true)]
    public class Dropbox : CloudOAuthStorage<DropboxItem, DropboxRootFolder>
    {
        /// <summary>
        /// JSON calls for account, listing, create, copy, move, delete and share go to ApiBase.
        /// Calls whose body is file bytes (upload, upload sessions, download) go to ApiContentBase
        /// and pass their arguments as JSON in the Dropbox-API-Arg header instead.
        /// </summary>
        public const string ApiBase = "https://api.dropbox.com/2";
        public const string ApiContentBase = "https://content.dropboxapi.com/2";

        #region Initialize
        public Dropbox()
        {
            // Each parameter is tagged with the OAuth step it belongs to: the first group shapes
            // the authorization request and the second the token request. Both groups may be
            // rendered into the query string or the body, while the Authorization entry is
            // rendered only as a header.
            OAuthInitParamCollection authParams = new OAuthInitParamCollection();
            // v2 Authentication
            authParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("response_type", new OAuthInitParam("", "code", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("state", new OAuthInitParam("", "STATE", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            // v2 Access Token
            authParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("grant_type", new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("code", new OAuthInitParam("", "{VALUE:code}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("grant_type", new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("client_secret", new OAuthInitParam("", "{CLIENTSECRET}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            authParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content));
            // HeaderParam is kept as a property so that BeginOpen and InternalBeforeGetOAuth can
            // later overwrite its Value with the Bearer token; it starts out empty.
            HeaderParam = new OAuthInitParam("", "", OAuthRequestSteps.AuthenticationHeaderRequest, OAuthRenderLocation.Header);
            authParams.Add("Authorization", HeaderParam);

            _authenticator = new OAuthAuthenticator(this, OAuthVersion.V2, authParams, null);
            Authenticator.CallbackUrl = "https://127.0.0.1";
            Authenticator.AccessTokenUrl = "https://api.dropbox.com/1/oauth2/token";
            Authenticator.AuthorizationUrl = "https://www.dropbox.com/1/oauth2/authorize";

            // The token exchange is taken over by InternalBeforeGetOAuth, which posts the token
            // request and parses the JSON token response itself.
            Authenticator.BeforeGetAuthTokens += InternalBeforeGetOAuth;
            // With the default content type cleared, each call sets its own: JSON for RPC bodies
            // and octet-stream for uploads, while the download request info sets none.
            RequestInfo.ContentType = "";
        }

        protected OAuthInitParam HeaderParam { get; set; }
        #endregion

        #region Manage Component Activeness
        /// <summary>
        /// Start the connection to server
        /// </summary>
        public override void Open()
        {
            // EndOpen runs on every exit from this block. That includes the early CantOpen return,
            // which happens before BeginOpen, and the return when the component is already active
            // after BeginOpen.
            try
            {
                if (this.CantOpen)
                {
                    return;
                }
                // BeginOpen must run before OpenInit because it loads the stored access token into
                // the Authorization header used by the account request that OpenInit makes.
                BeginOpen();
                if (this.Active)
                {
                    return;
                }

                OpenInit();
            }
            finally
            {
                this.EndOpen();
            }
        }

        public override void Close()
        {
            base.Close();
            // With the root folder collection dropped, the next successful OpenInit builds it
            // again and repeats the account request.
            _rootFolders = null;
        }
        #endregion

        #region Storage Interface
        public override CloudStorageItemCollection<DropboxItem> GetList(string strPath)
        {
            // Listing always goes through the paginated ListFolder with every include flag off;
            // the raw metadata is then turned into DropboxItem objects.
            MetaDataCollection metaDataCollection = ListFolder(strPath);
            DropboxItemCollection dropItemCollection = new DropboxItemCollection();
            dropItemCollection.LoadFromMetaData(metaDataCollection);
            return dropItemCollection;
        }

        public override void Copy(DropboxItem itemToCopy, string strTarget)
        {
            if (itemToCopy == null)
                throw new ArgumentNullException("itemToCopy");
            // The source item keeps its own metadata; the result describing the copy is loaded
            // into a new item that has no parent.
            MetaData mdResult = CopyItem(itemToCopy.FullPath, strTarget);
            DropboxItem copiedItem = new DropboxItem(null);
            copiedItem.LoadFromMetaData(mdResult);
        }

        public override void Move(DropboxItem itemToMove, string strTarget)
        {
            if (itemToMove == null)
                throw new ArgumentNullException("itemToMove");
            MetaData mdResult = MoveItem(itemToMove.FullPath, strTarget);
            // The moved item is updated in place, so the caller's object picks up the server's
            // metadata for the new location.
            itemToMove.LoadFromMetaData(mdResult);
        }

        public override void Upload(DropboxItem itemToUpload)
        {
            if (itemToUpload == null)
                throw new ArgumentNullException("itemToUpload");
            // Folder items are created through CreateFolder instead of being uploaded, and nothing
            // is read from their LoadStream.
            if (ItemType.Folder == itemToUpload.ItemType)
            {
                CreateFolder(itemToUpload);
                return;
            }
            // The item's StreamLastModified becomes the client_modified time, and UploadFile's
            // default of overwriting applies.
            MetaData mdResult = UploadFile(itemToUpload.FullPath, itemToUpload.LoadStream, itemToUpload.StreamLastModified);
            itemToUpload.LoadFromMetaData(mdResult);
        }

        public override void Update(DropboxItem itemToUpdate)
        {
            if (itemToUpdate == null)
                throw new ArgumentNullException("itemToUpdate");
            if (ItemType.Folder == itemToUpdate.ItemType)
            {
                // no need for this operation
                return;
            }
            // Unlike Upload, no modification time is passed, so the re-upload carries no
            // client_modified value.
            MetaData mdResult = UploadFile(itemToUpdate.FullPath, itemToUpdate.LoadStream);
            itemToUpdate.LoadFromMetaData(mdResult);
        }

        public override void Download(DropboxItem itemToDownload)
        {
            if (itemToDownload == null)
                throw new ArgumentNullException("itemToDownload");
            
            // The file bytes are written into the item's LoadStream; no metadata comes back, so
            // the item itself is not reloaded.
            DownloadFile(itemToDownload.FullPath, itemToDownload.LoadStream);
        }

        public override void CreateFolder(DropboxItem itemToCreate)
        {
            if (itemToCreate == null)
                throw new ArgumentNullException("itemToCreate");
            MetaData mdResult = CreateFolder(itemToCreate.FullPath);
            itemToCreate.LoadFromMetaData(mdResult);
        }

        public override void RemoveFolder(DropboxItem itemToRemove)
        {
            if (itemToRemove == null)
                throw new ArgumentNullException("itemToRemove");
            // Folder removal and file deletion share the same delete endpoint, and the metadata
            // returned for the entry is loaded back into the item.
            MetaData mdResult = DeleteItem(itemToRemove.FullPath);
            itemToRemove.LoadFromMetaData(mdResult);
        }

        public override void DeleteFile(DropboxItem itemToDelete)
        {
            if (itemToDelete == null)
                throw new ArgumentNullException("itemToDelete");
            MetaData mdResult = DeleteItem(itemToDelete.FullPath);
            itemToDelete.LoadFromMetaData(mdResult);
        }

        public override void Rename(DropboxItem itemToRename, string strNewName)
        {
            if (itemToRename == null)
                throw new ArgumentNullException("itemToRename");
            if (string.IsNullOrEmpty(strNewName))
                throw new ArgumentNullException("strNewName");
            // A rename is a move to a path built from the item's Folder and the new name, so the
            // item stays in the same parent folder.
            MetaData mdResult = MoveItem(itemToRename.FullPath, BuildPathName(itemToRename.Folder, strNewName));
            itemToRename.LoadFromMetaData(mdResult);
        }

        public override void SetFileTime(DropboxItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            // We don't support this on dropbox
        }

        public override ShareResult GetShare(DropboxItem item, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
        {
            // Only the path is used: visibility and nShareValidityInMinutes are not passed to
            // Share, and Share always reports the result as Public.
            return Share(item.FullPath);
        }
        #endregion

        #region Utils
        #region StorageInfo
        public override StorageInfo GetStorageInfo()
        {
            StorageInfo storageInfo = new StorageInfo();
            // Two requests are needed: the display name comes from the account call and the byte
            // counts come from the space usage call.
            Account accountInfo = JsonComponentUtil.LoadFromJson<Account>(Post(ApiBase + "/users/get_current_account", "", null), this);
            SpaceUsage spaceUsage = JsonComponentUtil.LoadFromJson<SpaceUsage>(Post(ApiBase + "/users/get_space_usage", "", null), this);
            storageInfo.Total = (long)spaceUsage.Allocation.Allocated;
            storageInfo.Used = (long)spaceUsage.Used;
            // Remaining is derived rather than read. With 2,147,483,648 bytes allocated and
            // 500,000,000 used, it is 1,647,483,648.
            storageInfo.Remaining = storageInfo.Total - storageInfo.Used;
            storageInfo.UserID = accountInfo.Name.DisplayName;

            return storageInfo;
        }
        #endregion

        #region API
        /// <summary>
        /// Get A infomation by current authentication_token
        /// </summary>
        /// <returns></returns>
        public Account GetAccountInfo()
        {
            RequiredActiveState();
            return JsonComponentUtil.LoadFromJson<Account>(Post(ApiBase + "/users/get_current_account", "", null), this);
        }

        /// <summary>
        /// List folder contents
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public MetaDataCollection ListFolder(
            string strPath = "",
            bool fIncludeMediaInfo = false,
            bool fIncludeDeleted = false,
            bool fIncludeHasExplicitSharedMembers = false)
        {
            RequiredActiveState();
            // The API names the root with an empty path, so a caller's "/" is sent as ""; every
            // other path is sent unchanged.
            if (strPath == "/")
                strPath = "";
            ListFolderParam requestedModel = new ListFolderParam(strPath);
            requestedModel.IncludeDeleted = fIncludeDeleted;
            requestedModel.IncludeMediaInfo = fIncludeMediaInfo;
            requestedModel.IncludeHasExplicitSharedMembers = fIncludeHasExplicitSharedMembers;

            // The request body is the JSON of the parameter object, and the response JSON is
            // parsed back into a ListFolderResult.
            var result = JsonComponentUtil.LoadFromJson<ListFolderResult>(
                Post(ApiBase + "/files/list_folder", 
                JsonComponentUtil.GetJsonFrom(requestedModel, true, false), 
                new HttpRequestInfo { ContentType = "application/json" }), this);

            MetaDataCollection entries = result.Entries;
            // Each continuation uses the cursor from the previous page, and its entries are
            // appended to the first page's collection, which is the one returned. Example: pages
            // of 2000, 2000 and 500 entries return one collection of 4500.
            while (result.HasMore)
            {
                // list_folder
                ListFolderContinueParam continueRequestedModel = new ListFolderContinueParam(result.Cursor);
                // list_folder/continue
                result = JsonComponentUtil.LoadFromJson<ListFolderResult>(
                    Post(ApiBase + "/files/list_folder/continue",
                    JsonComponentUtil.GetJsonFrom(continueRequestedModel, true, false),
                    new HttpRequestInfo { ContentType = "application/json" }), this);
                //add all results
                entries.AddRange(result.Entries);
            }
            return entries;
        }

        /// <summary>
        /// Upload file
        /// </summary>
        /// <param name="strPath"></param>
        /// <param name="stream"></param>
        /// <param name="contentModifiedAt"></param>
        /// <param name="fOverwrite"></param>
        /// <returns></returns>
        public MetaData UploadFile(
            string strPath, 
            Stream stream, 
            DateTime? contentModifiedAt = null, bool fOverwrite = true)
        {
            if (string.IsNullOrEmpty(strPath))
                throw new ArgumentNullException("strPath");
            if (stream == null)
                throw new ArgumentNullException("strFileName");
            RequiredActiveState();
            // 1048576 bytes is 1 MiB, so a 500 KB stream goes out in one files/upload call while a
            // stream of 1048576 bytes or more uses an upload session. The choice relies on
            // stream.Length, so the stream has to report its length.
            if (stream.Length < 1048576)// < 1MB, upload as usual
            {
                #region UPLOAD (normal)
                var uploadParam = new UploadParam(strPath);
                // Without contentModifiedAt, no client_modified value is set on the upload
                // arguments.
                if (contentModifiedAt.HasValue)
                    uploadParam.ClientModified = DateTimeHelpers.DateTimeToIso8601(
                        contentModifiedAt.Value, "-", ":", "");

                HttpRequestInfo requestInfo = new HttpRequestInfo { ContentType = "application/octet-stream" };
                // Content endpoints take their arguments in this header because the request body
                // holds the raw file bytes.
                requestInfo.Headers["Dropbox-API-Arg"] = JsonComponentUtil.GetJsonFrom(uploadParam, true, true);

                // The upload response is buffered as a string and parsed into the metadata of the
                // stored file.
                CloudStringStream response = new CloudStringStream();
                Post(ApiContentBase + "/files/upload", stream, response, requestInfo);
                return JsonComponentUtil.LoadFromJson<MetaData>(response.StringData, this);
                #endregion
            }

            // > 1MB, use the chunked upload method
            // Temp chunk length for 4MB
            const int CHUNK_LENGTH = 4 * 1024 * 1024;
            // Each read fills at most one 4 MiB buffer. A short read just makes a smaller chunk,
            // because the offsets advance by the bytes actually read.
            byte[] buffer = new byte[CHUNK_LENGTH];
            int nReadLength = 0;
            // 1. first call start
            var startParam = new UploadSessionStartParam();
            // 2. call append
            var appendParam = new UploadSessionAppendParam();
            // 3.call finish
            var finishParam = new UploadSessionFinishParam();
            // set commit information for finish.
            finishParam.CommitInfo.Path = strPath;
            if (contentModifiedAt.HasValue)
                finishParam.CommitInfo.ClientModified = DateTimeHelpers.DateTimeToIso8601(
                        contentModifiedAt.Value, "-", ":", "");

            HttpRequestInfo chunkRequestInfo = new HttpRequestInfo { ContentType = "application/octet-stream" };

            bool alreadyStarted = false;
            var chunkOutStream = new CloudStringStream();
            // Session flow for a 10 MiB stream: the first 4 MiB chunk opens the session and sets
            // both offsets to 4194304. The second chunk is appended and moves them to 8388608. The
            // last 2 MiB is appended and moves them to 10485760, and finish then commits at that
            // offset.
            while ((nReadLength = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                MemoryStream nextStream = new MemoryStream(nReadLength);
                nextStream.Write(buffer, 0, nReadLength);

                // The first chunk travels with the start call rather than an append, so the
                // session never opens empty.
                if (!alreadyStarted)
                {
                    chunkRequestInfo.Headers["Dropbox-API-Arg"] = JsonComponentUtil.GetJsonFrom(startParam, true, true);
                    // 1. call start api using 
                    Post(ApiContentBase + "/files/upload_session/start", nextStream, chunkOutStream, chunkRequestInfo);
                    UploadSessionStartResult startResult = JsonComponentUtil.LoadFromJson<UploadSessionStartResult>(chunkOutStream.StringData, this);

                    // 2. prepare for append operation
                    appendParam.Cursor.SessionID = startResult.SessionID;
                    // Both cursors share the session id and are kept at the same offset, which
                    // always equals the bytes already sent in this session.
                    appendParam.Cursor.Offset = (ulong)nextStream.Length;
                    // 3. prepare for finish operation
                    finishParam.Cursor.SessionID = startResult.SessionID;
                    finishParam.Cursor.Offset = (ulong)nextStream.Length;
                    alreadyStarted = true;
                    // Skipping to the next read keeps the first chunk from also being sent as an
                    // append.
                    continue;
                }
                chunkRequestInfo.Headers["Dropbox-API-Arg"] = JsonComponentUtil.GetJsonFrom(appendParam, true, true);
                //2. call append operation
                Post(ApiContentBase + "/files/upload_session/append_v2", nextStream, chunkOutStream, chunkRequestInfo);
                // The offset moves forward only after the append call returns, so it counts bytes
                // that were actually posted.
                appendParam.Cursor.Offset += (ulong)nextStream.Length;
                // update offset
                finishParam.Cursor.Offset += (ulong)nextStream.Length;
            }
            // The finish arguments carry the commit path and optional client_modified together
            // with the final offset; the body posted with them is empty.
            chunkRequestInfo.Headers["Dropbox-API-Arg"] = JsonComponentUtil.GetJsonFrom(finishParam, true, true);
            //3. call finish operation
            Post(ApiContentBase + "/files/upload_session/finish", new MemoryStream(), chunkOutStream, chunkRequestInfo);
            // The same output stream is reused for every session call, and its string data here is
            // parsed as the final file metadata.
            return JsonComponentUtil.LoadFromJson<MetaData>(chunkOutStream.StringData, this);
        }

        /// <summary>
        /// Download a file from dropbox
        /// </summary>
        /// <param name="strPath">Target path</param>
        /// <param name="stream">Save/Load stream</param>
        public void DownloadFile(string strPath, Stream stream)
        {
            if (string.IsNullOrEmpty(strPath))
                throw new ArgumentNullException("strPath");
            if (stream == null)
                throw new ArgumentNullException("stream");
            RequiredActiveState();

            // The path travels in the Dropbox-API-Arg header. The response body is the raw file,
            // which is written straight into the caller's stream rather than parsed.
            var downParam = new DownloadParam(strPath);
            HttpRequestInfo requestInfo = new HttpRequestInfo();
            requestInfo.Headers["Dropbox-API-Arg"] =
               JsonComponentUtil.GetJsonFrom(downParam, true, true);

            // Download api doesn't need any stream to be posted
            Post(ApiContentBase + "/files/download", new MemoryStream(), stream, requestInfo);
        }

        /// <summary>
        /// Create a folder
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public MetaData CreateFolder(string strPath)
        {
            // Null or empty paths are rejected before the active check, so they fail even on a
            // closed component.
            if (string.IsNullOrEmpty(strPath))
                throw new ArgumentNullException("strPath");
            RequiredActiveState();

            var requestedModel = new CreateFolderParam(strPath);

            var result = JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/files/create_folder",
                    JsonComponentUtil.GetJsonFrom(requestedModel, true, false),
                    new HttpRequestInfo { ContentType = "application/json" }), this);
            //
            // fill a missing type since this api doesn't return a Metadata type
            //
            result.Type = "folder";
            return result;
        }

        /// <summary>
        /// Copy a file/folder in Dropbox from one location to another
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="strTargetPath"></param>
        /// <returns></returns>
        public MetaData CopyItem(string strSource, string strTargetPath)
        {
            if (string.IsNullOrEmpty(strSource))
                throw new ArgumentNullException("strSource");
            if (string.IsNullOrEmpty(strTargetPath))
                throw new ArgumentNullException("strTargetPath");
            RequiredActiveState();

            // MoveParam supplies the source and target pair that the copy endpoint also takes.
            MoveParam requestedModel = new MoveParam(strSource, strTargetPath);

            return JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/files/copy",
                    JsonComponentUtil.GetJsonFrom(requestedModel, true, false),
                    new HttpRequestInfo { ContentType = "application/json" }), this);
        }

        /// <summary>
        /// Move a file/folder from one location to another
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="strTargetPath"></param>
        /// <returns></returns>
        public MetaData MoveItem(string strSource, string strTargetPath)
        {
            if (string.IsNullOrEmpty(strSource))
                throw new ArgumentNullException("strSource");
            if (string.IsNullOrEmpty(strTargetPath))
                throw new ArgumentNullException("strTargetPath");
            RequiredActiveState();

            MoveParam requestedModel = new MoveParam(strSource, strTargetPath);

            var result = JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/files/move",
                    JsonComponentUtil.GetJsonFrom(requestedModel, true, false),
                    new HttpRequestInfo { ContentType = "application/json" }), this);
            return result;
        }

        /// <summary>
        /// Delete a file/folder
        /// </summary>
        /// <param name="strPath">target to delete</param>
        /// <returns></returns>
        public MetaData DeleteItem(string strPath)
        {
            if (string.IsNullOrEmpty(strPath))
                throw new ArgumentNullException("strPath");
            RequiredActiveState();
            DeleteParam requestedModel = new DeleteParam(strPath);
            var result = JsonComponentUtil.LoadFromJson<MetaData>(
                Post(ApiBase + "/files/delete",
                    JsonComponentUtil.GetJsonFrom(requestedModel, true, false),
                    new HttpRequestInfo { ContentType = "application/json" }), this);
            return result;
        }

        public ShareResult Share(string strPath, bool fShortUrl = true)
        {
            if (string.IsNullOrEmpty(strPath))
                throw new ArgumentNullException("strPath");
            RequiredActiveState();

            var link = JsonComponentUtil.LoadFromJson<SharedLinkResult>(
                Post(ApiBase + "/sharing/create_shared_link_with_settings",
                    JsonComponentUtil.GetJsonFrom(new ShareParam(strPath), true, false),
                    new HttpRequestInfo { ContentType = "application/json" }), this);
            // A missing or empty expires value gives a link with no expiry; otherwise the ISO 8601
            // string is parsed into a DateTime.
            return new ShareResult
            {
                Link = link.Url,
                Expiry = string.IsNullOrEmpty(link.Expires) ? (DateTime?)null : DateTimeHelpers.Iso8601ToDateTime(link.Expires),
                Visibility = ShareVisibility.Public
            };
        }
        #endregion
        #endregion

        #region Event Handlers
        protected override void BeginOpen()
        {
            base.BeginOpen();
            // The header is rebuilt from the authenticator's stored access_token on every open,
            // including when the component turns out to be active already.
            HeaderParam.Value = "Bearer " + Authenticator.GetValues("access_token");
        }

        protected override bool OpenInit()
        {
            // When OnBeforeOpen returns true, the base initialization is skipped and the open
            // counts as successful, with no root folders built and no OnAfterOpen raised.
            if (OnBeforeOpen())
                return true;
            bool result= base.OpenInit();
            if (result)
            {
                // The single "/" root is built only when no collection exists yet, and the account
                // request runs only in that case; Close resets the collection to null.
                if (_rootFolders == null)
                {
                    _rootFolders = new DropboxRootFolderCollection(this);
                    _rootFolders.Add("/");
                    GetAccountInfo();
                }
                OnAfterOpen();
            }
            return result;
        }

        protected void InternalBeforeGetOAuth(object sender, string strUrl, ref bool fHandled)
        {
            // The token request is posted without a body and without the Authorization header, so
            // any earlier Bearer value in HeaderParam is not sent.
            var result = JsonComponentUtil.LoadFromJson<OAuthToken>(Post(strUrl, null, new HttpRequestInfo(){ 
                DontSendAuthorization = true
            }),this);

            (sender as OAuthAuthenticator).Values["access_token"] = result.AccessToken;
            (sender as OAuthAuthenticator).Values["expires_in"] = result.ExpiresIn;
            //set header
            HeaderParam.Value = "Bearer " + result.AccessToken;
            // Setting fHandled reports the exchange as done, and the access_token stored above is
            // what BeginOpen reads on later opens.
            fHandled = true;
        }

        protected override void ProcessError(CloudResponse cloudResponse, Stream responseStream)
        {
            // The whole error body is buffered first, so it can be parsed and, if parsing fails,
            // still reported as raw text.
            CloudStringStream body = new CloudStringStream();
            responseStream.CopyTo(body);
            ErrorResponse response = null;
            try
            {
                response = JsonComponentUtil.LoadFromJson<ErrorResponse>(body.StringData, this);
            }
            catch
            {
                // Any parse failure becomes a CloudWebException carrying the status code and the
                // unparsed body.
                throw new CloudWebException(cloudResponse.StatusCode, body.StringData);
            }
            // A parsed error is reported by its Message, so this method always ends in an
            // exception.
            throw new CloudWebException(cloudResponse.StatusCode, response.Message);
        }
        #endregion
    }
}
