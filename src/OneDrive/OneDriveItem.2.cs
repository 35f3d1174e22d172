/*
 * Represents one file or folder from a OneDrive listing, with most properties read from the
 * MetaData the server returned. Items are created by a collection and filled through
 * LoadFromMetaData. That collection's parent is either a root folder or a folder item, and
 * ParentID and the lazy child listing get their server IDs from it. Size and dates are cached in
 * the base class after first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.OneDrive
{
    public class OneDriveItem : CloudOAuthStorageItem<OneDriveItem>
    {
        #region constructor
        public OneDriveItem(object parent) : base(parent) { }
        #endregion

        #region members
        /// <summary>
        /// Paths are prefixed with the root ID, so a root of "root" and a base path of "Docs/a.txt"
        /// give "root/Docs/a.txt".
        /// </summary>
        public override string Folder { get { return this.Root.Root + @"/" + base.Folder; } }
        public override string FullPath { get { return this.Root.Root + @"/" + base.FullPath; } }

        /// <summary>
        /// Parent must be a OneDriveItemCollection. Its parent supplies the ID: the root ID for
        /// top-level items, otherwise the containing folder's MetaData ID.
        /// </summary>
        public string ParentID
        {
            get
            {
                if (((OneDriveItemCollection)this.Parent).Parent is OneDriveRootFolder)
                    return ((OneDriveRootFolder)((OneDriveItemCollection)this.Parent).Parent).Root;
                else
                    return ((OneDriveItem)((OneDriveItemCollection)this.Parent).Parent).MetaData.ID;
            }
        }

        /// <summary>
        /// Files throw. A folder's children are fetched on first access and kept, so later reads
        /// send no request.
        /// </summary>
        public OneDriveItemCollection Items
        {
            get
            {
                if (this.ItemType != ItemType.Folder) throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");

                if (((CloudOAuthStorageItem<OneDriveItem>)this).Items == null)
                {
                    var tmpItems = ((OneDrive)CloudBase).GetList(this.MetaData.ID);
                    ((CloudOAuthStorageItem<OneDriveItem>)this).Items = new OneDriveItemCollection();
                    ((CloudOAuthStorageItem<OneDriveItem>)this).Items.AddRange(tmpItems);
                    ((CloudOAuthStorageItem<OneDriveItem>)this).Items.Parent = this;
                }

                return (OneDriveItemCollection)((CloudOAuthStorageItem<OneDriveItem>)this).Items;
            }
        }

        public MetaData MetaData
        {
            get { return (this._metaData ?? (this._metaData = new MetaData())); }
            set { this._metaData = value; }
        }

        public override string Name {
            get { return MetaData.Name; }
            set { MetaData.Name = value; }
        }
        public override string Description {
            get { return MetaData.Description; }
            set { MetaData.Description = value; }
        }
        /// <summary>
        /// A cached value is returned once set; otherwise it is filled from MetaData and stored,
        /// and a missing size becomes 0.
        /// </summary>
        public override long? Size { get { return base.Size ?? (base.Size = MetaData.Size ?? 0L); } set { base.Size = value; } }
        public override DateTime? CreationDateTime { get { return base.CreationDateTime ?? (base.CreationDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.FileSystemInfo.CreatedDateTime)); } set { base.CreationDateTime = value; } }
        public override DateTime? LastModifiedDateTime { get { return base.LastModifiedDateTime ?? (base.LastModifiedDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.FileSystemInfo.LastModifiedDateTime)); } set { base.LastModifiedDateTime = value; } }

        protected override object ItemsObject { get { return this.Items; } }
        #endregion

        #region methods
        public void LoadFromMetaData(MetaData metaData)
        {
            if (metaData == null) throw new ArgumentNullException("metaData");

            this.ResetAttributes();

            this.MetaData = metaData;

            // ResetAttributes runs before this. The Folder facet wins over File, and RemoteItem is
            // checked only when neither is present; if none is present, ItemType is not assigned.
            if (metaData.Folder != null)
                this.ItemType = ItemType.Folder;
            else if (metaData.File != null)
                this.ItemType = ItemType.File;
            else if (metaData.RemoteItem != null)
            {
                if (metaData.RemoteItem.Folder != null)
                    this.ItemType = ItemType.Folder;
                else if (metaData.RemoteItem.File != null)
                    this.ItemType = ItemType.File;
            }
        }
        #endregion

        #region private members
        private MetaData _metaData;
        #endregion
    }
}
