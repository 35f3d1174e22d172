/*
 * Describes one file or folder in a cloud storage service: its name, place, type, size and dates,
 * its child items and streams, and the operations that act on it. Upload and Update each take a
 * stream, a local path or nothing at all. Download takes either a stream or a local path and
 * returns a Stream.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Permissions;

namespace QuariBex.Base
{
    /// <summary>
    /// Interface that represents a generic item inside a cloud storage service 
    /// </summary>
    public interface ICloudStorageItem
    {
        string                          Name { get; set; }
        string                          Status { get; set; }
        string                          Description { get; set; }
        string                          Folder { get; set; }
        string                          FullPath { get; set; }
        string                          LocalFileName { get; set; }
        CloudStorageRootFolder          Root { get; }
        ICloudStorageItemCollection     Items { get; }
        Stream                          LoadStream { get;set; }
        Stream                          ContentStream { get;set; }
        ItemType                        ItemType { get; set; }
        /// <summary>
        /// Size and both dates are nullable, so callers must handle null.
        /// </summary>
        long?                           Size { get; set;}
        DateTime?                       CreationDateTime { get; set; }
        DateTime?                       LastModifiedDateTime { get; set; }
        
        void                            SaveToPath(string strLocalPath, bool fFreshData = false);
        
        void                            Upload();
        
        void                            Upload(Stream stream);
        
        void                            Upload(string strLocalPathName);
        
        void                            Update();
        
        void                            Update(Stream stream);
        
        void                            Update(string strLocalPathName);
        
        Stream                          Download(Stream stream);
        
        Stream                          Download(string strLocalPathName);
        
        void                            Delete();
        
        void                            CreateFolder(string strFolderName);
        
        void                            RemoveFolder(string strFolderName);
        
        void                            Copy(string strTargetPath);
        
        void                            Move(string strTargetPath);
        
        void                            Rename(string strNewName);

        /// <summary>
        /// Either date may be passed as null.
        /// </summary>
        void                            SetFileTime(DateTime? dateTimeCreated, DateTime? dateTimeLastModified);

        /// <summary>
        /// Defaults to Public rather than Private, which is ShareVisibility's zero value. Unlike
        /// ICloudStorage.GetShare, it takes no validity period.
        /// </summary>
        ShareResult                     GetShare(ShareVisibility visibility = ShareVisibility.Public);
    }

    
    /// <summary>
    /// The type of an item inside a cloud storage service
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// File is 0, so an unset ItemType reads as File.
        /// </summary>
        File,
        Folder
    }
}
