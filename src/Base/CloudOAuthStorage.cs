/*
 * Base for OAuth-authenticated storage providers, built like the credential variant: typed
 * abstract operations on TItemType, explicit ICloudStorage members that downcast untyped items,
 * and a RootFolders view over _rootFolders. It also supplies string helpers for provider paths,
 * which come in two forms. Ordinary paths are slash-separated. Id paths start with "/#" and carry
 * a file id, optionally preceded by a folder id. ExtractFileID and ExtractFolderID return null for
 * anything not in id form, while ExtractFolder, ExtractFileName and BuildPathName split and join
 * ordinary paths.
 */
using System;
using System.ComponentModel;
using QuariBex.Authentication;

namespace QuariBex.Base
{
    public abstract class CloudOAuthStorage<TItemType, TFolderType> : CloudOAuthStorageBase, ICloudStorage, ICloudBase 
                                                                               where TItemType : CloudStorageItem
                                                                               where TFolderType : CloudStorageRootFolder
    {
        /// <summary>
        /// Not assigned in this class, so it is null until a derived class sets it.
        /// </summary>
        protected CloudStorageRootFolderCollection<TFolderType> _rootFolders;


        protected CloudOAuthStorage()
        {
        }

        public abstract CloudStorageItemCollection<TItemType> GetList(string strPath);
        public abstract void Copy(TItemType itemToCopy, string strTarget);
        public abstract void Move(TItemType itemToMove, string strTarget);
        public abstract void Upload(TItemType itemToUpload);
        public abstract void Update(TItemType itemToEdit);
        public abstract void Download(TItemType itemToDownload);
        public abstract void DeleteFile(TItemType itemToDelete);
        public abstract void CreateFolder(TItemType itemToCreate);
        public abstract void RemoveFolder(TItemType itemToRemove);
        public abstract void Rename(TItemType itemToRename, string strNewName);
        public abstract void SetFileTime(TItemType itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified);
        public abstract ShareResult GetShare(TItemType itemToShare, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 3600);
        public abstract StorageInfo GetStorageInfo();

        /// <summary>
        /// An item of a different item type throws InvalidCastException at this cast.
        /// </summary>
        void ICloudStorage.Copy(CloudStorageItem itemToCopy, string strTargetPath)
        {
            Copy((TItemType)itemToCopy, strTargetPath);
        }

        void ICloudStorage.Move(CloudStorageItem itemToMove, string strTargetPath)
        {
            Move((TItemType)itemToMove, strTargetPath);
        }

        void ICloudStorage.Upload(CloudStorageItem itemToUpload)
        {
            Upload((TItemType)itemToUpload);
        }

        void ICloudStorage.Update(CloudStorageItem itemToUpdate)
        {
            Update((TItemType)itemToUpdate);
        }

        void ICloudStorage.Download(CloudStorageItem itemToDownload)
        {
            Download((TItemType)itemToDownload);
        }

        void ICloudStorage.DeleteFile(CloudStorageItem itemToDelete)
        {
            DeleteFile((TItemType)itemToDelete);
        }

        void ICloudStorage.CreateFolder(CloudStorageItem itemToCreate)
        {
            CreateFolder((TItemType)itemToCreate);
        }

        void ICloudStorage.RemoveFolder(CloudStorageItem itemToRemove)
        {
            RemoveFolder((TItemType)itemToRemove);
        }

        void ICloudStorage.Rename(CloudStorageItem itemToRename, string strNewName)
        {
            Rename((TItemType)itemToRename, strNewName);
        }

        void ICloudStorage.SetFileTime(CloudStorageItem itemToSet, DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            SetFileTime((TItemType)itemToSet, dateTimeCreated, dateTimeLastModified);
        }

        ShareResult ICloudStorage.GetShare(CloudStorageItem itemToShare, ShareVisibility visibility, int nShareValidityInMinutes)
        {
            return GetShare((TItemType)itemToShare, visibility, nShareValidityInMinutes);
        }

        StorageInfo ICloudStorage.GetStorageInfo()
        {
            return GetStorageInfo();
        }

        ICloudStorageRootFolderCollection ICloudStorage.RootFolders { get { return RootFolders; } }

        IContainer ICloudBase.Container { get { return Container; } }


        public virtual CloudStorageRootFolderCollection<TFolderType> RootFolders 
        { 
            get { return _rootFolders; }
        }

        /// <summary>
        /// Same teardown order as the credential variant: base close, local clear, then inactive.
        /// </summary>
        public override void Close()
        {
            base.Close();

            Clear();

            _active = false;
        }

        /// <summary>
        /// Works on id form only. "/#abc" yields "abc", and "/#abc/def" yields "def", the last
        /// segment. "/#a/b/c" has three segments and throws NotSupportedException. A path shorter
        /// than three characters, or one not starting with "/#", returns null.
        /// </summary>
        public string ExtractFileID(string strPath)
        {
            // strPath ending with FILEID
            if (!string.IsNullOrEmpty(strPath) && strPath.Length >= 3)
            {
                if (strPath.Substring(0, 2) == "/#")
                {
                    // The "/#" prefix is dropped before splitting, so a trailing slash as in
                    // "/#abc/" splits to ["abc", ""] and returns an empty id.
                    var arr = strPath.Substring(2, strPath.Length - 2).Split('/');
                    
                    if (arr.Length == 1 || arr.Length == 2)
                    {
                        return arr[arr.Length - 1];
                    }

                    throw new NotSupportedException("correct syntax is : #/{fileId}");
                }
                
            }
            return null;
        }

        /// <summary>
        /// Needs exactly two segments: "/#abc/def" yields "abc". The single-segment "/#abc", which
        /// ExtractFileID accepts, throws here. Paths not in id form return null.
        /// </summary>
        public string ExtractFolderID(string strPath)
        {
            if (!string.IsNullOrEmpty(strPath) && strPath.Length >= 3)
            {
                if (strPath.Substring(0, 2) == "/#")
                {
                    var arr = strPath.Substring(2, strPath.Length - 2).Split('/');

                    if (arr.Length == 2)
                    {
                        return arr[0];
                    }

                    throw new NotSupportedException("correct syntax is : #/{folderId}/{fileId}");
                }

            }
            return null;
        }

        /// <summary>
        /// Returns everything before the last slash: "a/b/c.txt" gives "a/b" and "/c.txt" gives "".
        /// A path with no slash comes back whole, and a null or empty path gives "".
        /// </summary>
        public string ExtractFolder(string strPath)
        {
            if (string.IsNullOrEmpty(strPath)) return "";

            for (int i = strPath.Length-1; i > -1; i--)
            {
                if (strPath[i] == '/')
                {
                    return strPath.Substring(0, i);
                }
            }

            return strPath;
        }

        /// <summary>
        /// Returns the text after the last slash: "a/b/c.txt" gives "c.txt" and "a/b/" gives "". A
        /// path with no slash comes back unchanged.
        /// </summary>
        public string ExtractFileName(string strPath)
        {
            if (string.IsNullOrEmpty(strPath)) return "";

            var arr = strPath.Split('/');

            return arr[arr.Length - 1];
        }

        /// <summary>
        /// Adds a separating slash only when strPath lacks a trailing one, so "a" and "a/" both
        /// join with "f" to "a/f". strPath must not be null, since EndsWith is called on it.
        /// </summary>
        public string BuildPathName(string strPath, string strFileName)
        {
            return strPath.EndsWith("/") ? strPath + strFileName : strPath + "/" + strFileName;
        }

        protected void Clear()
        {
        }
    }
}
