/*
 * WebDAV storage client that maps the generic cloud storage operations onto HTTP requests against
 * one server URL. Item-level overrides check their arguments and then call path-based helpers.
 * Those helpers require an active session, build a URL with GetServerUrl, and issue PropFind,
 * MkCol, or the inherited Put, Get, Delete and Move calls. Open must succeed first: OpenInit
 * creates the root collection with a single "/" root, and Close drops it so the next open rebuilds
 * it. A listing returns PROPFIND XML, which WebDavItemCollection parses into items.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.WebDav
{
    public class WebDav : CloudCredentialStorage<WebDavItem, WebDavRootFolder>
    {
        /// <summary>
        /// Stores the value after it has passed through RemoveLastSlash. GetServerUrl joins request
        /// paths onto this base.
        /// </summary>
        private string _server;

        public WebDav()
        {
            // Expect100Continue is a process-wide ServicePointManager setting. Creating any
            // instance therefore turns off the 100-continue handshake for later HTTP connections
            // in the whole application, not just for this client.
            System.Net.ServicePointManager.Expect100Continue = false;
        }

        public string Server
        {
            get { return _server; }
            set { _server = RemoveLastSlash(value); }
        }

        #region Open/Close

        /// <summary>
        /// Returns early when CantOpen is set. Otherwise BeginOpen runs, and OpenInit runs only if
        /// the client is not already Active. EndOpen sits in finally, so it runs on every exit,
        /// including both early returns and any exception.
        /// </summary>
        public override void Open()
        {
            try
            {
                if (CantOpen) return;

                BeginOpen();

                if (Active) return;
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

            // Clearing the roots makes the next OpenInit build a fresh collection with the "/"
            // root instead of reusing the old items.
            _rootFolders = null;
        }

        #endregion

        #region CloudStorage Methods

        /// <summary>
        /// Each call sends a depth-1 PROPFIND and parses the result into a new collection. Nothing
        /// is cached here, so every call reaches the server.
        /// </summary>
        public override CloudStorageItemCollection<WebDavItem> GetList(string strPath)
        {
            var xmlResponse = GetFileList(strPath);
            var items = new WebDavItemCollection();
            items.LoadFromXmlData(xmlResponse);
            return items;
        }

        /// <summary>
        /// Arguments are validated first, so null input raises ArgumentNullException. Every valid
        /// call then ends in NotSupportedException.
        /// </summary>
        public override void Copy(WebDavItem itemToCopy, string strTarget)
        {
            if (itemToCopy == null) throw new ArgumentNullException("itemToCopy");
            if (string.IsNullOrEmpty(strTarget)) throw new ArgumentNullException("strTarget");

            throw new NotSupportedException("Copy");
        }

        /// <summary>
        /// Same pattern as Copy: argument checks, then NotSupportedException for any valid call.
        /// </summary>
        public override void Move(WebDavItem itemToMove, string strTarget)
        {
            if (itemToMove == null) throw new ArgumentNullException("itemToMove");
            if (string.IsNullOrEmpty(strTarget)) throw new ArgumentNullException("strTarget");

            throw new NotSupportedException("Move");
        }

        /// <summary>
        /// A folder item is routed to CreateFolder, and no content is uploaded for it. A file's
        /// LoadStream is sent into its parent folder under its Name.
        /// </summary>
        public override void Upload(WebDavItem itemToUpload)
        {
            if (itemToUpload == null) throw new ArgumentNullException("itemToUpload");

            if (ItemType.Folder == itemToUpload.ItemType)
            {
                CreateFolder(itemToUpload);
                return;
            }

            UploadFile(itemToUpload.Folder, itemToUpload.Name, itemToUpload.LoadStream);
            // The item is reset only after the upload returns, so a failed request leaves its
            // type, times and path untouched. It becomes a file with the current local times, gets
            // its FullPath rebuilt, and takes its Size from the stream length.
            itemToUpload.InitWithDefaults(false, null, null);
            itemToUpload.Size = itemToUpload.LoadStream.Length;
        }

        /// <summary>
        /// Folders return without contacting the server. Files are sent again under the same folder
        /// and name, using the same steps and order as Upload.
        /// </summary>
        public override void Update(WebDavItem itemToUpdate)
        {
            if (itemToUpdate == null) throw new ArgumentNullException("itemToUpdate");

            if (ItemType.Folder == itemToUpdate.ItemType)
            {
                return;
            }

            UploadFile(itemToUpdate.Folder, itemToUpdate.Name, itemToUpdate.LoadStream);
            itemToUpdate.InitWithDefaults(false, null, null);
            itemToUpdate.Size = itemToUpdate.LoadStream.Length;
        }

        /// <summary>
        /// Get writes the remote content at FullPath into the item's LoadStream. FullPath is used
        /// exactly as the listing or UpdateFullPath produced it.
        /// </summary>
        public override void Download(WebDavItem itemToDownload)
        {
            if (itemToDownload == null) throw new ArgumentNullException("itemToDownload");
            DownloadFile(itemToDownload.FullPath, itemToDownload.LoadStream);
        }

        /// <summary>
        /// MKCOL runs under the parent folder first. InitWithDefaults then marks the item as a
        /// folder with current times, which also gives its FullPath the trailing slash.
        /// </summary>
        public override void CreateFolder(WebDavItem itemToCreate)
        {
            if (itemToCreate == null) throw new ArgumentNullException("itemToCreate");
            CreateFolder(itemToCreate.Folder, itemToCreate.Name);
            itemToCreate.InitWithDefaults(true, null, null);
        }

        /// <summary>
        /// Uses the same DeleteItem call as DeleteFile. The folder's FullPath already ends with "/"
        /// from loading or UpdateFullPath.
        /// </summary>
        public override void RemoveFolder(WebDavItem itemToRemove)
        {
            if (itemToRemove == null) throw new ArgumentNullException("itemToRemove");
            DeleteItem(itemToRemove.FullPath);
        }

        /// <summary>
        /// Sends a delete for the file's FullPath through the shared DeleteItem helper.
        /// </summary>
        public override void DeleteFile(WebDavItem itemToDelete)
        {
            if (itemToDelete == null) throw new ArgumentNullException("itemToDelete");
            DeleteItem(itemToDelete.FullPath);
        }

        /// <summary>
        /// The move stays inside the item's own folder. Name and FullPath change locally only after
        /// the server call returns, so a failed rename leaves the item as it was.
        /// </summary>
        public override void Rename(WebDavItem itemToRename, string strNewName)
        {
            if (itemToRename == null) throw new ArgumentNullException("itemToRename");
            if (string.IsNullOrEmpty(strNewName)) throw new ArgumentNullException("strNewName");
            RenameItem(itemToRename.Folder, itemToRename.Name, strNewName);
            itemToRename.Name = strNewName;
            itemToRename.UpdateFullPath();
        }

        public override void SetFileTime(WebDavItem itemToSet,
            DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            if (itemToSet == null) throw new ArgumentNullException("itemToSet");
        }

        public override ShareResult GetShare(WebDavItem item, ShareVisibility visibility = ShareVisibility.Public,
            int nShareValidityInMinutes = 0)
        {
            throw new NotSupportedException("GetShare");
        }

        public override StorageInfo GetStorageInfo()
        {
            var storageInfo = new StorageInfo();
            storageInfo.Total = 0;
            storageInfo.Used = 0;
            storageInfo.Remaining = 0;
            return storageInfo;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Depth 1 asks for the folder and its direct children. The empty body is, under WebDAV, a
        /// request for all properties. The folder's own response comes back alongside its
        /// children's responses.
        /// </summary>
        public string GetFileList(string strPath)
        {
            if (string.IsNullOrEmpty(strPath)) throw new ArgumentNullException("strPath");
            RequiredActiveState();

            var strServerPath = GetServerUrl(strPath);
            var strXml = PropFind(strServerPath, "", 1);
            return strXml;
        }

        /// <summary>
        /// The content type is taken from the file extension, with application/octet-stream when no
        /// type is known. The response body is read into a string stream that is then discarded.
        /// </summary>
        public void UploadFile(string strPath, string strFileName, Stream stream)
        {
            if (string.IsNullOrEmpty(strPath)) throw new ArgumentNullException("strPath");
            if (string.IsNullOrEmpty(strFileName)) throw new ArgumentNullException("strFileName");
            if (stream == null) throw new ArgumentNullException("stream");
            RequiredActiveState();

            // The encoded file name is appended directly to this URL. For the root, strPath "/"
            // yields Server + "/", so the name follows a slash; folder FullPaths built in this
            // code also end with "/".
            var strServerPath = GetServerUrl(strPath);
            var httpRequestInfo = new HttpRequestInfo();
            httpRequestInfo.ContentType = MimeType.GetMimeType(Path.GetExtension(strFileName), "application/octet-stream");
            this.Put(strServerPath + UrlEncode3986(strFileName), stream, new CloudStringStream(), httpRequestInfo);
        }

        public void DownloadFile(string strPath, Stream stream)
        {
            if (string.IsNullOrEmpty(strPath)) throw new ArgumentNullException("strPath");
            if (stream == null) throw new ArgumentNullException("stream");
            RequiredActiveState();

            var strServerPath = GetServerUrl(strPath);
            this.Get(strServerPath, stream);
        }

        /// <summary>
        /// The encoded name plus a trailing slash is appended to the parent URL, so the MKCOL
        /// target is written as a collection URL.
        /// </summary>
        protected void CreateFolder(string strPath, string strName)
        {
            if (string.IsNullOrEmpty(strPath)) throw new ArgumentNullException("strPath");
            if (string.IsNullOrEmpty(strName)) throw new ArgumentNullException("strName");
            RequiredActiveState();

            var strServerPath = GetServerUrl(strPath);
            this.MkCol(strServerPath + UrlEncode3986(strName) + "/");
        }

        protected void DeleteItem(string strPath)
        {
            if (string.IsNullOrEmpty(strPath)) throw new ArgumentNullException("strPath");
            RequiredActiveState();

            var strServerPath = GetServerUrl(strPath);
            this.Delete(strServerPath);
        }

        protected void RenameItem(string strPath, string strOldName, string strNewName)
        {
            if (string.IsNullOrEmpty(strPath)) throw new ArgumentNullException("strPath");
            if (string.IsNullOrEmpty(strNewName)) throw new ArgumentNullException("strNewName");
            RequiredActiveState();

            var httpRequestInfo = new HttpRequestInfo();
            // The Destination header points at the new name in the same folder, and the request
            // itself targets the old name's URL. Move is called with an empty body.
            httpRequestInfo.Headers.Add("Destination", GetServerUrl(strPath) + UrlEncode3986(strNewName));
            this.Move(GetServerUrl(strPath) + UrlEncode3986(strOldName), "", httpRequestInfo);
        }

        protected bool SetFileTime(string strPath, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            if (string.IsNullOrEmpty(strPath)) throw new ArgumentNullException("strPath");
            RequiredActiveState();

            // Builds a PROPPATCH body that writes creationdate in ISO 8601 form and
            // getlastmodified in the standard form. These are the formats LoadFromXmlNode parses
            // back.
            var sbPayload = new StringBuilder();
            sbPayload.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sbPayload.Append("<D:propertyupdate xmlns:D=\"DAV:\">");
            sbPayload.Append("  <D:set>");
            sbPayload.Append("    <D:prop>");
            sbPayload.Append("      <D:creationdate>");
            // Each time falls back on the other, so one of them must have a value or the call
            // throws InvalidOperationException.
            sbPayload.Append(DateTimeHelpers.DateTimeToIso8601((dateTimeCreated ?? dateTimeLastModified).Value));
            sbPayload.Append("      </D:creationdate>");
            sbPayload.Append("      <D:getlastmodified>");
            sbPayload.Append(DateTimeHelpers.DateTimeToStandard((dateTimeLastModified ?? dateTimeCreated).Value));
            sbPayload.Append("      </D:getlastmodified>");
            sbPayload.Append("    </D:prop>");
            sbPayload.Append("  </D:set>");
            sbPayload.Append("</D:propertyupdate>");
            
            var strResponse = PropPatch(GetServerUrl(strPath), sbPayload.ToString(), 
                new HttpRequestInfo() { ContentType = "application/xml; charset=\"utf-8\"" });

            // The result is true whenever PropPatch returns; a failure shows up only as an
            // exception.
            return true;
        }

        /// <summary>
        /// Turns a storage path into a full request URL based on Server.
        /// </summary>
        protected string GetServerUrl(string strPath)
        {
            string strReturn;
            // The bare root "/" is appended as is, giving Server + "/" with the trailing slash
            // that names are later appended to. Every other path goes through MergerPath.
            if ("/" == strPath)
            {
                strReturn = Server + strPath;
            }
            else
            {
                strReturn = MergerPath(Server, strPath);
            }

            return strReturn;
        }

        #endregion

        #region DOM

        /// <summary>
        /// Wraps the request text in a string stream and returns the whole response body as a
        /// string. The CloudResponse from the stream overload is dropped.
        /// </summary>
        public virtual string PropFind(string strUrl, string strRequest, int nDepth, HttpRequestInfo httpRequestInfo = null)
        {
            var requestStream = new CloudStringStream();
            var responseStream = new CloudStringStream();

            requestStream.StringData = strRequest;
            PropFind(strUrl, requestStream, responseStream, nDepth, httpRequestInfo);

            return responseStream.StringData;
        }

        public virtual QuariBex.Base.CloudResponse PropFind(string strUrl, Stream requestStream, Stream responseStream, int nDepth, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.PropFind, true);
            httpRequestInfo = httpRequestInfo ?? new HttpRequestInfo();
            // A caller's HttpRequestInfo is reused and its Depth header is overwritten; a new one
            // is created when none is passed. GetFileList sends 1, which limits the answer to
            // direct children.
            httpRequestInfo.Headers["Depth"] = nDepth.ToString();

            return DoRequest("PROPFIND", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        /// <summary>
        /// Same string wrapping as the PropFind string overload, returning the response body text.
        /// </summary>
        public virtual string PropPatch(string strUrl, string strRequest, HttpRequestInfo httpRequestInfo = null)
        {
            var requestStream = new CloudStringStream();
            var responseStream = new CloudStringStream();

            requestStream.StringData = strRequest;
            PropPatch(strUrl, requestStream, responseStream, httpRequestInfo);

            return responseStream.StringData;
        }

        /// <summary>
        /// Unlike PropFind, no header is added here, so the content type has to come from the
        /// caller's HttpRequestInfo, as in SetFileTime.
        /// </summary>
        public virtual QuariBex.Base.CloudResponse PropPatch(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.PropPatch, true);

            return DoRequest("PROPPATCH", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        /// <summary>
        /// The body defaults to empty, because creating a plain collection needs no payload.
        /// </summary>
        public virtual string MkCol(string strUrl, string strRequest = "", HttpRequestInfo httpRequestInfo = null)
        {
            var requestStream = new CloudStringStream();
            var responseStream = new CloudStringStream();

            requestStream.StringData = strRequest;
            MkCol(strUrl, requestStream, responseStream, httpRequestInfo);

            return responseStream.StringData;
        }

        public virtual QuariBex.Base.CloudResponse MkCol(string strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.MkCol, true);

            return DoRequest("MKCOL", strUrl, requestStream, responseStream, httpRequestInfo);
        }

        #endregion

        #region Protected Open/Close Supporting functions

        protected override bool OpenInit()
        {
            // If OnBeforeOpen returns true, the method reports success at once and skips base
            // OpenInit, root setup and OnAfterOpen.
            if (OnBeforeOpen()) return true;

            if (base.OpenInit())
            {
                // The "/" root is created only once and survives repeated opens until Close sets
                // it back to null.
                if (_rootFolders == null)
                {
                    _rootFolders = new WebDavRootFolderCollection(this);
                    _rootFolders.Add("/");
                }

                OnAfterOpen();

                return true;
            }

            return false;
        }

        #endregion
    }
}
