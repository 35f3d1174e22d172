/*
 * Base for a single file or folder in a storage tree. Items link upward through Parent to folders,
 * then a root folder and finally a CloudBase, which also serves as the ICloudStorage provider;
 * CloudBase, Root and the path properties are all found by walking that chain. Content moves
 * through two streams. LoadStream is the transfer stream handed to the provider for the length of
 * one call. ContentStream is the in-memory copy kept after a download or supplied for an upload.
 * Most operations check the item type or prepare streams, then delegate to the provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QuariBex.Base;

namespace QuariBex.Base
{
    public abstract class CloudStorageItem : IParent, ISynchronizableItem, ICloudStorageItem
    {
        private string _status;
        private CloudStatus _cloudStatus;
        protected Stream _contentStream;
        /// <summary>
        /// Set only while an upload or update reads from LocalFileName, which is the only time
        /// StreamCreated and StreamLastModified return values.
        /// </summary>
        private FileInfo _fileInfo;

        protected CloudStorageItem(object parent)
        {
            Parent = parent;
        }


        #region IParent

        object IParent.Parent { get { return Parent; } set { Parent = value; } }

        #endregion

        #region ICloudStorageItem

        public ItemState ItemState { get; set; }
        ICloudStorageItemCollection ICloudStorageItem.Items { get { return (ICloudStorageItemCollection)ItemsObject; } }

        #endregion


        /// <summary>
        /// Walks up through Parent links until it finds a CloudBase. Each intermediate parent must
        /// implement IParent or the cast throws, and a chain with no CloudBase gives null.
        /// </summary>
        public CloudBase CloudBase
        {
            get
            {
                object parent = Parent;
                while (parent != null)
                {
                    if (parent is CloudBase) return (CloudBase)parent;
                    parent = ((IParent)parent).Parent;
                }
                return null;
            }
        }

        private object _parent;
        public object Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Same walk as CloudBase, but it stops at the nearest CloudStorageRootFolder.
        /// </summary>
        public CloudStorageRootFolder Root
        {
            get
            {
                object parent = Parent;
                while (parent != null)
                {
                    if (parent is CloudStorageRootFolder) return (CloudStorageRootFolder)parent;
                    parent = ((IParent)parent).Parent;
                }
                return null;
            }
        }

        public CloudStatus CloudStatus
        {
            get { return _cloudStatus; }
        }


        #region common properties

        public virtual string Folder
        {
            get { return GetFullPath(true); }
            set { throw new NotSupportedException("The folder follows from the item's parents."); }
        }

        public virtual string FullPath
        {
            get { return GetFullPath(false); }
            set { throw new NotSupportedException("The path follows from the item's parents and name."); }
        }

        public virtual string Name
        {
            get; 
            set;
        }

        public virtual ItemType ItemType
        {
            get; 
            set;
        }

        public virtual string Description
        {
            get;
            set;
        }

        public virtual DateTime? CreationDateTime
        {
            get;
            set;
        }

        public virtual DateTime? LastModifiedDateTime
        {
            get;
            set;
        }

        public virtual long? Size
        {
            get;
            set;
        }

        public virtual string LocalFileName
        {
            get;
            set;
        }

        public virtual Stream LoadStream
        { 
            get;
            set;
        }


        /// <summary>
        /// Stream content of the downloaded file on CloudStorageItem.
        /// </summary>
        public virtual Stream ContentStream
        {
            get { return _contentStream; }
            set { _contentStream = value; }
        }

        public virtual DateTime? StreamCreated
        {
            get
            {
                return _fileInfo != null ? new DateTime?(_fileInfo.CreationTimeUtc) : null;
            }
        }

        public virtual DateTime? StreamLastModified
        {
            get
            {
                return _fileInfo != null ? new DateTime?(_fileInfo.LastWriteTimeUtc) : null;
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                // Each assignment reparses the text, keeping CloudStatus in step with Status.
                _cloudStatus = CloudBase.SeparateStatus(value);
            }
        }

        protected virtual ICloudStorage CloudStorage
        {
            // The cast requires the owning CloudBase to implement ICloudStorage. With no CloudBase
            // in the chain this yields null, and the delegating call then throws.
            get { return (ICloudStorage)CloudBase; }
        }
        #endregion


        #region methodes

        /// <summary>
        /// Fresh data, or no cached content, triggers a download straight to the target file.
        /// Otherwise the cached ContentStream is written out from its start without contacting the
        /// server.
        /// </summary>
        public virtual void SaveToPath(string strLocalPathName, bool fFreshData = false)
        {
            string strTargetPathName = GetLocalTargetPath(strLocalPathName);

            if (fFreshData || ContentStream == null)
            {
                Download(strTargetPathName);
                return;
            }

            using (FileStream fileStream = new FileStream(strTargetPathName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                ContentStream.Position = 0;
                ContentStream.CopyTo(fileStream);
            }
        }
        
        /// <summary>
        /// Joins the folder and Name with a backslash and requires the normalized result to lie
        /// strictly inside the normalized folder. With folder C:\data, Name "a.txt" gives
        /// C:\data\a.txt and passes. Name "..\a.txt" resolves to C:\a.txt, and an empty Name
        /// resolves to the folder itself; both throw IOException.
        /// </summary>
        private string GetLocalTargetPath(string strLocalPathName)
        {
            string strTargetPathName = strLocalPathName + @"\" + Name;
            string strBase = Path.GetFullPath(strLocalPathName + @"\");
            // The trailing separator keeps a sibling such as C:\database from counting as inside
            // C:\data.
            if (!strBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                strBase += Path.DirectorySeparatorChar;
            }

            string strFull = Path.GetFullPath(strTargetPathName);
            if (strFull.Length <= strBase.Length || !strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("The item name '" + Name + "' does not resolve to a file inside '" + strLocalPathName + "'.");
            }

            return strTargetPathName;
        }

        public virtual void Upload()
        {
            Upload(ContentStream);
        }

        /// <summary>
        /// LocalFileName is read only when ContentStream is null, so an item still holding
        /// ContentStream uploads that stream instead of the named file.
        /// </summary>
        public virtual void Upload(string strLocalPathName)
        {
            LocalFileName = strLocalPathName;
            Upload();
        }

        /// <summary>
        /// A passed stream is used first, then ContentStream, then the file at LocalFileName.
        /// Whichever stream is used is disposed afterwards, ContentStream included, which is then
        /// cleared. The folder check runs only when a stream is passed.
        /// </summary>
        public virtual void Upload(Stream stream)
        {
            if (stream != null)
            {
                CheckIsNotFolder();
            }

            // In the file branch, the using block closes the file after the provider call.
            // LocalFileName and _fileInfo are cleared only when the upload returns normally, so a
            // failed call leaves them set.
            if (stream == null && ContentStream == null && !string.IsNullOrEmpty(LocalFileName))
            {
                using (FileStream fileStream = new FileStream(LocalFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    try
                    {
                        _fileInfo = new FileInfo(LocalFileName);
                        LoadStream = fileStream;
                        CloudStorage.Upload(this);
                        LocalFileName = null;
                        _fileInfo = null;
                    }
                    finally
                    {
                        LoadStream = null;
                    }
                }
            }
            else
            {
                try
                {
                    // A null stream, with no ContentStream and no LocalFileName, reaches the
                    // provider with LoadStream null.
                    LoadStream = stream ?? ContentStream;
                    CloudStorage.Upload(this);
                }
                finally
                {
                    // The comparison runs before disposal, so ContentStream is cleared whenever it
                    // was the stream sent, even when it was also the passed stream.
                    if (LoadStream == ContentStream) ContentStream = null;
                    if (LoadStream != null) LoadStream.Dispose();
                    LoadStream = null;
                }
            }
        }

        public virtual void Update()
        {
            Update(ContentStream);
        }

        /// <summary>
        /// As with Upload(string), a non-null ContentStream takes precedence over the named file.
        /// </summary>
        public virtual void Update(string strLocalPathName)
        {
            LocalFileName = strLocalPathName;
            Update();
        }

        /// <summary>
        /// Follows the same stream precedence and disposal rules as Upload(Stream): a passed
        /// stream, then ContentStream (cleared once disposed), then LocalFileName.
        /// </summary>
        public virtual void Update(Stream stream)
        {
            if (stream != null)
            {
                CheckIsNotFolder();
            }

            if (stream == null && ContentStream == null && !string.IsNullOrEmpty(LocalFileName))
            {
                using (FileStream fileStream = new FileStream(LocalFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    try
                    {
                        // The file stream is disposed by the using block; the finally only
                        // detaches it from LoadStream.
                        _fileInfo = new FileInfo(LocalFileName);
                        LoadStream = fileStream;
                        CloudStorage.Update(this);
                        _fileInfo = null;
                        LocalFileName = null;
                    }
                    finally
                    {
                        LoadStream = null;
                    }
                }
            }
            else
            {
                try
                {
                    LoadStream = stream ?? ContentStream;
                    CloudStorage.Update(this);
                }
                finally
                {
                    if (LoadStream == ContentStream) ContentStream = null;
                    if (LoadStream != null) LoadStream.Dispose();
                    LoadStream = null;
                }
            }
        }

        /// <summary>
        /// Writes the content to the file and returns the in-memory copy held as ContentStream,
        /// since the file stream is closed on return.
        /// </summary>
        public virtual Stream Download(string strLocalPathName)
        {
            // Folders are rejected before the file is created, so no empty file is left behind for
            // a folder.
            CheckIsNotFolder();

            // ReadWrite access is needed because Download(Stream) reads the written content back
            // to fill ContentStream.
            using (FileStream fileStream = new FileStream(strLocalPathName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
            {
                Download(fileStream);
            }

            ContentStream.Position = 0;
            return ContentStream;
        }

        /// <summary>
        /// The stream must be readable and seekable. After the provider writes into it, it is
        /// rewound and copied whole into a new CloudStringStream that replaces ContentStream. The
        /// caller's stream comes back positioned at its end.
        /// </summary>
        public virtual Stream Download(Stream stream)
        {
            CheckIsNotFolder();

            LoadStream = stream;
            CloudStorage.Download(this);

            ContentStream = new CloudStringStream();
            LoadStream.Position = 0;
            LoadStream.CopyTo(ContentStream);

            LoadStream = null;

            return stream;
        }

        /// <summary>
        /// Server-side removal comes first, and then the item is dropped from its parent, which
        /// must implement IList. If the item is not found there, the list is left alone.
        /// </summary>
        public virtual void Delete()
        { 
            if (ItemType.Folder == ItemType)
            {
                CloudStorage.RemoveFolder(this);
            }
            else
            {
                CloudStorage.DeleteFile(this);
            }

            // remove off collection
            int index = ((IList)Parent).IndexOf(this);
            if (-1 != index)
            {
                ((IList)Parent).RemoveAt(index);
            }
        }

        public virtual void CreateFolder(string strFolderName)
        {
            if (ItemType.Folder != ItemType)
            {
                throw new NotSupportedException("Item is a file and you cannot create a directory on it.");
            }
            // The new entry is inserted into the local child collection first, and the item
            // returned is what the provider then creates on the server.
            CloudStorage.CreateFolder(((ICloudStorageItemCollection)ItemsObject).InsertDirectory(strFolderName));
        }

        public virtual void RemoveFolder(string strFolderName)
        {
            if (ItemType.Folder != ItemType)
            {
                throw new NotSupportedException("Item is a file.");
            }

            // Looks the child up by name. If it is a file, CheckIsFolder throws before anything is
            // deleted.
            CloudStorageItem folderToRemove = ((ICloudStorageItemCollection)ItemsObject)[strFolderName];
            folderToRemove.CheckIsFolder();
            folderToRemove.Delete();
        }

        public virtual void Copy(string strTargetPath)
        {
            CloudStorage.Copy(this, strTargetPath);
        }

        public virtual void Move(string strTargetPath)
        {
            CloudStorage.Move(this, strTargetPath);
        }

        public virtual void Rename(string strNewName)
        {
            CloudStorage.Rename(this, strNewName);
        }

        public virtual void SetFileTime(DateTime? dateTimeCreated, DateTime? dateTimeLastModified)
        {
            CloudStorage.SetFileTime(this, dateTimeCreated, dateTimeLastModified);
        }

        /// <summary>
        /// Used to specify from a cloud storage item get the key to share.
        /// It can then be used to create a url and give it for another member.
        /// </summary>
        /// <param name="visibility">The visibility of the share</param>    
        /// <returns>An ShareResult object of the item</returns>
        public virtual ShareResult GetShare(ShareVisibility visibility = ShareVisibility.Public)
        {
            // This overload passes a fixed validity of 3600 to the provider.
            return CloudStorage.GetShare(this, visibility, 3600);
        }


        public abstract void Post();

        public abstract void Cleanup();

        protected virtual void CheckIsFolder()
        {
            if (ItemType.Folder != ItemType)
            {
                throw new NotSupportedException("Cannot run this action on file.");
            }
        }

        protected virtual void CheckIsNotFolder()
        {
            if (ItemType.Folder == ItemType)
            {
                throw new NotSupportedException("Cannot run this action on a folder.");
            }
        }

        protected void ResetAttributes()
        {
            Name = null;
            Size = null;
            CreationDateTime = null;
            LastModifiedDateTime = null;
        }

        protected abstract object ItemsObject { get;  }


        /// <summary>
        /// Collects the Name of each CloudStorageItem from this item upward, stops at the
        /// CloudBase, and joins the names root-first with slashes; fFromParent skips only this
        /// item's own name. For a file c.txt in folder docs under a root folder, FullPath is
        /// "docs/c.txt" and Folder is "docs". The root folder and the CloudBase add no segment, and
        /// there is no leading slash.
        /// </summary>
        protected virtual string GetFullPath(bool fFromParent) 
        {
            object parent = this;
            Stack<string> path = new Stack<string>();

            while (parent != null)
            {
                if (!fFromParent)
                {
                    if (parent is CloudStorageItem) path.Push(((CloudStorageItem)parent).Name);
                }

                // Cleared after the first pass, so only the starting item is skipped.
                fFromParent = false;

                if (parent is CloudBase) break;

                parent = ((IParent)parent).Parent;
            }

            StringBuilder strBuilder = new StringBuilder();

            while (path.Count > 0)
            {
                if (strBuilder.Length > 0) strBuilder.Append("/");
                strBuilder.Append(path.Pop());
            }

            return strBuilder.ToString();
        }

        #endregion
    }
}
