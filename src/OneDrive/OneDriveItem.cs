/*
 * Wraps the service's metadata record as one storage item. Name and Description read and write the
 * metadata directly, while size and times are copied from it into the base properties on first
 * read. ParentID and the lazy Items list rely on the parent chain: item, then its
 * OneDriveItemCollection, then a root folder or a folder item.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.OneDrive
{
    public class OneDriveItem : CloudOAuthStorageItem<OneDriveItem>
    {
        #region FIELD(S)

        private MetaData _metaData = null;

        #endregion

        #region CONSTRUCTOR(S)

        public OneDriveItem(object parent) : base(parent)
        {
        }

        #endregion

        #region PROPERTY(IES)

        public override string Folder
        {
            get
            {
                // The root ID, such as "root", is put in front of the base folder path.
                return Root.Root + "/" + base.Folder;
            }
        }

        public override string FullPath
        {
            get
            {
                return Root.Root + "/" + base.FullPath;
            }
        }

        public string ParentID
        {
            get
            {
                // The parent collection's owner gives the ID: a root folder gives its Root string,
                // and a folder item gives its metadata ID; an item outside such a collection fails
                // the casts.
                if (((OneDriveItemCollection)Parent).Parent is OneDriveRootFolder)
                    return ((OneDriveRootFolder)((OneDriveItemCollection)Parent).Parent).Root;
                else
                    return ((OneDriveItem)((OneDriveItemCollection)Parent).Parent).MetaData.ID;
            }
        }

        public new OneDriveItemCollection Items
        {
            get
            {
                // Only folders have children; reading Items on a file throws.
                if (ItemType.Folder != ItemType)
                    throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");

                // The first read fetches every child page through GetList and keeps the result, so
                // later reads make no request.
                if (base.Items == null)
                {
                    CloudStorageItemCollection<OneDriveItem> colItems = ((OneDrive)CloudBase).GetList(MetaData.ID);
                    base.Items = new OneDriveItemCollection();
                    base.Items.AddRange(colItems);
                    base.Items.Parent = this;
                }

                return (OneDriveItemCollection)base.Items;
            }
        }

        public MetaData MetaData
        {
            // An empty MetaData is created on first access, so a new item can take a Name before
            // any server data exists.
            get { return _metaData ?? (_metaData = new MetaData()); }
            set { _metaData = value; }
        }

        public override string Name
        {
            get { return MetaData.Name; }
            set { MetaData.Name = value; }
        }

        public override string Description
        {
            get { return MetaData.Description; }
            set { MetaData.Description = value; }
        }

        public override long? Size
        {
            // On first read the metadata size is cached into the base property, with a missing
            // size becoming 0.
            get { return base.Size ?? (Size = MetaData.Size.GetValueOrDefault()); }
            set { base.Size = value; }
        }

        public override DateTime? CreationDateTime
        {
            // Parsed from the metadata's ISO 8601 text and cached on first read.
            get { return base.CreationDateTime ?? (CreationDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.FileSystemInfo.CreatedDateTime)); }
            set { base.CreationDateTime = value; }
        }

        public override DateTime? LastModifiedDateTime
        {
            get { return base.LastModifiedDateTime ?? (LastModifiedDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.FileSystemInfo.LastModifiedDateTime)); }
            set { base.LastModifiedDateTime = value; }
        }

        protected override object ItemsObject { get { return Items; } }
        #endregion

        #region PUBLIC

        public void LoadFromMetaData(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            // ResetAttributes runs before the new metadata is set.
            ResetAttributes();

            MetaData = metaData;

            // The folder facet is checked before the file facet, and for shared items the remote
            // item's facets are checked; with no facet at all, ItemType stays as ResetAttributes
            // left it.
            if (metaData.Folder != null)
                ItemType = ItemType.Folder;
            else if (metaData.File != null)
                ItemType = ItemType.File;
            else if (metaData.RemoteItem != null)
            {
                if (metaData.RemoteItem.Folder != null)
                    ItemType = ItemType.Folder;
                else if (metaData.RemoteItem.File != null)
                    ItemType = ItemType.File;
            }
        }
        #endregion
    }
}
