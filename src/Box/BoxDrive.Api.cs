/*
 * Wraps the Box REST endpoints that BoxDrive uses. Most public methods check their required IDs,
 * call RequiredActiveState, build a URL under ApiBase or ApiUploadBase and send it through the
 * inherited Get, Post, Put or Delete. JsonComponentUtil then turns the JSON reply into MetaData, a
 * MetaDataCollection or a User. Requests with a body either serialize a partly filled MetaData or
 * ShareRequest, or, for uploads, gather form fields and the file stream in a RequestParameters and
 * post its Stream with its ContentType. Optional ETags become If-Match headers, so the server can
 * refuse a change when the item's ETag no longer matches. The two static helpers convert SyncState
 * to and from the API's strings.
 */
using System;
using System.IO;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.Box
{
  public partial class BoxDrive
  {
    /// <summary>
    /// Lists one page of a folder's children: nLimit and nOffset go into the query string, and only
    /// the reply's Entries are returned. With the defaults, up to 1000 items starting at index 0
    /// are requested. To read further, call again with nOffset advanced, for example 1000 and then
    /// 2000.
    /// </summary>
    public MetaDataCollection GetFileList(string strFolderID, long nLimit = 1000, long nOffset = 0)
    {
			if (String.IsNullOrEmpty(strFolderID))
				throw new ArgumentNullException(nameof(strFolderID));
      
      // Throws before any request is sent when the storage is not in its active state, so a closed
      // drive never reaches the network from here.
      this.RequiredActiveState();
      var parameters = new RequestParameters();
      parameters["limit"] = nLimit.ToString();
      parameters["offset"] = nOffset.ToString();
      // Asks for each of these fields by name, so that every returned entry's MetaData can carry
      // them.
      parameters["fields"] = "id,sequence_id,etag,sha1,name,description,size,path_collection,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,item_status,version_number,comment_count,permissions,tags,lock";
			string strResult = this.Get(BoxDrive.ApiBase + "/folders/" + strFolderID + "/items?" + parameters.Text);
      
      // The reply wraps the items in an entries envelope, and only its Entries list is handed
      // back.
      EntriesCollection<MetaDataCollection> result = JsonComponentUtil.LoadFromJson<EntriesCollection<MetaDataCollection>>(strResult, this);
      return result.Entries;
    }    
    
    // https://docs.box.com/reference#get-current-users-information
    public User GetAccountInfo(string strUserID = "me")
    {
			this.RequiredActiveState();

			// With the default "me", the path is /users/me, which names the user the current
			// access token belongs to; any other value is used as a user ID.
			string strResult = this.Get(BoxDrive.ApiBase + "/users/" + strUserID);
      
			User result = JsonComponentUtil.LoadFromJson<User>(strResult, this);
      return result;
    }

    public MetaData GetFileInformation(string strFileID)
    {
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException(nameof(strFileID));

			this.RequiredActiveState();

			string strResult = this.Get(BoxDrive.ApiBase + "/files/" + strFileID);
      MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
      return result;
    }

    public MetaData GetFolderInformation(string strFolderID)
    {
	    if (String.IsNullOrEmpty(strFolderID))
		    throw new ArgumentNullException(nameof(strFolderID));

	    this.RequiredActiveState();

	    // Follows the same pattern as GetFileInformation but targets /folders, so a folder ID is
	    // expected here.
	    string strResult = this.Get(BoxDrive.ApiBase + "/folders/" + strFolderID);
	    MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
	    return result;
    }
    
    /// <summary>
    /// Creates a new file in strTargetFolderID by posting a form upload to ApiUploadBase rather
    /// than ApiBase. strTargetFolderID is not checked here, so an empty value is sent as it is. The
    /// two content dates are sent only when given.
    /// </summary>
    public MetaData UploadFile(string strFileName, Stream stream, string strTargetFolderID, DateTime? contentCreatedAt = null, DateTime? contentModifiedAt = null)
    {
			if (String.IsNullOrEmpty(strFileName))
				throw new ArgumentNullException(nameof(strFileName));

      if (stream == null)
				throw new ArgumentNullException(nameof(stream));
        
      this.RequiredActiveState();

      RequestParameters parameters = new RequestParameters();
      parameters.AddString("parent_id", strTargetFolderID);
			// Dates are written in ISO 8601 form with "-" between date parts and ":" between time
			// parts.
			if (contentCreatedAt.HasValue)
				parameters.AddString("content_created_at", DateTimeHelpers.DateTimeToIso8601(contentCreatedAt.Value, "-", ":"));

			if (contentModifiedAt.HasValue)
				parameters.AddString("content_modified_at", DateTimeHelpers.DateTimeToIso8601(contentModifiedAt.Value, "-", ":"));

      // The file body is added after the string fields. parameters.Stream and
      // parameters.ContentType below must come from this same RequestParameters, because together
      // they carry the assembled body and its content type.
      parameters.AddStream(
        "filename",
        strFileName,
        stream,
        "",
        null,
        null,
        true);

      // The reply body is collected into a string stream so it can be parsed as JSON afterwards.
      CloudStringStream response = new CloudStringStream();
      this.Post(BoxDrive.ApiUploadBase + "/files/content", parameters.Stream, response, new HttpRequestInfo { ContentType = parameters.ContentType });
      
      // An upload reply lists the created file inside entries. The first entry is returned, and an
      // empty MetaData is returned when Entries is null.
      EntriesCollection<MetaDataCollection> entries = JsonComponentUtil.LoadFromJson<EntriesCollection<MetaDataCollection>>(response.StringData, this);
      if (entries.Entries != null)
        return entries.Entries[0];
        
      return new MetaData();
    }
    
		/// <summary>
		/// Uploads new content for an existing file. strFileName is sent both as the name field and
		/// as the upload's file name, and unlike the ID and the stream it is not checked.
		/// </summary>
		public MetaData UpdateFile(string strFileID, string strFileName, Stream stream, DateTime? contentModifiedAt = null, string strMatchEtag = null)
    {
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException(nameof(strFileID));

			if (stream == null)
				throw new ArgumentNullException(nameof(stream));
        
      this.RequiredActiveState();

      var parameters = new RequestParameters();
      parameters.AddString("name", strFileName);
      parameters.AddStream(
        "filename",
        strFileName,
        stream,
        "",
        null,
        null,
        true);
      if (contentModifiedAt.HasValue)
				parameters.AddString("content_modified_at", DateTimeHelpers.DateTimeToIso8601(contentModifiedAt.Value, "-", ":"));

      // requestInfo only collects headers. Its Headers are copied into the request below together
      // with the content type, so If-Match is sent only when strMatchEtag is non-empty.
      HttpRequestInfo requestInfo = new HttpRequestInfo();
      if (!String.IsNullOrEmpty(strMatchEtag))
        requestInfo.Headers["If-Match"] = strMatchEtag;

      CloudStringStream response = new CloudStringStream();
      this.Post(
        BoxDrive.ApiUploadBase + "/files/" + strFileID + "/content",
        parameters.Stream,
        response,
        new HttpRequestInfo { ContentType = parameters.ContentType, Headers = requestInfo.Headers });
      // Parsed the same way as an upload reply: the first entry, or an empty MetaData when Entries
      // is null.
      EntriesCollection<MetaDataCollection> entries = JsonComponentUtil.LoadFromJson<EntriesCollection<MetaDataCollection>>(response.StringData, this);
      if (entries.Entries != null)
        return entries.Entries[0];

      return new MetaData();
    }
    
    /// <summary>
    /// Streams the file's content straight into the caller's stream through the Get overload that
    /// writes to a stream. Nothing is returned, and this method neither rewinds nor closes the
    /// stream.
    /// </summary>
    public void DownloadFile(string strFileID, Stream stream)
    {
	    if (String.IsNullOrEmpty(strFileID))
		    throw new ArgumentNullException(nameof(strFileID));

	    if (stream == null)
		    throw new ArgumentNullException(nameof(stream));

      this.RequiredActiveState();

		  this.Get(
        BoxDrive.ApiBase + "/files/" + strFileID + "/content",
        stream);
    }

    /// <summary>
    /// Never returns false: a failed delete can only be reported by an exception that propagates
    /// from Delete.
    /// </summary>
    public bool DeleteFile(string strFileID, string strMatchEtag = null)
    {
	    if (String.IsNullOrEmpty(strFileID))
		    throw new ArgumentNullException(nameof(strFileID));

      this.RequiredActiveState();

			HttpRequestInfo requestInfo = new HttpRequestInfo();
      if (!String.IsNullOrEmpty(strMatchEtag))
				requestInfo.Headers["If-Match"] = strMatchEtag;

		  // An empty body is sent, and the optional If-Match header makes the delete depend on the
		  // caller's ETag still matching.
		  this.Delete(
        BoxDrive.ApiBase + "/files/" + strFileID,
        "",
        requestInfo);
      
      return true;
    }

    /// <summary>
    /// Copies a file into strTargetFolderID under strNewFileName; all three arguments are required.
    /// </summary>
    public MetaData CopyFile(string strSourceFileID, string strTargetFolderID, string strNewFileName)
		{
			if (String.IsNullOrEmpty(strSourceFileID))
				throw new ArgumentNullException(nameof(strSourceFileID));

			if (String.IsNullOrEmpty(strTargetFolderID))
				throw new ArgumentNullException(nameof(strTargetFolderID));

			if (String.IsNullOrEmpty(strNewFileName))
				throw new ArgumentNullException(nameof(strNewFileName));

			this.RequiredActiveState();

			MetaData md = new MetaData();
			// The new name goes on the copy itself, beside the target parent.
			md.Name = strNewFileName;
			md.ParentFolder = new MetaData {
                                        ID = strTargetFolderID
                                      };
			// The partly filled MetaData is serialized to JSON as the POST body, and the reply is
			// parsed as the resulting item's metadata.
			string strResult = this.Post(
        BoxDrive.ApiBase + "/files/" + strSourceFileID + "/copy",
				JsonComponentUtil.GetJsonFrom<MetaData>(md, true, false));
      MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
      return result;
		}
    
		/// <summary>
		/// Updates a file's properties with one PUT: the name (required), description, parent
		/// folder, shared link settings and tags. Leaving strTargetFolderID empty sets no parent,
		/// which is how Rename keeps a file in place.
		/// </summary>
		public MetaData MoveFile(string strFileID, string strName, string strDescription = null, string strTargetFolderID = null, SharedLinkAccess? sharedlinkAccess = null, DateTime? unsharedAt = null, bool? fShareCanDownload = null, bool? fShareCanPreview = null, StringList tags = null)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException(nameof(strFileID));

			if (String.IsNullOrEmpty(strName))
				throw new ArgumentNullException(nameof(strName));

			this.RequiredActiveState();

      MetaData md = new MetaData();
      md.Name = strName;
      md.Description = strDescription;
      if (!String.IsNullOrEmpty(strTargetFolderID))
      	md.ParentFolder = new MetaData
      									{
      										ID = strTargetFolderID
                        };

			// A SharedLink with a Permissions object is attached only when at least one share
			// argument is given. For example, passing only fShareCanPreview = true sends
			// CanPreview true and CanDownload null, with no Access or UnsharedAt.
			if ((sharedlinkAccess.HasValue) || (unsharedAt.HasValue) || (fShareCanDownload.HasValue) || (fShareCanPreview.HasValue))
			{
				md.SharedLink = new SharedLink { Permissions = new Permissions() };
				if (sharedlinkAccess.HasValue)
					md.SharedLink.Access = sharedlinkAccess.Value.ToString().ToLower();
          md.SharedLink.Permissions.CanDownload = fShareCanDownload;
          md.SharedLink.Permissions.CanPreview = fShareCanPreview;
				if (unsharedAt.HasValue)
					md.SharedLink.UnsharedAt = DateTimeHelpers.DateTimeToIso8601(unsharedAt.Value, "-", ":");
			}

			// tags is assigned even when null, so a null list is passed to the serializer as it
			// is.
			md.Tags = tags;
			string strResult = this.Put(
				BoxDrive.ApiBase + "/files/" + strFileID,
				JsonComponentUtil.GetJsonFrom<MetaData>(md, true, false));

			MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
			return result;
    }
    
    /// <summary>
    /// Creates folder strName under strParentID. Both arguments are required, and the reply is
    /// parsed as the new folder's metadata.
    /// </summary>
    public MetaData CreateFolder(string strName, string strParentID)
    {
	    if (String.IsNullOrEmpty(strName))
		    throw new ArgumentNullException(nameof(strName));

	    if (String.IsNullOrEmpty(strParentID))
		    throw new ArgumentNullException(nameof(strParentID));

	    this.RequiredActiveState();

      MetaData md = new MetaData();
      md.ParentFolder = new MetaData { ID = strParentID };
      md.Name = strName;
      string strResult = this.Post(
        BoxDrive.ApiBase + "/folders",
        JsonComponentUtil.GetJsonFrom<MetaData>(md, true, false));
      MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
      return result;
    }
    
    /// <summary>
    /// Unlike CopyFile, the new name is optional here: a null strNewFolderName leaves Name unset on
    /// the request body.
    /// </summary>
    public MetaData CopyFolder(string strFolderID, string strTargetFolderID, string strNewFolderName = null)
		{
			if (String.IsNullOrEmpty(strFolderID))
				throw new ArgumentNullException(nameof(strFolderID));

			if (String.IsNullOrEmpty(strTargetFolderID))
				throw new ArgumentNullException(nameof(strTargetFolderID));

			this.RequiredActiveState();

			MetaData md = new MetaData();
			md.ParentFolder = new MetaData { ID = strTargetFolderID };
			md.Name = strNewFolderName;
			string strResult = this.Post(
				BoxDrive.ApiBase + "/folders/" + strFolderID + "/copy",
        JsonComponentUtil.GetJsonFrom<MetaData>(md, true, false));
      MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
      return result;
		}

		/// <summary>
		/// The folder counterpart of MoveFile, with two extra folder settings: the sync state and
		/// the folder upload email access level.
		/// </summary>
		public MetaData MoveFolder(string strFolderID, string strName, string strTargetFolderID = null, string strDescription = null, SharedLinkAccess? sharedAccess = null, DateTime? unsharedAt = null, bool? fSharedCanDownload = null, bool? fSharedCanPreview = null, SharedLinkAccess? folderUploadAccess = null, string strOwnerUserID = null, SyncState? syncState = null, StringList tags = null)
		{
			if (String.IsNullOrEmpty(strFolderID))
				throw new ArgumentNullException(nameof(strFolderID));
        
      if (String.IsNullOrEmpty(strName))
				throw new ArgumentNullException(nameof(strName));

			this.RequiredActiveState();

			MetaData md = new MetaData();
      md.Name = strName;
      md.Description = strDescription;
			if (!String.IsNullOrEmpty(strTargetFolderID))
      	md.ParentFolder = new MetaData { ID = strTargetFolderID };

			if ((fSharedCanDownload.HasValue) || (fSharedCanPreview.HasValue) || (sharedAccess.HasValue) || (unsharedAt.HasValue))
			{
				md.SharedLink = new SharedLink();
          md.SharedLink.Access = sharedAccess.ToString().ToLower();
          // Permissions is created here only when one of the two flags is given, whereas MoveFile
          // always creates it inside the shared link.
          if ((fSharedCanDownload.HasValue) || (fSharedCanPreview.HasValue))
          {
            md.SharedLink.Permissions = new Permissions();
            md.SharedLink.Permissions.CanDownload = fSharedCanDownload;
            md.SharedLink.Permissions.CanPreview = fSharedCanPreview;
          }
          if (unsharedAt.HasValue)
          	md.SharedLink.UnsharedAt = DateTimeHelpers.DateTimeToIso8601(unsharedAt.Value, "-", ":");
			}
      
      // The sync state and the upload email access are sent only when given, and FolderUploadEmail
      // carries just the access level.
      if (syncState.HasValue)
        md.SyncState = syncState.Value;
        
      if (folderUploadAccess.HasValue)
        md.FolderUploadEmail = new FolderUploadEmail { Access = folderUploadAccess.Value };
                        
			md.Tags = tags;
			string strResult = this.Put(
				BoxDrive.ApiBase + "/folders/" + strFolderID,
				JsonComponentUtil.GetJsonFrom<MetaData>(md, true, false));

			MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
			return result;
		}

		/// <summary>
		/// Only fRecursive == true appends ?recursive=true; both false and null send the plain URL.
		/// Like DeleteFile, it returns true whenever Delete returns.
		/// </summary>
		public bool DeleteFolder(string strFolderID, string strMatchETag = null, bool? fRecursive = false)
    {
	    if (String.IsNullOrEmpty(strFolderID))
		    throw new ArgumentNullException(nameof(strFolderID));

      this.RequiredActiveState();

			HttpRequestInfo requestInfo = new HttpRequestInfo();
      if (!String.IsNullOrEmpty(strMatchETag))
        requestInfo.Headers["If-Match"] = strMatchETag;

			this.Delete(
        BoxDrive.ApiBase + "/folders/" + strFolderID + (fRecursive == true ? "?recursive=true" : ""),
        "",
        requestInfo);
      
      return true;
    }

    // https://docs.box.com/reference/#update_file/
		public MetaData Share(string strFileID, ShareVisibility visibility = ShareVisibility.Public, bool? fCanDownload = true, bool? fCanPreview = true, int nShareDurationInMinutes = 3600)
		{
			if (String.IsNullOrEmpty(strFileID))
				throw new ArgumentNullException(nameof(strFileID));

      // Builds a ShareRequest from the arguments and PUTs it to the file's own URL. The reply is
      // parsed as the file's metadata, including the link.
      ShareRequest data = new ShareRequest();
      
	    // Maps visibility to the API's access string. Public becomes "open", Collaborators and
	    // Company keep their names in lower case, and Private sends an empty string. Any other
	    // value throws NotSupportedException before a request is made.
	    switch(visibility)
      {
        case ShareVisibility.Private:
          data.SharedLink.Access = "";
          break;
          
        case ShareVisibility.Public:
          data.SharedLink.Access = "open";
          break;
          
        case ShareVisibility.Collaborators:
          data.SharedLink.Access = "collaborators";
          break;
          
        case ShareVisibility.Company:
          data.SharedLink.Access = "company";
          break;
          
        default:
		      throw new NotSupportedException("Share visibility not supported " + visibility);
      }
          
			// The nullable flags are copied as they are; GetShare always passes true for both.
			data.SharedLink.Permissions.CanDownload = fCanDownload;
			data.SharedLink.Permissions.CanPreview = fCanPreview;
			// A positive duration makes the link expire that many minutes from now.
			if (nShareDurationInMinutes > 0)
				data.SharedLink.UnsharedAt = DateTimeHelpers.DateTimeToIso8601(DateTime.UtcNow.AddMinutes(nShareDurationInMinutes), "-", ":");
			string strResult = this.Put(
				BoxDrive.ApiBase + "/files/" + strFileID,
				JsonComponentUtil.GetJsonFrom<ShareRequest>(data, true, false));

			MetaData result = JsonComponentUtil.LoadFromJson<MetaData>(strResult, this);
			return result;
    }

    /// <summary>
    /// Sends strQuery with a limit and an offset to /search and returns the reply's entries. With
    /// the defaults, up to the first 200 results are requested.
    /// </summary>
    public MetaDataCollection Search(string strQuery, int nLimit = 200, int nOffset = 0)
    {
	    if (String.IsNullOrEmpty(strQuery))
		    throw new ArgumentNullException(nameof(strQuery));
     
      this.RequiredActiveState();
      
      var parameters = new RequestParameters();
      parameters["query"] = strQuery;
      parameters["limit"] = nLimit.ToString();
      parameters["offset"] = nOffset.ToString();

			string strResult = this.Get(BoxDrive.ApiBase + "/search?" + parameters.Text);
			EntriesCollection<MetaDataCollection> result = JsonComponentUtil.LoadFromJson<EntriesCollection<MetaDataCollection>>(strResult, null);
			return result.Entries;
    }
    
    /// <summary>
    /// Maps the API's sync state strings to SyncState. Any other string, including null, gives
    /// SyncState.None.
    /// </summary>
    internal static SyncState StringToSyncState(string strValue)
    {
      switch(strValue)
      {
        case "synced":
          return SyncState.Synced;
        case "not_synced":
          return SyncState.NotSynced;
        case "partially_synced":
          return SyncState.PartiallySynced;
        default:
          return SyncState.None;
      }
    }

    /// <summary>
    /// Maps SyncState values to API strings for the listed cases; any value outside them throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    internal static string SyncStateToString(SyncState value)
    {
      switch(value)
      {
        case SyncState.Synced:
          return "synced";
        case SyncState.NotSynced:
          return "not_synced";
        case SyncState.PartiallySynced:
        case SyncState.None:
          return "partially_synced";
        default:
		      throw new ArgumentOutOfRangeException(nameof(value));
      }
    }
	}
}
