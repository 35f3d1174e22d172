/*
 * Base for storage providers that sign in with credentials. The constructor installs a
 * CredentialAuthenticator bound to this instance, marks authentication as always required and asks
 * for XML responses. Concrete providers implement the typed operations on TItemType. The explicit
 * ICloudStorage members let callers that hold only the untyped interface reach those operations by
 * casting each CloudStorageItem down to TItemType. Root folders live in _rootFolders, which a
 * derived class fills, and Close shuts down the base connection before marking the instance
 * inactive.
 */
using System;
using System.ComponentModel;
using QuariBex.Authentication;

namespace QuariBex.Base
{
    public abstract class CloudCredentialStorage<TItemType, TFolderType> : CloudBase , ICloudStorage, ICloudBase 
                                                                               where TItemType : CloudStorageItem
                                                                               where TFolderType : CloudStorageRootFolder
    {
        /// <summary>
        /// Only read here, through RootFolders. Nothing in this class assigns it, so it stays null
        /// until a derived class does.
        /// </summary>
        protected CloudStorageRootFolderCollection<TFolderType> _rootFolders;

        protected CloudCredentialStorage()
        {
            base.Authenticator = new CredentialAuthenticator(this);
            _authenticationRequired = AuthenticationRequired.Always;
            RequestInfo.Accept = "text/xml";
        }

        /// <summary>
        /// Hides the base property with a typed view. The cast holds because the constructor stores
        /// a CredentialAuthenticator, but it throws if base.Authenticator is later given another
        /// authenticator type.
        /// </summary>
        public new CredentialAuthenticator Authenticator { get { return (CredentialAuthenticator)base.Authenticator; } }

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
        /// <summary>
        /// Callers that go through ICloudStorage get no defaults, so they must pass visibility and
        /// validity explicitly.
        /// </summary>
        public abstract ShareResult GetShare(TItemType itemToShare, ShareVisibility visibility = ShareVisibility.Public, int nShareValidityInMinutes = 3600);
        public abstract StorageInfo GetStorageInfo();

        /// <summary>
        /// Each explicit member downcasts to TItemType, so an item created for a different item
        /// type throws InvalidCastException here before any provider code runs.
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
        /// The base connection is closed first, then local state is cleared, and only after that is
        /// the instance flagged inactive.
        /// </summary>
        public override void Close()
        {
            base.Close();

            Clear();

            _active = false;
        }

        protected void Clear()
        {
        }
    }
}
