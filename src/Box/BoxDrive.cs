/*
 * Adapts the Box API to the generic CloudOAuthStorage operations. The constructor configures OAuth
 * 2 with Box's authorize and token URLs. Each override checks its item, chooses the folder or file
 * call by ItemType and, where metadata comes back, reloads the item from it. Items are addressed
 * by MetaData.ID, and target strings are folder IDs, except in Copy, where they are split into a
 * folder ID and a name. Open runs BeginOpen, then OpenInit only when not already Active, with
 * EndOpen always last. Close clears the root folders and the header so the next open starts
 * afresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

using QuariBex.Base;
using QuariBex.Common;
using QuariBex.Authentication;

namespace QuariBex.Box
{
  [DesignTimeVisible(true)]
  public partial class BoxDrive: CloudOAuthStorage<BoxDriveItem, BoxDriveRootFolder>
  {                                 
    public const string ApiBase = "https://api.box.com/2.0";
    public const string ApiUploadBase = "https://upload.box.com/api/2.0";
    
    public BoxDrive()
    {
      // Parameters are grouped by request step. The authorization redirect gets response_type,
      // client_id, redirect_uri and state, and the token request gets client_id, grant_type,
      // client_secret, code and redirect_uri. Each parameter is rendered in both the query string
      // and the body.
      OAuthInitParamCollection initParams = new OAuthInitParamCollection();
        // autorization
      initParams.Add(
        "response_type",
        new OAuthInitParam("", "code", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      initParams.Add(
        "client_id",
        new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      initParams.Add(
        "redirect_uri",
        new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      initParams.Add(
        "state",
        new OAuthInitParam("", "profile", OAuthRequestSteps.Authentication, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      // /autorization
      
      // get tokens
      initParams.Add(
        "client_id",
        new OAuthInitParam("", "{CLIENTID}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      initParams.Add(
        "grant_type",
        new OAuthInitParam("", "authorization_code", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      initParams.Add(
        "client_secret",
        new OAuthInitParam("", "{CLIENTSECRET}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      initParams.Add(
        "code",
        new OAuthInitParam("", "{VALUE:code}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      initParams.Add(
        "redirect_uri",
        new OAuthInitParam("", "{CALLBACKURL}", OAuthRequestSteps.GetAuthTokens, OAuthRenderLocation.QueryString | OAuthRenderLocation.Content, UrlEncodingType.Auto));
      // /get tokens
      
      // header
      this.HeaderParam = new OAuthInitParam("", "", OAuthRequestSteps.AuthenticationHeaderRequest, OAuthRenderLocation.Header, UrlEncodingType.Auto);
      // The same HeaderParam object is both kept in the property and added as the Authorization
      // parameter. Later assignments to HeaderParam.Value therefore change the header the
      // authenticator renders, without touching initParams.
      initParams.Add(
        "Authorization",
        this.HeaderParam);
      // header
      
      _authenticator = new OAuthAuthenticator(
        this,
        OAuthVersion.V2,
        initParams,
        null)
      {        
        CallbackUrl = "https://www.box.com",
        AccessTokenUrl = "https://api.box.com/oauth2/token",
        AuthorizationUrl = "https://account.box.com/api/oauth2/authorize"
      };
                                  
      // Hooking BeforeGetAuthTokens routes the exchange of the code for tokens through
      // InternalBeforeGetOAuth.
      Authenticator.BeforeGetAuthTokens += new OAuthHandlerEvent(InternalBeforeGetOAuth);
    }

    /// <summary>
    /// The Authorization parameter shared with the authenticator. Its Value is the full "Bearer "
    /// string while open and is emptied by Close.
    /// </summary>
    protected OAuthInitParam HeaderParam
    {
      get;
      set;
    }

    public override void Open()
    {
      try
      {
        // EndOpen sits in the finally block, so it runs on every path, including both early
        // returns.
        if (CantOpen)
          return;
        
        BeginOpen();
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
      // Dropping the root folders makes the next OpenInit rebuild them and call GetAccountInfo
      // again.
      this._rootFolders = null;
      this.HeaderParam.Value = "";
    }
   
    public override CloudStorageItemCollection<BoxDriveItem> GetList(string strPath)
    {
      // strPath is used directly as a folder ID, and only the first 1000 children are listed
      // because no offset is passed.
      MetaDataCollection metaDataCollection = this.GetFileList(strPath, 1000);
      BoxDriveItemCollection items = new BoxDriveItemCollection();
      items.LoadFromMetaData(metaDataCollection);
			return items;
    }
    
    public override void Copy(BoxDriveItem itemToCopy, string strTarget)
    {
			if (itemToCopy == null)
				throw new ArgumentNullException("itemToCopy");

			if (String.IsNullOrEmpty(strTarget))
				throw new ArgumentNullException("strTarget");

			// strTarget is split into a folder ID and a name by ExtractFolderID and
			// ExtractFileName. The copied item itself is not reloaded.
			if (ItemType.Folder == itemToCopy.ItemType)
			{
				this.CopyFolder(
          itemToCopy.MetaData.ID,
          this.ExtractFolderID(strTarget),
          ExtractFileName(strTarget));
			}
			else
			{
				this.CopyFile(
          itemToCopy.MetaData.ID,
          this.ExtractFolderID(strTarget),
          this.ExtractFileName(strTarget));
			}
    }
    
    public override void Move(BoxDriveItem itemToMove, string strTarget)
    {
      if (itemToMove == null)
          throw new ArgumentNullException("itemToMove");
  
  		if (String.IsNullOrEmpty(strTarget))
  				throw new ArgumentNullException("target");
      
      MetaData mdResult = null;
      
      // Unlike Copy, strTarget is passed whole as the target folder ID, and the item keeps its
      // current name.
      if (ItemType.Folder == itemToMove.ItemType)
      {
				mdResult = this.MoveFolder(
            itemToMove.MetaData.ID,
						itemToMove.MetaData.Name,
            strTarget);
			}
			else
			{
				// MoveFile needs the named argument because its third parameter is the
				// description.
				mdResult = this.MoveFile(
          itemToMove.MetaData.ID,
					itemToMove.MetaData.Name,
          strTargetFolderID: strTarget);
			}
     
      // The item is reloaded from the reply, so later calls work with the server's updated
      // metadata.
      itemToMove.LoadFromMetaData(mdResult);
    }
    
    public override void Upload(BoxDriveItem itemToUpload)
    {
			if (itemToUpload == null)
				throw new ArgumentNullException("itemToUpload");

			// Folders go through the CreateFolder override, which reloads the item itself. Files
			// are uploaded into ParentID with the stream's creation and modification dates.
			if (ItemType.Folder == itemToUpload.ItemType)
			{
					this.CreateFolder(itemToUpload);
			}
			else
			{
				MetaData md = this.UploadFile(
          itemToUpload.Name,
          itemToUpload.LoadStream,
          itemToUpload.ParentID,
          itemToUpload.StreamCreated,
          itemToUpload.StreamLastModified);
        
				itemToUpload.LoadFromMetaData(md);
			}
    }
    
    public override void Update(BoxDriveItem itemToUpdate)
    {
			if (itemToUpdate == null)
				throw new ArgumentNullException("itemToUpdate");

      // Folders and other non-file items are skipped without an error.
      if (itemToUpdate.ItemType != ItemType.File)
        return;
      
			// Passing the item's ETag as If-Match makes the update depend on the server's ETag
			// still matching the one the item holds.
			MetaData md = this.UpdateFile(
        itemToUpdate.MetaData.ID,
        itemToUpdate.Name,
        itemToUpdate.LoadStream,
        itemToUpdate.StreamLastModified,
        itemToUpdate.MetaData.ETag);
        
			itemToUpdate.LoadFromMetaData(md);
    }

    public override void Download(BoxDriveItem itemToDownload)
    {
			if (itemToDownload == null)
				throw new ArgumentNullException("itemToDownload");

			if (ItemType.File != itemToDownload.ItemType)
				throw new NotSupportedException();

			this.DownloadFile(itemToDownload.MetaData.ID, itemToDownload.LoadStream);
    }
    
    public override void CreateFolder(BoxDriveItem itemToCreate)
    {
	    if (itemToCreate == null)
		    throw new ArgumentNullException("itemToCreate");

	    if (ItemType.Folder != itemToCreate.ItemType)
		    throw new NotSupportedException();

	    MetaData md = this.CreateFolder(itemToCreate.Name, itemToCreate.ParentID);
			itemToCreate.LoadFromMetaData(md);
    }
    
    public override void RemoveFolder(BoxDriveItem itemToRemove)
    {
			if (itemToRemove == null)
				throw new ArgumentNullException("itemToRemove");

			if (ItemType.Folder != itemToRemove.ItemType)
				throw new NotSupportedException();

			// The folder's ETag guards the delete, and the delete is not recursive because
			// fRecursive keeps its false default.
			this.DeleteFolder(itemToRemove.MetaData.ID, itemToRemove.MetaData.ETag);
    }
    
    public override void DeleteFile(BoxDriveItem itemToDelete)
    {
			if (itemToDelete == null)
				throw new ArgumentNullException("itemToDelete");

			if (ItemType.File != itemToDelete.ItemType)
				throw new NotSupportedException();

			// Named arguments pick the ID-based DeleteFile overload and pass the item's ETag as
			// the If-Match value.
			this.DeleteFile(strFileID: itemToDelete.MetaData.ID, strMatchEtag: itemToDelete.MetaData.ETag);
    }
    
    public override void Rename(BoxDriveItem itemToRename, string strNewName)
    {
			if (itemToRename == null)
				throw new ArgumentNullException("itemToRename");
      
      MetaData mdResult = null;
			// Rename reuses MoveFolder or MoveFile with only the ID and the new name, so no parent
			// is sent and the item stays in its folder. A null or empty strNewName throws
			// ArgumentNullException there.
			if (ItemType.Folder == itemToRename.ItemType)
			{
				mdResult = this.MoveFolder(
          itemToRename.MetaData.ID,
					strNewName);
			}
			else
			{
				mdResult = this.MoveFile(
          itemToRename.MetaData.ID,
					strNewName);
			}

			itemToRename.LoadFromMetaData(mdResult);
    }
    
		public override void SetFileTime(BoxDriveItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
    {
    }    

    /// <summary>
    /// The link expires after nShareValidityInMinutes; 0 gives a link with no expiry.
    /// </summary>
    public override ShareResult GetShare(BoxDriveItem itemToShare, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 0)
    {
			if (itemToShare == null)
				throw new ArgumentNullException("itemToShare");

      // Both permissions are always requested, and nShareValidityInMinutes is passed straight
      // through as the duration.
      MetaData mdInfo = Share(
        itemToShare.MetaData.ID,
        visibility,
        fCanDownload: true,
        fCanPreview: true,
        nShareDurationInMinutes: nShareValidityInMinutes);

      ShareResult result = new ShareResult();
      result.Link = mdInfo.SharedLink.Url;
      // Expiry is read from the shared link's UnsharedAt field of the response.
      result.Expiry = DateTimeHelpers.Iso8601ToDateTime(mdInfo.SharedLink.UnsharedAt);
      result.Visibility = visibility;
      
      // The item is reloaded from the share reply, so its metadata then includes the shared link.
      itemToShare.LoadFromMetaData(mdInfo);
      return result;
    }

		public override StorageInfo GetStorageInfo()
    {
      StorageInfo result = new StorageInfo();
      
      User user = this.GetAccountInfo();
      
      // Missing quota values count as 0. For example, SpaceAmount 10000 and SpaceUsed 2500 give a
      // Remaining of 7500.
      result.Total = user.SpaceAmount.GetValueOrDefault();
      result.Used = user.SpaceUsed.GetValueOrDefault();
      result.Remaining = result.Total - result.Used;
      result.UserID = user.ID;
      
      return result;
    }
  }
}
