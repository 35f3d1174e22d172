/*
 * Talks to a WebDAV server over HTTP. Each public item operation (upload, update, download, create
 * folder, delete, rename, list) first checks its arguments. It then calls a path-level helper that
 * turns the item's folder path and name into a server URL through GetServerUrl and sends one
 * request: PUT, GET, MKCOL, DELETE, MOVE, PROPFIND or PROPPATCH. The Server address is the state
 * they all share, since every request URL starts with it, and each helper calls
 * RequiredActiveState before sending, so they expect an opened account. Listing runs GetList, then
 * GetFileList, then PropFind with Depth 1, and WebDavItemCollection parses the returned
 * multistatus XML into items. Copy, Move and GetShare always throw NotSupportedException, and
 * storage totals are reported as zero.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.WebDav
{
    /// <summary>
    /// Provides methods to work with a WebDAV account using the HTTP 1.1 and WebDAV Extensions.
    /// </summary>
    /// <remarks>
    /// WebDAV Extensions
    /// </remarks>
    public class WebDav : CloudCredentialStorage<WebDavItem, WebDavRootFolder>
    {
        /// <summary>
        /// Server address with no trailing slash, as stored by the Server setter; GetServerUrl puts
        /// it at the front of every request URL.
        /// </summary>
        private string _server;

        /// <summary>
        /// Expect100Continue is a process-wide ServicePointManager setting. Turning it off stops
        /// the HTTP stack from sending an Expect: 100-continue header and waiting for an interim
        /// reply before request bodies such as PUT uploads. It affects every HttpWebRequest in the
        /// application domain, not just this account.
        /// </summary>
        public WebDav()
        {
            //  https://bugzilla.novell.com/show_bug.cgi?id=321080
            //  https://bugzilla.novell.com/show_bug.cgi?id=424799
            ServicePointManager.Expect100Continue = false;
        }

        /// <summary>
        /// The Address URL of the WebDAV account.
        /// </summary>
        public String Server
        {
            get { return _server; }
            set { 
                _server = CloudBase.RemoveLastSlash(value); 
            }
        }
        /// <summary>
        /// Performs initialization and than attempts to open the WebDAV account by using the current status of <see cref="WebDav.Active"/> as well as the <see cref="Server"/>, <see cref="QuariBex.Base.ICredentialStorage.UserName"/> and <see cref="QuariBex.Base.ICredentialStorage.UserPassword"/> PropertyInfo.
        /// Initialization includes adding the root folder and updating the supported item actions.
        /// </summary>
        public override void Open()
        {
            // The finally block runs EndOpen on every path. That includes the early return when
            // CantOpen is true, before BeginOpen was called, the return for an already Active
            // account, and an exception thrown by OpenInit.
            try
            {
                if (CantOpen)
                {
                    return;
                }

                BeginOpen();

                // An account that is already Active is not initialised a second time, so its
                // existing root folders and cached listings are kept.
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
        /// <summary>
        /// Closes the active WebDAV accounts session and clears the root folder collection.
        /// </summary>
        public override void Close()
        {
            base.Close();

            // Dropping the root folder collection makes the next OpenInit build a fresh one with a
            // new "/" root, so listings cached during the closed session are not reused.
            _rootFolders = null;
        }
        /// <summary>
        /// Gets a list of items from the specified path.
        /// </summary>
        /// <param name="strPath">The path to the files and or folders to get.</param>
        /// <returns>Returns a list of all the files and folders from the specified path.</returns>
        //  PROPFIND
        public override CloudStorageItemCollection<WebDavItem> GetList(String strPath)
        {
            // Listing has two steps: GetFileList fetches the raw multistatus XML for strPath at
            // depth 1, and a new collection parses it. Callers such as WebDavItem.Items and
            // WebDavRootFolder.Items copy these items into their own collection and set its
            // Parent.
            String strXml = GetFileList(strPath);

            WebDavItemCollection items = new WebDavItemCollection();

            items.LoadFromXmlData(strXml);

            return items;
        }
        /// <summary>
        /// (Not Supported)
        /// Not supported since the WebDAV API does not support this operation.
        /// </summary>
        /// <param name="itemToCopy">The file of folder item to copy.</param>
        /// <param name="strTarget">The file or folder item target folder</param>
        public override void Copy(WebDavItem itemToCopy, String strTarget)
        {
            // The arguments are validated before the NotSupportedException, so a null item or an
            // empty target reports ArgumentNullException first.
            if (null == itemToCopy)
            {
                throw new ArgumentNullException("itemToCopy");
            }

            if (String.IsNullOrEmpty(strTarget))
            {
                throw new ArgumentNullException("strTarget");
            }

            throw new NotSupportedException("Copy");
        }
        /// <summary>
        /// (Not Supported)
        /// Not supported since the WebDAV API does not support this operation.
        /// </summary>
        /// <param name="itemToMove">The file or folder item to move.</param>
        /// <param name="strTarget">The destination path the file of folder item is being moved to.</param>
        public override void Move(WebDavItem itemToMove, String strTarget)
        {
            // Same order as Copy: argument checks come before the NotSupportedException.
            if (null == itemToMove)
            {
                throw new ArgumentNullException("itemToMove");
            }

            if (String.IsNullOrEmpty(strTarget))
            {
                throw new ArgumentNullException("strTarget");
            }

            throw new NotSupportedException("Move");
        }
        /// <summary>
        /// Uploads the specified file or folder to host WebDAV account.
        /// </summary>
        /// <param name="itemToUpload">The file or folder item to upload.</param>
        public override void Upload(WebDavItem itemToUpload)
        {
            if (null == itemToUpload)
            {
                throw new ArgumentNullException("itemToUpload");
            }

            // A folder item has no content, so uploading it becomes a MKCOL through CreateFolder,
            // and LoadStream is never read.
            if (ItemType.Folder == itemToUpload.ItemType)
            {
                CreateFolder(itemToUpload);

                return;
            }

            // The item's Folder path, which ends in '/', plus its Name form the target URL.
            // LoadStream must be non-null, or UploadFile throws ArgumentNullException.
            UploadFile(itemToUpload.Folder, itemToUpload.Name, itemToUpload.LoadStream);

            //  Reset item properties
            itemToUpload.InitWithDefaults(false, null, null);

            // After the PUT, InitWithDefaults marks the item as a file, stamps both dates with the
            // current time and rebuilds FullPath. Size is then read from the stream length, so it
            // reflects the bytes supplied rather than a value reported by the server.
            itemToUpload.Size = itemToUpload.LoadStream.Length;
        }
        /// <summary>
        /// Updates the specified file on the host WebDAV account.
        /// </summary>
        /// <param name="itemToUpdate">The file item to upload to.</param>
        public override void Update(WebDavItem itemToUpdate)
        {
            if (null == itemToUpdate)
            {
                throw new ArgumentNullException("itemToUpdate");
            }

            // Folders have no content to replace, so Update on a folder returns without sending
            // any request.
            if (ItemType.Folder == itemToUpdate.ItemType)
            {
                return;
            }

            UploadFile(itemToUpdate.Folder, itemToUpdate.Name, itemToUpdate.LoadStream);

            //  Reset item properties
            itemToUpdate.InitWithDefaults(false, null, null);

            // Same reset as in Upload: type, dates and FullPath are rebuilt locally, and Size
            // comes from the uploaded stream.
            itemToUpdate.Size = itemToUpdate.LoadStream.Length;
        }
        /// <summary>
        /// Downloads the specified file or folder from the host WebDAV account.
        /// </summary>
        /// <param name="itemToDownload">The file item to download from.</param>
        public override void Download(WebDavItem itemToDownload)
        {
            if (null == itemToDownload)
            {
                throw new ArgumentNullException("itemToDownload");
            }

            // FullPath is used as it stands. It already holds the encoded server path, either the
            // href from a listing or the value built by UpdateFullPath, and GetServerUrl only adds
            // the server address in front.
            DownloadFile(itemToDownload.FullPath, itemToDownload.LoadStream);
        }
        /// <summary>
        /// Creates an empty folder on the host WebDAV account.
        /// </summary>
        /// <param name="itemToCreate">The folder item to create.</param>
        public override void CreateFolder(WebDavItem itemToCreate)
        {
            if (null == itemToCreate)
            {
                throw new ArgumentNullException("itemToCreate");
            }

            // The MKCOL target is built from the parent Folder path and Name. Afterwards
            // InitWithDefaults(true, …) marks the item as a folder and gives it a FullPath ending
            // in '/'.
            CreateFolder(itemToCreate.Folder, itemToCreate.Name);

            //  Reset item properties
            itemToCreate.InitWithDefaults(true, null, null);
        }
        /// <summary>
        /// Removes the specified folder from the host WebDAV account.
        /// </summary>
        /// <param name="itemToRemove">The folder item to remove.</param>
        public override void RemoveFolder(WebDavItem itemToRemove)
        {
            if (null == itemToRemove)
            {
                throw new ArgumentNullException("itemToRemove");
            }

            // Folders and files are both removed by a single DELETE on FullPath; a folder's
            // trailing slash stays in the URL.
            DeleteItem(itemToRemove.FullPath);
        }
        /// <summary>
        /// Deletes the specified file from the host WebDAV account.
        /// </summary>
        /// <param name="itemToDelete">The file item to delete.</param>
        public override void DeleteFile(WebDavItem itemToDelete)
        {
            if (null == itemToDelete)
            {
                throw new ArgumentNullException("itemToDelete");
            }

            DeleteItem(itemToDelete.FullPath);
        }
        /// <summary>
        /// Renames the specified file or folder item to the given name.
        /// </summary>
        /// <param name="itemToRename">The file or folder item to rename.</param>
        /// <param name="strNewName">The new name to rename the file or folder item to.</param>
        public override void Rename(WebDavItem itemToRename, String strNewName)
        {
            if (null == itemToRename)
            {
                throw new ArgumentNullException("itemToRename");
            }

            if (String.IsNullOrEmpty(strNewName))
            {
                throw new ArgumentNullException("strNewName");
            }

            // Name and FullPath change locally only after RenameItem returns, so a MOVE that
            // throws leaves the item untouched. For example, "a.txt" in folder "/docs/" renamed to
            // "b.txt" ends with FullPath "/docs/b.txt".
            RenameItem(itemToRename.Folder, itemToRename.Name, strNewName);

            itemToRename.Name = strNewName;
            itemToRename.UpdateFullPath();
        }
        /// <summary>
        /// Sets the date and time the specified file or folder was created and last modified.
        /// </summary>
        /// <param name="itemToSet">The file or folder item to set the time of.</param>
        /// <param name="dateTimeCreated">The date and time the file was created. Null indicates that the current date and time should be used.</param>
        /// <param name="dateTimeLastModified">The date and time the file or folder was last modified. Null indicates that the current date and time should be used.</param>
        public override void SetFileTime(WebDavItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            // Only the argument is checked; no request is sent, and the item's dates stay as they
            // are.
            if (null == itemToSet)
            {
                throw new ArgumentNullException("itemToSet");
            }
        }
        /// <summary>
        /// (Not Supported)
        /// Not supported since the WebDAV API does not support this operation.
        /// </summary>
        /// <param name="item">The file or folder item to get the share URL of.</param>
        /// <param name="visibility">The visibility of the share URL. This parameter is ignored for WebDAV.</param>
        /// <param name="nShareValidityInMinutes">The time in minutes of how long the share URL is valid. This parameter is ignored for WebDAV.</param>
        public override ShareResult GetShare(WebDavItem item, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
        {
            // Throws on every call, whatever visibility or validity is passed.
            throw new NotSupportedException("GetShare");
        }
        /// <summary>
        /// Gets the storage information from the host WebDAV account.
        /// </summary>
        /// <returns>Returns the <see cref="QuariBex.Base.StorageInfo"/> for the host WebDAV account.</returns>
        public override StorageInfo GetStorageInfo()
        {
            // Returns zero totals without contacting the server.
            return new StorageInfo { Total = 0, Used = 0, Remaining = 0 };
        }
        /// <summary>
        /// Performs a <see cref="PropFind"/> request.
        /// Used by <see cref="QuariBex.Base.CloudStorageCollectionBase.Refresh"/> to retrieve all the file and folder items from a specified path.
        /// </summary>
        /// <param name="strPath">The path to the files and or folders to get.</param>
        /// <returns>Returns an XML string containing all the file and folder items from a specified path.</returns>
        public string GetFileList(String strPath)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("strPath");
            }

            RequiredActiveState();

            // An empty body with Depth 1 asks for the collection itself plus its immediate
            // members. A WebDAV server treats a PROPFIND with no body as allprop, so
            // getcontentlength, getlastmodified and resourcetype come back for the item parser.
            return PropFind(GetServerUrl(strPath), "", 1);
        }
        /// <summary>
        /// Performs a <c>PUT</c> request.
        /// Used by <see cref="Upload"/> and <see cref="Update"/> to upload a file to the specified path.
        /// </summary>
        /// <param name="strPath">The path indicating where the file is being uploaded to.</param>
        /// <param name="strFileName">The name of the file being uploaded.</param>
        /// <param name="stream">The stream containing the data to upload.</param>
        public void UploadFile(String strPath, String strFileName, Stream stream)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("strPath");
            }

            if (String.IsNullOrEmpty(strFileName))
            {
                throw new ArgumentNullException("strFileName");
            }

            if (null == stream)
            {
                throw new ArgumentNullException("stream");
            }

            RequiredActiveState();

            // The response body of the PUT is collected here and not used afterwards.
            CloudStringStream responseStream = new CloudStringStream();

            HttpRequestInfo httpRequestInfo = new HttpRequestInfo();

            // The content type is looked up from the file extension, and application/octet-stream
            // is passed as the fallback for an extension the lookup does not know.
            httpRequestInfo.ContentType = MimeType.GetMimeType(Path.GetExtension(strFileName), "application/octet-stream");

            // The encoded name is appended directly to the folder URL, so strPath is expected to
            // end with '/'. For example, folder "/docs/" and name "a.txt" give Server +
            // "/docs/a.txt".
            Put(GetServerUrl(strPath) + CloudBase.UrlEncode3986(strFileName), stream, responseStream, httpRequestInfo);
        }
        /// <summary>
        /// Performs a <c>GET</c> request.
        /// Used by <see cref="Download"/> to download a file from the specified path.
        /// </summary>
        /// <param name="strPath">The path to the file being downloaded.</param>
        /// <param name="stream">The stream to download the file data to.</param>
        public void DownloadFile(String strPath, Stream stream)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("strPath");
            }

            if (null == stream)
            {
                throw new ArgumentNullException("stream");
            }

            RequiredActiveState();

            // The file body is written into the caller's stream rather than buffered as a string.
            Get(GetServerUrl(strPath), stream);
        }
        /// <summary>
        /// Performs a <see cref="MkCol"/> request.
        /// Used by <see cref="CreateFolder"/> to create a empty folder.
        /// </summary>
        /// <param name="strPath">The path indicating where the folder is being created.</param>
        /// <param name="strName">The name of the folder being created.</param>
        protected void CreateFolder(String strPath, String strName)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("strPath");
            }

            if (String.IsNullOrEmpty(strName))
            {
                throw new ArgumentNullException("strName");
            }

            RequiredActiveState();

            // The trailing '/' marks the URL as a collection. For example, parent "/docs/" and
            // name "new" give Server + "/docs/new/".
            MkCol(GetServerUrl(strPath) + CloudBase.UrlEncode3986(strName) + "/");
        }
        /// <summary>
        /// Performs a <c>DELETE</c> request.
        /// Used by <see cref="RemoveFolder"/> and <see cref="DeleteFile"/> to delete a file or folder item.
        /// </summary>
        /// <param name="strPath">The path to the file or folder item being deleted.</param>
        protected void DeleteItem(String strPath)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("strPath");
            }

            RequiredActiveState();

            Delete(GetServerUrl(strPath));
        }
        /// <summary>
        /// Performs a <c>MOVE</c> request.
        /// Used by <see cref="Rename"/> to rename a file or folder item by moving it.
        /// </summary>
        /// <param name="strPath">The path indicating where the file or folder item exists.</param>
        /// <param name="strOldName">The original name of the file or folder item.</param>
        /// <param name="strNewName">The new name to rename the file or folder item to.</param>
        protected void RenameItem(String strPath, String strOldName, String strNewName)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("strPath");
            }

            if (String.IsNullOrEmpty(strNewName))
            {
                throw new ArgumentNullException("strNewName");
            }

            RequiredActiveState();

            HttpRequestInfo httpRequestInfo = new HttpRequestInfo();

            // The Destination header carries an absolute URL built from the same folder and the
            // encoded new name. The item therefore stays in its folder, and only its last path
            // segment changes.
            httpRequestInfo.Headers.Add("Destination", GetServerUrl(strPath) + CloudBase.UrlEncode3986(strNewName));

            Move(GetServerUrl(strPath) + CloudBase.UrlEncode3986(strOldName), "", httpRequestInfo);
        }

        //  PROPPATCH
        protected bool SetFileTime(String strPath, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            if (String.IsNullOrEmpty(strPath))
            {
                throw new ArgumentNullException("strPath");
            }

            RequiredActiveState();

            // The PROPPATCH body sets DAV:creationdate in ISO 8601 form and DAV:getlastmodified in
            // the standard HTTP date form, the two formats WebDavItem.ParseDateTime reads back.
            StringBuilder strBuild = new StringBuilder();
            strBuild.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            strBuild.Append("<D:propertyupdate xmlns:D=\"DAV:\">");
            strBuild.Append("  <D:set>");
            strBuild.Append("    <D:prop>");
            strBuild.Append("      <D:creationdate>");
            // Each time falls back on the other; with neither, reading .Value throws
            // InvalidOperationException before any request is sent.
            strBuild.Append(DateTimeHelpers.DateTimeToIso8601((dateTimeCreated ?? dateTimeLastModified).Value));
            strBuild.Append("      </D:creationdate>");
            strBuild.Append("      <D:getlastmodified>");
            strBuild.Append(DateTimeHelpers.DateTimeToStandard((dateTimeLastModified ?? dateTimeCreated).Value));
            strBuild.Append("      </D:getlastmodified>");
            strBuild.Append("    </D:prop>");
            strBuild.Append("  </D:set>");
            strBuild.Append("</D:propertyupdate>");

            //UTF-8
            PropPatch(GetServerUrl(strPath), strBuild.ToString(), new HttpRequestInfo { ContentType = "application/xml; charset=\"utf-8\"" });

            // Always true once PropPatch returns; failures surface as exceptions, never as false.
            return true;
        }

        /// <summary>
        /// Builds the absolute URL for a server path. The root "/" is appended directly, giving
        /// Server + "/". Any other path goes through CloudBase.MergerPath together with the
        /// slash-free Server value.
        /// </summary>
        protected String GetServerUrl(String strPath)
        {
            string strServerUrl;

            if (strPath == "/")
            {
                strServerUrl = Server + strPath;
            }
            else
            {
                strServerUrl = CloudBase.MergerPath(Server, strPath);
            }

            return strServerUrl;
        }

        /// <summary>
        /// WebDAV Extensions
        /// Performs a <c>PROPFIND</c> request.
        /// </summary>
        /// <param name="strUrl">The URL of the file or folder item being modified.</param>
        /// <param name="strRequest">The request string that as sent to the server.</param>
        /// <param name="nDepth">The depth value of how deep the request should go in files and or folders.</param>
        /// <param name="httpRequestInfo">The <see cref="Base.HttpRequestInfo"/> object to use for the request. If null is passed than a new instance with default values is used.</param>
        /// <returns>Returns the response as a string.</returns>
        //  http://wiki.contribly.com/Quickstart_guide_to_WebDAV
        //  PROPFIND : Retrieving a Collection Listing
        //  PROPFIND example of a WebDAV client requesting a recursive property-value listing of the DAV:displayname, DAV:getcontentlength, DAV:getlastmodified, and DAV:resourcetype Properties on each member of the "http://www.servername.example/foo/bar/" collection, including the collection itself.
        /// <example>
        /// <code>
        /// <![CDATA[
        /// PROPFIND /container/ HTTP/1.1
        /// Host: www.servername.example
        /// Content-Type: application/xml; charset="utf-8"
        /// Content-Length: xxx
        /// Connection: Keep-Alive
        /// Depth: 1
        /// Authorization: Basic <credentials>
        /// <?xml version="1.0" encoding="utf-8" ?>
        ///   <D:propfind xmlns:D="DAV:">
        ///     <D:allprop/>
        ///   </D:propfind>
        /// ]]>
        /// </code>
        /// </example>
        public virtual String PropFind(String strUrl, String strRequest, int nDepth, HttpRequestInfo httpRequestInfo = null)
        {
            //  Create Request/Response streams
            CloudStringStream requestStream = new CloudStringStream();
            // The string overload wraps the request body and the response in CloudStringStream
            // objects and returns the response text; the stream overload below does the actual
            // request.
            CloudStringStream responseStream = new CloudStringStream();

            //  Set request data
            requestStream.StringData = strRequest;

            //  Get response
            PropFind(strUrl, requestStream, responseStream, nDepth, httpRequestInfo);

            return responseStream.StringData;
        }
        public virtual CloudResponse PropFind(String strUrl, Stream requestStream, Stream responseStream, int nDepth, HttpRequestInfo httpRequestInfo = null)
        {
            // CheckCanExecute is consulted for PROPFIND before the request headers are prepared.
            CheckCanExecute(HttpRequestMethods.PropFind, true);

            // A null HttpRequestInfo is replaced so the Depth header can always be set. A caller's
            // own instance is modified in place, and any Depth it already holds is overwritten;
            // for example, nDepth 1 becomes the header value "1".
            httpRequestInfo = httpRequestInfo ?? new HttpRequestInfo();

            httpRequestInfo.Headers["Depth"] = nDepth.ToString();

            return DoRequest("PROPFIND", strUrl, requestStream, responseStream, httpRequestInfo);
        }
        /// <summary>
        /// WebDAV Extensions
        /// Performs a <c>PROPPATCH</c> request.
        /// </summary>
        /// <param name="strUrl">The URL of the file or folder item being modified.</param>
        /// <param name="strRequest">The request string that as sent to the server.</param>
        /// <param name="httpRequestInfo">The <see cref="Base.HttpRequestInfo"/> object to use for the request. If null is passed than a new instance with default values is used.</param>
        /// <returns>Returns the response as a string.</returns>
        //  PROPPATCH
        //  http://wiki.contribly.com/Quickstart_guide_to_WebDAV
        //  http://www.webdav.org/specs/rfc4918.html#rfc.section.8.2
        //  Setting a Property and Removing a Property with a PROPPATCH
        //  PROPPATCH example of a WebDAV client setting and removing a Property on the resource "http://www.servername.example/bar.html."
        /// <example>
        /// <code>
        /// <![CDATA[
        /// PROPPATCH /bar.html HTTP/1.1
        /// Host: www.servername.example
        /// Content-Type: application/xml; charset="utf-8"
        /// Content-Length: xxx
        /// Connection: Keep-Alive
        /// Authorization: Basic <credentials>
        /// <?xml version="1.0" encoding="utf-8" ?>
        ///   <D:propertyupdate xmlns:D="DAV:" xmlns:Z="http://www.w3.com/standards/z39.50/">
        ///     <D:set>
        ///       <D:prop>
        ///         <Z:Authors/>
        ///       </D:prop>
        ///     </D:set>
        ///     <D:remove>
        ///       <D:prop><Z:Copyright-Owner/></D:prop>
        ///     </D:remove>
        ///   </D:propertyupdate>
        /// ]]>
        /// </code>
        /// </example>
        public virtual String PropPatch(String strUrl, String strRequest, HttpRequestInfo httpRequestInfo = null)
        {
            //  Create Request/Response streams
            CloudStringStream requestStream = new CloudStringStream();
            // Same wrapping as the string PropFind: the body goes in as a string and the response
            // text comes back.
            CloudStringStream responseStream = new CloudStringStream();

            //  Set request data
            requestStream.StringData = strRequest;

            //  Get response
            PropPatch(strUrl, requestStream, responseStream, httpRequestInfo);

            return responseStream.StringData;
        }
        public virtual CloudResponse PropPatch(String strUrl, Stream requestStream, Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.PropPatch, true);

            // Unlike PropFind, a null httpRequestInfo is passed on to DoRequest unchanged.
            return DoRequest("PROPPATCH", strUrl, requestStream, responseStream, httpRequestInfo);
        }
        /// <summary>
        /// WebDAV Extensions
        /// Performs a <c>MKCOL</c> request.
        /// </summary>
        /// <param name="strUrl">The URL of the file or folder item being modified.</param>
        /// <param name="strRequest">The request string that as sent to the server.</param>
        /// <param name="httpRequestInfo">The <see cref="Base.HttpRequestInfo"/> object to use for the request. If null is passed than a new instance with default values is used.</param>
        /// <returns>Returns the response as a string.</returns>
        //  http://wiki.contribly.com/Quickstart_guide_to_WebDAV
        //  http://www.webdav.org/specs/rfc4918.html#rfc.section.9.3.1
        //  Making a Collection
        //  MKCOL example of a WebDAV client creating a new collection located at "http://www.servername.example/fizz/"
        /// <example>
        /// <code>
        /// <![CDATA[
        /// MKCOL /fizz/ HTTP/1.1
        /// Host: www.servername.example
        /// Content-Type: application/xml; charset="utf-8"
        /// Content-Length: xxx
        /// Connection: Keep-Alive
        /// Authorization: Basic <credentials>
        /// ]]>
        /// </code>
        /// </example>
        /// <example>
        /// <code>
        /// <![CDATA[
        /// MKCOL /foo/bar/ HTTP/1.1
        /// Host: server.example 
        /// Keep-Alive: 300 
        /// Connection: Keep-Alive 
        /// Content-Length: 202 
        /// Content-Type: text/xml 
        /// Authorization: Digest username="user", realm="user@host.example", 
        /// nonce="<nonce>", 
        /// uri="/foo/bar/", response="<response>", 
        /// qop=auth, opaque="<opaque>", 
        /// cnonce="<cnonce>", 
        /// nc=00000001, algorithm=MD5
        ///  
        /// <?xml version="1.0" encoding="utf-8" ?> 
        ///   <D:propfind xmlns:D="DAV:"> 
        ///     <D:prop xmlns:R="http://ns.example.com/boxschema/"> 
        ///       <R:author/> 
        ///       <R:description/> 
        ///     </D:prop> 
        ///   </D:propfind> 
        /// ]]>
        /// </code>
        /// </example>
        public virtual String MkCol(String strUrl, String strRequest = "", HttpRequestInfo httpRequestInfo = null)
        {
            //  Create Request/Response streams
            CloudStringStream requestStream = new CloudStringStream();
            // strRequest defaults to an empty string, so CreateFolder sends MKCOL with an empty
            // body.
            CloudStringStream responseStream = new CloudStringStream();

            //  Set request data
            requestStream.StringData = strRequest;

            //  Get response
            MkCol(strUrl, requestStream, responseStream, httpRequestInfo);

            return responseStream.StringData;
        }
        public virtual CloudResponse MkCol(String strUrl, Stream requestStream,
                                  Stream responseStream, HttpRequestInfo httpRequestInfo = null)
        {
            CheckCanExecute(HttpRequestMethods.MkCol, true);

            return DoRequest("MKCOL", strUrl, requestStream, responseStream, httpRequestInfo);
        }


        /// <summary>
        /// Returns true without touching the root folders when OnBeforeOpen reports that it handled
        /// the open. Otherwise the base initialisation runs first. Only if it succeeds are the root
        /// folders created and OnAfterOpen raised; false is returned when the base initialisation
        /// fails.
        /// </summary>
        protected override bool OpenInit()
        {
            if (OnBeforeOpen())
            {
                return true;
            }

            if (base.OpenInit())
            {
                // _rootFolders is created once and survives repeated opens until Close sets it to
                // null. Its single root "/" maps to Server + "/" in GetServerUrl.
                if (null == _rootFolders)
                {
                    _rootFolders = new WebDavRootFolderCollection(this);
                    _rootFolders.Add("/");
                }

                OnAfterOpen();

                return true;
            }

            return false;
        }
    }
}
