/*
 * Represents one Dropbox file or folder built from a server metadata record. Its name, size and
 * timestamps are read from that record on first use and cached in the base item. LoadFromMetaData
 * stores the record and sets the file-or-folder type, and the property getters then read from it.
 * Paths are prefixed with the root folder's root string. A folder's children are fetched once from
 * the owning Dropbox client, using the folder's full path.
 */
using System;
using System.IO;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.Dropbox
{
    public class DropboxItem : CloudOAuthStorageItem<DropboxItem>
    {
        /// <summary>
        /// Backing field for MetaData; an empty record is created on first read if none has been
        /// set.
        /// </summary>
        private MetaData _metaData;
        public DropboxItem(Object parent) : base(parent)
        {
        }

        public override string Folder
        {
            // Prepends the root folder's root string, so the full path handed to GetList includes
            // it.
            get { return Root.Root + base.Folder; }
        }

        public override string FullPath
        {
            get { return Root.Root + base.FullPath; }
        }

        public DropboxItemCollection Items
        {
            get
            {
                if (ItemType != ItemType.Folder)
                    throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");

                // Children are fetched once; a null collection means not yet loaded, and stays so
                // when the fetch fails.
                if (base.Items == null)
                {
                    var savedItems = ((Dropbox)CloudBase).GetList(FullPath);
                    base.Items = new DropboxItemCollection();
                    base.Items.AddRange(savedItems);

                    base.Items.Parent = this;
                }

                return (DropboxItemCollection)base.Items;
            }
        }

        public MetaData MetaData
        {
            get { return _metaData ?? (_metaData = new MetaData()); }
            set { _metaData = value; }
        }

        public override string Name
        {
            get
            {
                // Only the last path segment is returned, so a stored name of "docs/a.txt" reads
                // as "a.txt", while the setter stores whatever it is given.
                return Path.GetFileName(MetaData.Name);
            }
            set
            {
                MetaData.Name = value;
            }
        }

        public override long? Size
        {
            get
            {
                // The first read caches the record's size, or 0 when the record has none, so later
                // changes to MetaData.Size are not seen while the base value is set.
                return base.Size ?? (base.Size = MetaData.Size ?? 0);
            }
            set
            {
                base.Size = value;
            }
        }

        public override DateTime? CreationDateTime
        {
            get
            {
                // Uses the current local time when the server timestamp is empty; whichever value
                // is chosen is cached and stays fixed on later reads.
                return base.CreationDateTime ??
                    (base.CreationDateTime = MetaData.ServerModified.IsEmptyOrNull()
                        ? DateTime.Now
                        : MetaData.ServerModified.Iso8601ToDateTime());
            }
            set
            {
                base.CreationDateTime = value;
            }
        }

        public override DateTime? LastModifiedDateTime
        {
            get
            {
                // Same pattern as CreationDateTime, but derived from the client-side modification
                // time.
                return base.LastModifiedDateTime ??
                    (base.LastModifiedDateTime = MetaData.ClientModified.IsEmptyOrNull()
                        ? DateTime.Now
                        : MetaData.ClientModified.Iso8601ToDateTime());
            }
            set
            {
                base.LastModifiedDateTime = value;
            }
        }

        protected override object ItemsObject { get { return Items; } }

        public void LoadFromMetaData(MetaData metaData)
        {
            if (metaData == null)
                throw new ArgumentNullException("metaData");

            ResetAttributes();

            MetaData = metaData;

            // Only a Type of exactly "folder" yields a folder; a null or any other tag makes the
            // item a file.
            ItemType = metaData.Type == null || metaData.Type != "folder"
                ? ItemType.File
                : ItemType.Folder;

            // Items built from server metadata are given the InsertedInServer state.
            ItemState = ItemState.InsertedInServer;
        }
    }
}
