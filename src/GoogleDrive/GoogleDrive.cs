namespace QuariBex.GoogleDrive
{
	using Base;
	using Authentication;
	using Common;
	using System;
	using System.IO;
	using System.Net;
	using System.Collections.Generic;
	using System.ComponentModel;

	/// <summary>
	/// A storage provider for GoogleDrive
	/// </summary>
	[DesignTimeVisible(true)]
	public class GoogleDrive : CloudOAuthStorage<GoogleDriveItem, GoogleDriveRootFolder>
	{
		/// <summary>
		/// The base url for GoogleDrive requests
		/// </summary>
		public const string ApiBase = "https://www.googleapis.com/drive/v2";

		/// <summary>
		/// The base url for GoogleDrive upload requests
		/// </summary>
		public const string ApiUploadBase = "https://www.googleapis.com/upload/drive/v2";

		/// <summary>
		/// Gets the account information
		/// </summary>
		/// <returns>Information about the currently logged in account</returns>
		public DriveAbout GetAccountInfo(bool? fIncludeSubscribed = true, long? nMaxChangeIDCount = null, long? nStartChangeID = null)
		{
			RequiredActiveState();

			RequestParameters requestParameters = new RequestParameters();
			// A null flag becomes the string "" after ToString, so includeSubscribed is then sent
			// empty.
			requestParameters["includeSubscribed"] = fIncludeSubscribed.ToString().ToLower();
			if (nMaxChangeIDCount.HasValue)
				requestParameters["maxChangeIdCount"] = nMaxChangeIDCount.ToString().ToLower();
			if (nStartChangeID.HasValue)
				requestParameters["startChangeId"] = nStartChangeID.ToString().ToLower();

			string strResponseJson = Get(ApiBase + "/about?" + requestParameters.Text);
			return JsonComponentUtil.LoadFromJson<DriveAbout>(strResponseJson, this);
		}

		/// <summary>
		/// Constructor for the GoogleDriveStorage.
		/// 
		/// Automatically applies the GoogleDrive Authentication, which is defined in this library
		/// </summary>
		public GoogleDrive()
		{
			// Scopes are joined with "+" to build the {SCOPETEXT} value used in the authorization
			// request.
			ScopeCollection scScopes = new ScopeCollection("+", true);
			scScopes.Add("https://www.googleapis.com/auth/drive");

			OAuthInitParamCollection oOAuthParams = new OAuthInitParamCollection();
			// Each parameter is bound to one OAuth step. The Authentication set builds the consent
			// URL, GetAuthTokens builds the code exchange, and AuthenticationHeaderRequest
			// attaches the token to API calls. client_id and redirect_uri appear in two steps
			// because both requests need them.
			oOAuthParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			// The offline access type, together with the forced approval prompt, asks the service
			// to return a refresh token. InternalRefreshAccess depends on that token.
			oOAuthParams.Add("access_type", new OAuthInitParam("", "offline", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("scope", new OAuthInitParam("", "{SCOPETEXT}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("state", new OAuthInitParam("", "profile", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("response_type", new OAuthInitParam("", "code", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("approval_prompt", new OAuthInitParam("", "force", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));

			// {VALUE:code} is filled from the authorization code taken from the callback URL.
			oOAuthParams.Add("code", new OAuthInitParam("", "{VALUE:code}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("client_id", new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("client_secret", new OAuthInitParam("", "{CLIENTSECRET}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("redirect_uri", new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
			oOAuthParams.Add("grant_type", new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));

			oOAuthParams.Add("access_token", new OAuthInitParam("", "{VALUE:access_token}", OAuthRequestSteps.AuthenticationHeaderRequest, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));

			// The callback URL is the local loopback address. The browser is redirected there with
			// the code in the query string.
			_authenticator = new OAuthAuthenticator(this, OAuthVersion.V2, oOAuthParams, scScopes) { CallbackUrl = "http://127.0.0.1", AccessTokenUrl = "https://accounts.google.com/o/oauth2/token", AuthorizationUrl = "https://accounts.google.com/o/oauth2/auth" };
			// The token exchange is done by InternalBeforeGetOAuth, which stores the tokens
			// itself.
			Authenticator.BeforeGetAuthTokens += InternalBeforeGetOAuth;
		}

		#region Overrides of CloudComponent
		public override void Open()
		{
			try
			{
				// Open does nothing when opening is not allowed. The finally block still calls
				// EndOpen, even when BeginOpen was skipped.
				if (CantOpen)
					return;
				BeginOpen();

				// An already active connection is left as it is.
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
			// Clearing the root folders makes the next OpenInit rebuild them and call
			// GetAccountInfo again.
			_rootFolders = null;
		}

		protected override bool OpenInit()
		{
			// A handler of the before-open event may take over the open, in which case it is
			// reported as successful.
			if (OnBeforeOpen())
				return true;
			if (base.OpenInit())
			{
				if (_rootFolders == null)
				{
					_rootFolders = new GoogleDriveRootFolderCollection(this);
					// "root" is the service alias for the top folder of the drive.
					_rootFolders.Add("root");

					// The result is discarded. The call makes the first open fail early if the
					// token is not accepted.
					GetAccountInfo();
				}

				OnAfterOpen();
				return true;
			}
			return false;
		}

		#endregion

		#region Abstract overrides of CloudStorage
		public override CloudStorageItemCollection<GoogleDriveItem> GetList(string strPath)
		{
			var filelist = GetFileList(strPath);
			
			var results = new GoogleDriveItemCollection();
			results.LoadFromMetaData(filelist);

			return results;
		}

		public override void Copy(GoogleDriveItem itemToCopy, string strTarget)
		{
			throw new NotSupportedException();
		}

		public override void Move(GoogleDriveItem itemToMove, string strNewName)
		{
			throw new NotSupportedException();
		}

		public override void Upload(GoogleDriveItem itemToUpload)
		{
			if (null == itemToUpload)
				throw new ArgumentNullException("itemToUpload");

			if (ItemType.Folder == itemToUpload.ItemType)
				CreateFolder(itemToUpload);
			else
			{
				var md = InsertFile(itemToUpload.ParentID, itemToUpload.Name, itemToUpload.LoadStream, itemToUpload.StreamLastModified);

				itemToUpload.LoadFromMetaData(md);
			}
		}

		public override void Update(GoogleDriveItem itemToUpdate)
		{
			if (null == itemToUpdate)
				throw new ArgumentNullException("itemToUpdate");

			// Folders have no content to upload, so updating a folder does nothing.
			if (ItemType.Folder != itemToUpdate.ItemType)
			{
				var md = UpdateFile(itemToUpdate.MetaData.ID, itemToUpdate.ParentID, itemToUpdate.Name, itemToUpdate.LoadStream, itemToUpdate.StreamLastModified);

				itemToUpdate.LoadFromMetaData(md);

				// After new content is uploaded, the modified time is patched again from the
				// stream time.
				SetFileTime(itemToUpdate, itemToUpdate.StreamCreated, itemToUpdate.StreamLastModified);
			}
		}

		public override void Download(GoogleDriveItem itemToDownload)
		{
			if (null == itemToDownload)
				throw new ArgumentNullException("itemToDownload");

			DownloadFile(itemToDownload.MetaData.DownloadUrl, itemToDownload.LoadStream);
		}

		public override void CreateFolder(GoogleDriveItem itemToCreate)
		{
			if (null == itemToCreate)
				throw new ArgumentNullException("itemToCreate");

			var md = CreateFolder(itemToCreate.ParentID, itemToCreate.Name);

			itemToCreate.LoadFromMetaData(md);
		}

		public override void RemoveFolder(GoogleDriveItem itemToRemove)
		{
			if (null == itemToRemove)
				throw new ArgumentNullException("itemToRemove");

			DeleteItem(itemToRemove.MetaData.ID);
		}

		public override void DeleteFile(GoogleDriveItem itemToDelete)
		{
			if (null == itemToDelete)
				throw new ArgumentNullException("itemToDelete");

			DeleteItem(itemToDelete.MetaData.ID);
		}

		public override void Rename(GoogleDriveItem itemToRename, string strNewName)
		{
			if (null == itemToRename)
				throw new ArgumentNullException("itemToRename");
			if (String.IsNullOrEmpty(strNewName))
				throw new ArgumentNullException("strNewName");

			var newTitle = new MetaData { Title = strNewName };

			// Patch sends patchRequest and writes the reply into patchMetaData.
			var patchMetaData = new CloudStringStream();
			var patchRequest = new CloudStringStream();

			patchRequest.StringData = JsonComponentUtil.GetJsonFrom(newTitle);
			var requestParameters = new RequestParameters();
			// "nochange" keeps the modified date of the file unchanged when only the title
			// changes.
			requestParameters["modifiedDateBehavior"] = "nochange";

			var requestInfo = new HttpRequestInfo { ContentType = "application/json; charset=UTF-8" };

			Patch(ApiBase + "/files/" + itemToRename.MetaData.ID + "?" + requestParameters.Text, patchRequest, patchMetaData, requestInfo);

			var renamedFile = JsonComponentUtil.LoadFromJson<MetaData>(patchMetaData.StringData, this);

			itemToRename.LoadFromMetaData(renamedFile);
		}

		public override void SetFileTime(GoogleDriveItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
		{
			if (null == itemToSet)
				throw new ArgumentNullException("itemToSet");
			
			// Without a modified time nothing is sent. The created time is not sent by this method
			// at all.
			if (!dateTimeLastModified.HasValue)
				return;

			var newModifiedDate = new MetaData();
			// The separators produce an ISO 8601 string such as 2000-01-02T03:04:05, with no
			// fraction separator.
			newModifiedDate.ModifiedDate = DateTimeHelpers.DateTimeToIso8601((DateTime)dateTimeLastModified, "-", ":", "");

			var patchMetaData = new CloudStringStream();
			var patchRequest = new CloudStringStream();

			patchRequest.StringData = JsonComponentUtil.GetJsonFrom(newModifiedDate);
			var requestParameters = new RequestParameters();
			// "fromBody" makes the service take the modified date from the JSON body instead of
			// the current time.
			requestParameters["modifiedDateBehavior"] = "fromBody";

			var requestInfo = new HttpRequestInfo { ContentType = "application/json; charset=UTF-8" };

			Patch(ApiBase + "/files/" + itemToSet.MetaData.ID + "?" + requestParameters.Text, patchRequest, patchMetaData, requestInfo);

			var patchedFile = JsonComponentUtil.LoadFromJson<MetaData>(patchMetaData.StringData, this);

			itemToSet.LoadFromMetaData(patchedFile);
		}

		public override ShareResult GetShare(GoogleDriveItem itemToShare, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
		{
			if (null == itemToShare)
				throw new ArgumentNullException("itemToShare");

			// Every visibility is granted the reader role with the value "me". The
			// nShareValidityInMinutes parameter has no effect here.
			var visAccountType = GoogleAccountType.Anyone;
			switch (visibility)
			{
				case ShareVisibility.AnUser:
					visAccountType = GoogleAccountType.User;
					break;
				case ShareVisibility.Public:
					visAccountType = GoogleAccountType.Anyone;
					break;
				case ShareVisibility.Collaborators:
					visAccountType = GoogleAccountType.Group;
					break;
				case ShareVisibility.Company:
					visAccountType = GoogleAccountType.Domain;
					break;
				default:
					throw new ArgumentOutOfRangeException("visibility");
			}

			InsertPermission(itemToShare.MetaData.ID, GoogleDriveRole.Reader, visAccountType, "me");

			// The metadata is read again after the permission is added, so that AlternateLink
			// reflects the new share.
			var md = GetMetaData(itemToShare.MetaData.ID);
			itemToShare.LoadFromMetaData(md);

			return new ShareResult { Link = md.AlternateLink };
		}

		public override StorageInfo GetStorageInfo()
		{
			StorageInfo returnValue = new StorageInfo();

			DriveAbout about = GetAccountInfo(true);

			// A missing quota value counts as 0. For example, Total 15000000000 and Used
			// 4000000000 give Remaining 11000000000. With no total, Remaining becomes negative.
			returnValue.Total = about.QuotaBytesTotal ?? 0;
			returnValue.Used = about.QuotaBytesUsed ?? 0;
			returnValue.Remaining = returnValue.Total - returnValue.Used;

			returnValue.UserID = about.Name;

			return returnValue;
		}
		#endregion

		public MetaData GetMetaData(string strFileOrFolderID = "")
		{
			RequiredActiveState();

			string strUrl = ApiBase + "/files/" + strFileOrFolderID;
			string strResponseJson = Get(strUrl);

			var resultValue = JsonComponentUtil.LoadFromJson<MetaData>(strResponseJson, this);

			return resultValue;
		}

		public MetaDataCollection GetFileList(string strFolderID = "", bool fTrashed = false, int? nMaxResults = null, string strSearchQuery = null)
		{
			RequiredActiveState();

			// A query is built only when no explicit search query is given. With an empty folder
			// ID and no query, the request has no filter, and the service returns files from all
			// folders, trashed ones included.
			if (String.IsNullOrEmpty(strSearchQuery))
			{
				if (!String.IsNullOrEmpty(strFolderID))
					strSearchQuery = "'" + strFolderID + "' in parents and trashed=" + fTrashed.ToString().ToLower();
			}

			RequestParameters requestParameters = new RequestParameters();
			if (nMaxResults.HasValue)
				requestParameters["maxResults"] = nMaxResults.ToString();
			if (strSearchQuery != null)
				requestParameters["q"] = strSearchQuery;

			string strUrl = ApiBase + "/files?" + requestParameters.Text;
			string strResponseJson = Get(strUrl);

			var resultList = JsonComponentUtil.LoadFromJson<ListResult<MetaDataCollection>>(strResponseJson, this);
			var resultValue = resultList.Items;
			// The listing follows nextLink until the service sends none, so every page ends up in
			// one collection. Large drives can make many requests.
			while (resultList.NextLink != null)
			{
				// nextLink is a complete URL that already contains the original query.
				resultList = JsonComponentUtil.LoadFromJson<ListResult<MetaDataCollection>>(Get(resultList.NextLink), this);
				resultValue.AddRange(resultList.Items);
			}
			
			return resultValue;
		}

		/// <summary>
		/// Inserts a new file
		/// </summary>
		/// <param name="strFolderID">The id of the folder where to upload</param>
		/// <param name="strFileName">The name of the file</param>
		/// <param name="stream">The stream to upload</param>
		/// <param name="dateTimeLastModified">(Optional)The last modified file time</param>
		/// <returns>Metadata of the new file</returns>
		public MetaData InsertFile(string strFolderID, string strFileName, Stream stream, DateTime? dateTimeLastModified = null)
		{
			return UploadFile(strFolderID, strFileName, stream, dateTimeLastModified);
		}

		/// <summary>
		/// Updates a file
		/// </summary>
		/// <param name="strFileID">The file to update</param>
		/// <param name="strFolderID">The id of the folder</param>
		/// <param name="strFileName">The name of the file</param>
		/// <param name="stream">The stream to upload</param>
		/// <param name="dateTimeLastModified">(Optional)The last modified file time</param>
		/// <returns>Metadata of the new file</returns>
		public MetaData UpdateFile(string strFileID, string strFolderID, string strFileName, Stream stream, DateTime? dateTimeLastModified = null)
		{
			return UploadFile(strFolderID, strFileName, stream, dateTimeLastModified, strFileID);
		}

		public MetaData UploadFile(string strFolderID, string strFileName, Stream stream, DateTime? dateTimeLastModified = null, string strFileID = null)
		{
			if (String.IsNullOrEmpty(strFileName))
				throw new ArgumentNullException("strFileName");
			if (null == stream)
				throw new ArgumentNullException("stream");

			RequiredActiveState();

			// The upload type is built from the enum name in lower case.
			string strMimeType = "application/vnd.google-apps." + SupportedMimeTypes.Unknown.ToString().ToLower();

			RequestParameters requestParameters = new RequestParameters();
			if (!String.IsNullOrEmpty(strFileID))
				requestParameters["newRevision"] = "true";

			HttpRequestInfo requestInfo = new HttpRequestInfo { ContentType = strMimeType};
			CloudStringStream responseStream = new CloudStringStream();

			// MimeType is set to empty, so the type in the metadata body stays blank. The content
			// type is given per part or by the X-Upload-Content-Type header.
			MetaData requestBody = new MetaData { Title = strFileName, MimeType = "" };

			if (dateTimeLastModified.HasValue)
				requestBody.ModifiedDate = DateTimeHelpers.DateTimeToIso8601((DateTime)dateTimeLastModified, "-", ":", "");

			if (!String.IsNullOrEmpty(strFolderID))
			{
				// A parent is added only when a folder ID is given. Without one, the request body
				// names no parent.
				requestBody.FileParents = requestBody.FileParents ?? new FileParentCollection();
				requestBody.FileParents.Add(new FileParent { ID = strFolderID });
			}

			// Streams under 1 MB (1048576 bytes) go up in one multipart request. Anything of 1 MB
			// or more uses a resumable session. Stream.Length must be supported by the stream,
			// because it is read here and again in the chunk headers.
			if (stream.Length < (1024 * 1024))
			{
				// If the size is less than 1 MB perform a multipart upload request
				requestParameters["uploadType"] = "multipart";

				RequestParameters postContent = new RequestParameters();

				// The first part carries the JSON metadata (title, parents, modified date). The
				// second part carries the file bytes. This order is the one the multipart upload
				// expects.
				postContent.AddStream(" ", "", new CloudStringStream { StringData = JsonComponentUtil.GetJsonFrom<MetaData>(requestBody) }, "", null, "Content-Type: application/json\r\n");
				// The part's Content-Type is taken from the file extension, not from strMimeType.
				postContent.AddStream("  ", "", stream, strMimeType.ToLower(), null, "Content-Type: " + MimeType.GetMimeType(Path.GetExtension(strFileName)));

				Stream file = postContent.Stream;

				// Automatic authorization is turned off, and the bearer token is set by hand from
				// the stored access_token value. The same pattern is used for the resumable branch
				// below.
				requestInfo.DontSendAuthorization = true;
				// This marks the body as multipart. The content type then comes from the built
				// parameters, which include the boundary.
				requestInfo.ContainsMultipartRequest = true;
				requestInfo.ContentType = postContent.ContentType;
				requestInfo.Headers["Authorization"] = "Bearer " + Authenticator.GetValues("access_token");

				// When a file ID is present, the upload replaces the content of that file with
				// PUT, and newRevision is set above. Without an ID, POST creates a new file.
				if (!String.IsNullOrEmpty(strFileID))
					Put(ApiUploadBase + "/files/" + strFileID + "?" + requestParameters.Text, file, responseStream, requestInfo);
				else
					Post(ApiUploadBase + "/files?" + requestParameters.Text, file, responseStream, requestInfo);
			}
			else
			{
				// If the size more thant 1 MB perform a resumable upload by dividing
				// the file into chunks
				requestParameters["uploadType"] = "resumable";

				// The chunk size equals the multipart threshold, so every resumable upload needs
				// at least one full 1 MB chunk.
				int nChunkSize = 1024 * 1024;
				int bytesRead = 0;
				byte[] buffer = new byte[nChunkSize];

				// Send the first request to get the link where we will later upload the file
				CloudStringStream postMetaData = new CloudStringStream();
				postMetaData.StringData = JsonComponentUtil.GetJsonFrom<MetaData>(requestBody);

				requestInfo.ContentType = "application/json; charset=UTF-8";
				requestInfo.DontSendAuthorization = true;
				requestInfo.Headers["Authorization"] = "Bearer " + Authenticator.GetValues("access_token");
				requestInfo.Headers["X-Upload-Content-Type"] = MimeType.GetMimeType(Path.GetExtension(strFileName));
				// The declared length must match the total in the Content-Range headers sent
				// later.
				requestInfo.Headers["X-Upload-Content-Length"] = stream.Length.ToString();

				string strResumableUploadUrl = "";
				if (String.IsNullOrEmpty(strFileID))
					strResumableUploadUrl = Post(ApiUploadBase + "/files?" + requestParameters.Text, postMetaData, responseStream, requestInfo).Headers["Location"];
				else
					strResumableUploadUrl = Put(ApiUploadBase + "/files/" + strFileID + "?" + requestParameters.Text, postMetaData, responseStream, requestInfo).Headers["Location"];

				long lStart = 0, lEnd = 0;
				// The session request's headers (Authorization, X-Upload-*) are removed here. Each
				// chunk request then carries only the Content-Range header set inside the loop.
				requestInfo.Headers.Clear();
				// Errors are not thrown by the request itself. This lets the 308 status reach the
				// loop, which handles every non-final status on its own.
				requestInfo.IgnoreErrors = true;

				// Upload by chunks
				// Repeat until we reached the end of the stream
				while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					// Copy the chunk into a MemoryStream
					MemoryStream ms = new MemoryStream(bytesRead);
					ms.Write(buffer, 0, bytesRead);

					// The end offset is inclusive. For example, with lStart 0 and a full 1 MB
					// chunk (1048576 bytes), lEnd is 1048575. The next chunk then starts at
					// 1048576.
					lEnd = lStart + bytesRead - 1;

					// The header reads, for example, "bytes 0-1048575/3000000". The total is
					// always the full stream length, so the service can tell which chunk is the
					// last one.
					requestInfo.Headers["Content-Range"] = "bytes " + lStart.ToString() + "-" + lEnd.ToString() + "/" + stream.Length;
					CloudResponse crResponse = Put(strResumableUploadUrl, ms, responseStream, requestInfo);
					// Stop if the upload is complete
					if (crResponse.StatusCode == HttpStatusCode.OK || crResponse.StatusCode == HttpStatusCode.Created)
						break;

					// Status 308 means the service stored this chunk but still expects more data.
					// Any other status that is neither 200 nor 201 goes to the error handlers.
					if ((HttpStatusCode)308 == crResponse.StatusCode)
					{
						// Successful chunk upload. Get the next chunk
						lStart = Convert.ToInt64(crResponse.Headers["Range"].Split('-')[1].Trim()) + 1;

						// The next offset comes from the Range header the service sends back, not
						// from lEnd. The text after the hyphen is the last byte it holds, plus
						// one. If the service kept fewer bytes than were sent, the seek rewinds
						// the stream and those bytes are read and sent again.
						stream.Seek(lStart, SeekOrigin.Begin);
					}
					else if (!OnError(crResponse, responseStream))
					{
						ProcessError(crResponse, responseStream);
					}
				}
			}

			// The final response holds the metadata of the uploaded file. For a resumable upload
			// this is the body of the last chunk response.
			return JsonComponentUtil.LoadFromJson<MetaData>(responseStream.StringData, this);
		}

		/// <summary>
		/// Updates the metadata of a file
		/// </summary>
		/// <param name="strFileID">The ID of the file</param>
		/// <param name="metaData">The metadata that should be written to the file</param>
		/// <param name="fConvert">Should blob be converted into native file</param>
		/// <param name="fNewRevision">Should create a new revision</param>
		/// <param name="fOcr">Should perform optical character recognition</param>
		/// <param name="strOcrLanguage">If ocr is true the language hint</param>
		/// <param name="fPinned">Should create a pinned revision if newRevision is true</param>
		/// <param name="fSetModifiedDate">Should a new modifiedDate be set</param>
		/// <param name="strTimedTextLanguage">The language of the timed text</param>
		/// <param name="strTimedTextTrackName">The timed text's track name</param>
		/// <param name="fUpdateViewedDate">Should update the viewdate</param>
		/// <param name="fUseContentAsIndexableText">Should the content be used as indexabletext</param>
		/// <returns>Metadata of the updated file</returns>
		public MetaData PatchFile(string strFileID, MetaData metaData,
			bool?  fConvert = null, bool? fNewRevision = null, bool? fOcr = null, string strOcrLanguage = null, bool? fPinned = null,
			bool? fSetModifiedDate = null, string strTimedTextLanguage = null, string strTimedTextTrackName = null, bool? fUpdateViewedDate = null, bool? fUseContentAsIndexableText = null)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("fileId");
			if (null == metaData)
				throw new ArgumentNullException("metaData");

			RequiredActiveState();

			RequestParameters requestParameters = new RequestParameters();
			if (fConvert.HasValue)
				requestParameters["convert"] = fConvert.ToString().ToLower();
			if (fNewRevision.HasValue)
				requestParameters["newRevision"] = fNewRevision.ToString().ToLower();
			if (fOcr.HasValue)
				requestParameters["ocr"] = fOcr.ToString().ToLower();
			if (strOcrLanguage != null)
				requestParameters["ocrLanguage"] = strOcrLanguage.ToLower();
			if (fPinned.HasValue)
				requestParameters["pinned"] = fPinned.ToString().ToLower();
			if (fSetModifiedDate.HasValue)
				requestParameters["setModifiedDate"] = fSetModifiedDate.ToString().ToLower();
			if (strTimedTextLanguage != null)
				requestParameters["timedTextLanguage"] = strTimedTextLanguage.ToLower();
			if (strTimedTextTrackName != null)
				requestParameters["timedTextTrackName"] = strTimedTextTrackName.ToLower();
			if (fUpdateViewedDate.HasValue)
				requestParameters["updateViewedDate"] = fUpdateViewedDate.ToString().ToLower();
			if (fUseContentAsIndexableText.HasValue)
				requestParameters["useContentAsIndexableText"] = fUseContentAsIndexableText.ToString().ToLower();

			string strJson = Patch(ApiBase + "/files/" + strFileID + "?" + requestParameters.Text, JsonComponentUtil.GetJsonFrom(metaData));
			return JsonComponentUtil.LoadFromJson<MetaData>(strJson, this);
		}

		/// <summary>
		/// Downloads a file
		/// </summary>
		/// <param name="strUrl">The url to the source file</param>
		/// <param name="stream">The destination stream</param>
		public void DownloadFile(string strUrl, Stream stream)
		{
			if (String.IsNullOrEmpty(strUrl))
				throw new ArgumentNullException();

			RequiredActiveState();

			Get(strUrl, stream);
		}

		/// <summary>
		/// Copies a file
		/// </summary>
		/// <param name="strFileID">The ID of the file</param>
		/// <param name="target">The metadata of the copy</param>
		/// <param name="fConvert">Should blob be converted into native file</param>
		/// <param name="fOcr">Should perform optical character recognition</param>
		/// <param name="strOcrLanguage">If ocr is true the language hint</param>
		/// <param name="fPinned">Should create a pinned revision if newRevision is true</param>
		/// <param name="strTimedTextLanguage">The language of the timed text</param>
		/// <param name="strTimedTextTrackName">The timed text's track name</param>
		/// <param name="visibility">The visibility</param>
		/// <returns>Metadata of the new file</returns>
		public MetaData CopyFile(string strFileID, MetaDataBase target,
			bool?  fConvert, bool? fOcr = false, string strOcrLanguage = null, bool? fPinned = null, string strTimedTextLanguage = null, string strTimedTextTrackName = null,
			FileVisibility? visibility = null)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");
			if (null == target)
				throw new ArgumentNullException("target");

			RequiredActiveState();

			RequestParameters requestParameters = new RequestParameters();
			if (fConvert.HasValue)
				requestParameters["convert"] = fConvert.ToString().ToLower();
			if (fOcr.HasValue)
				requestParameters["ocr"] = fOcr.ToString().ToLower();
			
			if (!String.IsNullOrWhiteSpace(strOcrLanguage))
				requestParameters["ocrLanguage"] = strOcrLanguage;
			if (fPinned.HasValue)
				requestParameters["pinned"] = fPinned.ToString().ToLower();
			if (!String.IsNullOrWhiteSpace(strTimedTextLanguage))
				requestParameters["timedTextLanguage"] = strTimedTextLanguage;
			if (!String.IsNullOrWhiteSpace(strTimedTextTrackName))
				requestParameters["timedTextTrackName"] = strTimedTextTrackName;

			// The enum name is sent in upper case as the visibility value.
			if (visibility.HasValue)
				requestParameters["visibility"] = visibility.ToString().ToUpper();

			string strJson = Post(ApiBase + "/files/" + strFileID + "/copy?" + requestParameters.Text, JsonComponentUtil.GetJsonFrom(target));
			return JsonComponentUtil.LoadFromJson<MetaData>(strJson, this);
		}

		/// <summary>
		/// Creates a folder in the drive.
		/// </summary>
		/// <param name="strParentFolderID">The ID of the parent folder</param>
		/// <param name="strFolderName">The name of the new folder</param>
		/// <returns>Metadata of the new folder</returns>
		public MetaData CreateFolder(string strParentFolderID, string strFolderName)
		{
			if (String.IsNullOrEmpty(strFolderName))
				throw new ArgumentNullException("strFolderName");

			RequiredActiveState();
			
			MetaData md = new MetaData();
			md.Title = strFolderName;
			md.MimeType = "application/vnd.google-apps.folder";
			// The parent reference is marked as not root, with the kind drive#parentReference. An
			// empty parent ID leaves the parents unset.
			if (!strParentFolderID.IsEmptyOrNull())
			{
				md.FileParents = new FileParentCollection {
					new FileParent {ID = strParentFolderID, Kind = "drive#parentReference", IsRoot = false }
				};
			}

			string strJson = Post(ApiBase + "/files", JsonComponentUtil.GetJsonFrom(md), new HttpRequestInfo { ContentType = "application/json" });
			return JsonComponentUtil.LoadFromJson<MetaData>(strJson, this);
		}

		/// <summary>
		/// Deletes specified file or folder (forever), or with a parent folder ID only removes it
		/// from that folder
		/// </summary>
		/// <param name="strFileID">The ID of the file or folder</param>
		/// <param name="strFolderID">(Optional)The ID of the parent folder to remove it from</param>
		public bool DeleteItem(string strFileID, string strFolderID = "")
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");

			RequiredActiveState();

			// With a parent ID, the call goes through the children endpoint of that parent.
			// Without one, the file itself is deleted.
			if (String.IsNullOrEmpty(strFolderID))
				Delete(ApiBase + "/files/" + strFileID, "");
			else
				Delete(ApiBase + "/files/" + strFolderID + "/children/" + strFileID, "");

			// The method returns true whenever Delete does not throw.
			return true;
		}

		/// <summary>
		/// Updates the last view date to today
		/// </summary>
		public bool Touch(string strFileID)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");

			RequiredActiveState();

			Post(ApiBase + "/files/" + strFileID + "/touch", "");
			return true;
		}

		/// <summary>
		/// Moves a file to the trash
		/// </summary>
		/// <param name="strFileID">The ID of the file</param>
		/// <returns>If the function overcomes the execution, if an error occurs it will throw an exception </returns>
		public bool Trash(string strFileID)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");

			RequiredActiveState();

			Post(ApiBase + "/files/" + strFileID + "/trash", "");
			return true;
		}

		/// <summary>
		/// Restores a trashed file
		/// </summary>
		/// <param name="strFileID">The ID of the file</param>
		/// <returns>If the function overcomes the execution, if an error occurs it will throw an exception</returns>
		public bool Untrash(string strFileID)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");

			RequiredActiveState();

			Post(ApiBase + "/files/" + strFileID + "/untrash", "");
			return true;
		}

		/// <summary>
		/// Watch
		/// </summary>
		/// <param name="strFileID">The id of the file</param>
		/// <param name="strID">A UUID or a similar unique string that identifies this channel</param>
		/// <param name="strToken">An arbitrary string delivered to the target address, with each notification delivered over this channel (optional)</param>
		/// <param name="strType">The type of delivery mechanism used for this channel</param>
		/// <param name="strAddress">The address where notifications are delivered for this channel</param>
		/// <param name="strTTL">The Ttl should be handled as seconds</param>
		public WatchRequestResponse Watch(string strFileID, string strID, string strToken, string strType, string strAddress, string strTTL)
		{
			RequiredActiveState();

			WatchRequest watchRequest = new WatchRequest();
			watchRequest.Address = strAddress;
			watchRequest.Token = strToken;
			watchRequest.Id = strID;
			if (!String.IsNullOrEmpty(strType))
				watchRequest.Type = strType;
			// The time-to-live is passed as text in seconds.
			watchRequest.Params.Ttl = strTTL;

			return JsonComponentUtil.LoadFromJson<WatchRequestResponse>(Post(ApiBase + "/files/" + strFileID + "/watch", JsonComponentUtil.GetJsonFrom(watchRequest)), this);
		}

		/// <summary>
		/// Gets a change by ID
		/// </summary>
		/// <param name="strChangeID">The ID of the change</param>
		public Change GetChangeID(string strChangeID)
		{
			RequiredActiveState();

			string strResponseJson = Get(ApiBase + "/changes/" + strChangeID);
			var resultValue = JsonComponentUtil.LoadFromJson<Change>(strResponseJson, this);

			return resultValue;
		}

		/// <summary>
		/// Lists the changes for a user
		/// </summary>
		public ChangeCollection GetChangeList(string strChangeID)
		{
			RequiredActiveState();

			return ReadResults<ChangeCollection>(ApiBase + "/changes/" + strChangeID);
		}

		/// <summary>
		/// Subscribe to changes for a user
		/// </summary>
		public ChangeCollection WatchChanges()
		{
			RequiredActiveState();

			return ReadResults<ChangeCollection>(ApiBase + "/changes");
		}

		/// <summary>
		/// Gets all permissions for the file specified by the given ID
		/// </summary>
		/// <param name="strFileID">The ID for the file</param>
		public UserPermissionCollection ListPermission(string strFileID)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");

			RequiredActiveState();

			return ReadResults<UserPermissionCollection>(ApiBase + "/files/" + strFileID + "/permissions");
		}

		/// <summary>
		/// Gets a permission by ID for a file
		/// </summary>
		/// <param name="strFileID">The ID for the file (Can be fetched with the method <see cref="GetMetaData"/>)</param>
		/// <param name="strPermissionID">The ID for the permission</param>
		public UserPermission GetPermission(string strFileID, string strPermissionID)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");
			if (String.IsNullOrEmpty(strPermissionID))
				throw new ArgumentNullException("strPermissionID");

			RequiredActiveState();

			return JsonComponentUtil.LoadFromJson<UserPermission>(Get(ApiBase + "/files/" + strFileID + "/permissions/" + strPermissionID), this);
		}

		/// <summary>
		/// Inserts a permission for a file
		/// </summary>
		/// <param name="strFileID">The ID for the file</param>
		public UserPermission InsertPermission(string strFileID, GoogleDriveRole role, GoogleAccountType accountType, string strValue, List<string> additionalRoles = null, string strEmailMessage = "", bool? fSendNotificationEmails = null)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");

			RequiredActiveState();

			RequestParameters requestParameters = new RequestParameters();
			if (!String.IsNullOrEmpty(strEmailMessage))
				requestParameters["emailMessage"] = strEmailMessage;
			if (fSendNotificationEmails.HasValue)
				requestParameters["sendNotificationEmails"] = fSendNotificationEmails.ToString().ToLower();

			var permission = new UserPermission() { Role = role, PermissionType = accountType, Value = strValue };
			permission.AdditionalRoles = new StringList();
			if (additionalRoles != null)
				foreach (string s in additionalRoles)
					permission.AdditionalRoles.Add(s);

			string strJson = Post(ApiBase + "/files/" + strFileID + "/permissions?" + requestParameters.Text, JsonComponentUtil.GetJsonFrom(permission), new HttpRequestInfo { ContentType = "application/json" });
			return JsonComponentUtil.LoadFromJson<UserPermission>(strJson, this);
		}

		/// <summary>
		/// Updates a permission using patch semantics.
		/// </summary>
		/// <param name="strFileID">The ID for the file</param>
		/// <param name="strPermissionID">The ID for the permission</param>
		/// <param name="userPermission">The permission properties</param>
		/// <param name="fTransferOwnership">Should ownership be transfered</param>
		public UserPermission PatchPermission(string strFileID, string strPermissionID, UserPermission userPermission, bool? fTransferOwnership = false)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");
			if (String.IsNullOrEmpty(strPermissionID))
				throw new ArgumentNullException("strPermissionID");
			if (null == userPermission)
				throw new ArgumentNullException("userPermission");

			RequiredActiveState();

			RequestParameters requestParameters = new RequestParameters();
			if (fTransferOwnership.HasValue)
				requestParameters["transferOwnership"] = fTransferOwnership.ToString().ToLower();


			string strJson = Patch(ApiBase + "/files/" + strFileID + "/permissions/" + strPermissionID + "?" + requestParameters.Text, JsonComponentUtil.GetJsonFrom(userPermission));
			return JsonComponentUtil.LoadFromJson<UserPermission>(strJson, this);
		}

		/// <summary>
		/// Updates a permission
		/// </summary>
		/// <param name="strFileID">The ID for the file</param>
		/// <param name="strPermissionID">The ID for the permission</param>
		/// <param name="userPermission">The permission properties</param>
		/// <param name="fTransferOwnership">Should ownership be transfered</param>
		public UserPermission UpdatePermission(string strFileID, string strPermissionID, UserPermission userPermission, bool? fTransferOwnership = false)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");
			if (String.IsNullOrEmpty(strPermissionID))
				throw new ArgumentNullException("strPermissionID");
			if (null == userPermission)
				throw new ArgumentNullException("userPermission");

			RequiredActiveState();

			RequestParameters requestParameters = new RequestParameters();
			if (fTransferOwnership.HasValue)
				requestParameters["transferOwnership"] = fTransferOwnership.ToString().ToLower();
			
			string strJson = Put(ApiBase + "/files/" + strFileID + "/permissions/" + strPermissionID + "?" + requestParameters.Text, JsonComponentUtil.GetJsonFrom(userPermission));
			return JsonComponentUtil.LoadFromJson<UserPermission>(strJson, this);
		}

		/// <summary>
		/// Deletes a permission
		/// </summary>
		/// <param name="strFileID">The ID for the file</param>
		/// <param name="strPermissionID">The ID for the permission</param>
		public bool DeletePermission(string strFileID, string strPermissionID)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException("strFileID");
			if (String.IsNullOrEmpty(strPermissionID))
				throw new ArgumentNullException("strPermissionID");

			RequiredActiveState();
			Delete(ApiBase + "/files/" + strFileID + "/permissions/" + strPermissionID, "");
			return true;
		}

		/// <summary>
		/// Gets the ID for an user by email
		/// </summary>
		/// <param name="strEmail">User's email address</param>
		public UserPermissionBase GetIDForEmail(string strEmail)
		{
			if (String.IsNullOrEmpty(strEmail))
				throw new ArgumentNullException("strEmail");

			RequiredActiveState();

			string strJson = Get(ApiBase + "/permissionIds/" + strEmail);
			return JsonComponentUtil.LoadFromJson<UserPermissionBase>(strJson, this);
		}

		/// <summary>
		/// Generic function to reduce the amount of code
		/// </summary>
		protected T ReadResults<T>(string strRequestUrl) where T : class
		{
			// Only the items of the first page are returned. Any nextLink in the response is not
			// followed.
			return JsonComponentUtil.LoadFromJson<ListResult<T>>(Get(strRequestUrl), this).Items;
		}

		/// <summary>
		/// Trigger to handle authentication process
		/// </summary>
		/// <param name="sender">The object that invoked this event</param>
		/// <param name="strUrl">The url from within the webbrowser</param>
		/// <param name="fHandled">Will determine if the webbrowser should continue to process the given url</param>
		protected void InternalBeforeGetOAuth(object sender, string strUrl, ref bool fHandled)
		{
			// Everything after the first '?' of the callback URL is posted as the form body to the
			// token endpoint. If the URL has no '?', IndexOf returns -1 and the whole URL is sent.
			string pars = strUrl.Substring(strUrl.IndexOf('?') + 1);

			// Automatic authorization is disabled because there is no access token yet at this
			// point.
			string responseJson = Post(Authenticator.AccessTokenUrl, pars, new HttpRequestInfo { DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded" });

			var authToken = JsonComponentUtil.LoadFromJson<OAuthToken>(responseJson, this);

			((OAuthAuthenticator)sender).Values["access_token"] = authToken.AccessToken;
			((OAuthAuthenticator)sender).Values["refresh_token"] = authToken.RefreshToken;
			((OAuthAuthenticator)sender).Values["token_Type"] = authToken.TokenType;
			((OAuthAuthenticator)sender).Values["id_token"] = authToken.IdToken;
			((OAuthAuthenticator)sender).Values["expires_in"] = authToken.ExpiresIn.ToString();
			// Setting fHandled tells the authenticator that the tokens are already stored, so it
			// does not process the URL itself.
			fHandled = true;
		}

		protected override bool InternalRefreshAccess()
		{
			// Any failure, whether network, parse or a missing refresh token, is reported as false
			// instead of being thrown.
			try
			{
				RequestParameters requestParameters = new RequestParameters();
				requestParameters["client_id"] = Authenticator.ClientID;
				requestParameters["client_secret"] = Authenticator.ClientSecret;
				requestParameters["refresh_token"] = Authenticator.GetValues("refresh_token");
				requestParameters["grant_type"] = "refresh_token";

				// This is the standard refresh-token grant, sent as a URL-encoded form.
				string responseJson = Post(Authenticator.AccessTokenUrl, requestParameters.Text, new HttpRequestInfo { DontSendAuthorization = true, ContentType = "application/x-www-form-urlencoded" });

				var authToken = JsonComponentUtil.LoadFromJson<OAuthToken>(responseJson, this);

				// The refresh token is not overwritten, because a refresh response normally
				// carries no new one. The stored value stays in use.
				Authenticator.Values["access_token"] = authToken.AccessToken;
				Authenticator.Values["token_Type"] = authToken.TokenType;
				Authenticator.Values["id_token"] = authToken.IdToken;
				Authenticator.Values["expires_in"] = authToken.ExpiresIn.ToString();
				return true;
			}
			catch { return false; }
		}

		/// <summary>
		/// Handles the error that has occured during execution.
		/// </summary>
		/// <param name="cloudResponse">The response headers</param>
		/// <param name="responseStream">The actual response content stream</param>
		protected override void ProcessError(CloudResponse cloudResponse, Stream responseStream)
		{
			// The body is copied first so it can be read as text, both for JSON parsing and as a
			// fallback message.
			var responseBody = new CloudStringStream();
			responseStream.CopyTo(responseBody);

			ErrorResponse er;
			try
			{
				er = JsonComponentUtil.LoadFromJson<ErrorResponse>(responseBody.StringData, this);
			}
			catch
			{
				// If the body is not a JSON error object, the raw text becomes the exception
				// message. This method never returns normally.
				throw new CloudWebException(cloudResponse.StatusCode, responseBody.StringData);
			}
			throw new CloudWebException(cloudResponse.StatusCode, er.Error.Message, er.Error.Code);
		}
	}
}
