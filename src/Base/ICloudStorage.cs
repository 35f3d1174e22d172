using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;

namespace QuariBex.Base
{
    /// <summary>
    /// Interface for storage capability
    /// </summary>
    public interface ICloudStorage : ICloudBase
    {
        ICloudStorageRootFolderCollection RootFolders { get; }
        
        /// <summary>
        /// strTarget is the new path of the copy.
        /// </summary>
        void Copy(CloudStorageItem itemToCopy, string strTarget);
        
        /// <summary>
        /// Moves a file or folder from its source location to its target location
        /// </summary>
        /// <param name="itemToMove">Item to move</param>
        /// <param name="strTarget">The new path of the item</param>
        void Move(CloudStorageItem itemToMove, string strTarget);
        
        /// <summary>
        /// Uploads the file specified by <b>itemToUpload.LocalFileName</b> to the server as a file <see cref="CloudStorageItem"/>
        /// </summary>
        /// <param name="itemToUpload">File item to upload</param>
        void Upload(CloudStorageItem itemToUpload);

        /// <summary>
        /// Update an already uploaded file to the server by the file specified by <b>itemToUpload.LocalFileName</b>
        /// </summary>
        /// <param name="itemToUpdate">CloudStorageItem which is going to be updated</param>
        void Update(CloudStorageItem itemToUpdate);

        /// <summary>
        /// Downloads the specified file item
        /// </summary>
        /// <param name="itemToDownload">File item to download</param>
        void Download(CloudStorageItem itemToDownload);

        /// <summary>
        /// Delete the specified file
        /// </summary>
        /// <param name="itemToDelete">File item to remove</param>
        void DeleteFile(CloudStorageItem itemToDelete);

        void CreateFolder(CloudStorageItem itemToCreate);

        void RemoveFolder(CloudStorageItem itemToRemove);

        /// <summary>
        /// strNewName is only the new name within the same folder.
        /// </summary>
        void Rename(CloudStorageItem itemToRename, string strNewName);

        /// <summary>
        /// Passing null for a time leaves that timestamp unset.
        /// </summary>
        void SetFileTime(CloudStorageItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified);

        /// <summary>
        /// The default validity is 3600 minutes, which is 60 hours.
        /// </summary>
        ShareResult GetShare(CloudStorageItem itemToShare, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 3600);

        StorageInfo GetStorageInfo();
    }
}
