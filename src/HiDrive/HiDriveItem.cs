using System;

using QuariBex.Authentication;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents an HiDrive Item within the HiDrive API.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From HiDriveItem
    /// </summary>
    public class HiDriveItem
        : CloudOAuthStorageItem<HiDriveItem>
    {
        /// <summary>
        /// MetaData object.
        /// 
        /// Called Meta by HiDrive.
        /// </summary>
        private MetaData _metaData = null;

        /// <summary>
        /// Initializes a HiDriveItem, this is the only constructor for HiDriveItem.
        /// </summary>
        /// <param name="parent">HiDriveItemCollection containing the item.</param>
        public HiDriveItem(object parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Gets the collection of HiDriveItem objects contained by this item.  
        /// 
        /// Only valid if this item is a folder.
        /// </summary>
        public HiDriveItemCollection Items
        {
            get
            {
                // HiDrive does not support short cuts, skipping.

                // See if this is a file or folder.
                if (this.ItemType != ItemType.Folder)
                {
                    // Only folders have children, so reading this from a file throws.
                    throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");
                }

                // Only read the items from the server once.
                if (base.Items == null)
                {
                    // The collection is stored after the listing is fetched. If GetList throws,
                    // it stays unset and a later read tries again.

                    // Read file and folder items from HiDrive.
                    CloudStorageItemCollection<HiDriveItem> items = ((HiDrive)this.CloudBase).GetList(this.MetaData.ID);
                    base.Items = new HiDriveItemCollection();

                    base.Items.AddRange(items);
                    // The parent is set so that ParentID of each child resolves to this item.
                    base.Items.Parent = this;
                }

                // Cast our returned items to the proper HiDriveItemCollection.
                return (HiDriveItemCollection)base.Items;
            }
        }

        /// <summary>
        /// Gets the Folder that contains this item from base.
        /// 
        /// This takes the item out of the root and makes it a part of the 
        /// tree relative to a specific instance of the API, for example, HiDrive,
        /// for example, Box, for example, Google Drive.
        /// 
        /// The item contains the item(s) above it in its path tree and the instance of the 
        /// API within its path tree.
        /// </summary>
        public override string Folder
        {
            get
            {
                // Example: with root "/" and a base folder of "Docs", this gives "/Docs", which
                // the HiDrive calls treat as a path.
                return this.Root.Root + base.Folder;
            }
        }

        /// <summary>
        /// Fully qualify any base paths below the HiDrive tree to avoid
        /// conflicts in the family of QuariBex products.
        /// </summary>
        public override string FullPath
        {
            get
            {
                return this.Root.Root + base.FullPath;
            }
        }

        /// <summary>
        /// Gets the parent path provided to item constructor.  To get from base
        /// use the Parent property, for HiDriveItem this returns the parent
        /// path.
        /// </summary>
        public string ParentID
        {
            get
            {
                // An item's parent collection belongs either to a root folder or to a folder item.
                // The root's path or the item's ID is returned to match.
                if ((((HiDriveItemCollection)this.Parent).Parent as HiDriveRootFolder) != null)
                {
                    return ((HiDriveRootFolder)((HiDriveItemCollection)this.Parent).Parent).Root;
                }
                else
                {
                    // If the parent collection's owner is neither a root folder nor a HiDriveItem,
                    // this cast throws.
                    return ((HiDriveItem)((HiDriveItemCollection)this.Parent).Parent).MetaData.ID;
                }
            }
        }

        /// <summary>
        /// Gets or sets the MetaData of the item.
        /// </summary>
        public MetaData MetaData
        {
            get
            {
                // A blank MetaData is created on first read, so this never returns null, but a new
                // item has no ID until it is loaded from the server.
                return this._metaData ?? (this._metaData = new MetaData());
            }

            set
            {
                this._metaData = value;
            }
        }

        /// <summary>
        /// Gets or sets the item name.
        /// </summary>
        public override string Name
        {
            get
            {
                return this.MetaData.Name;
            }

            set
            {
                this.MetaData.Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the length of an item.
        /// </summary>
        public override long? Size
        {
            get
            {
                // The size is cached after the first read. A missing size becomes 0 rather than
                // null.
                return
                    base.Size ??
                        (base.Size = this.MetaData.Size ?? 0);
            }

            set
            {
                base.Size = value;
            }
        }

        /// <summary>
        /// Overrides CreationDateTime to check MetaData when CreationDateTime is not set.
        /// </summary>
        public override DateTime? CreationDateTime
        {
            get
            {
                // The value converted from the Unix time in MetaData is cached, so later changes
                // to MetaData do not show here unless the base value is reset.
                return
                    base.CreationDateTime ??
                    (base.CreationDateTime = DateTimeHelpers.UnixToDateTime(this.MetaData.CreatedDateTime));
            }

            set
            {
                base.CreationDateTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the date and time of last modification.
        /// </summary>
        public override DateTime? LastModifiedDateTime
        {
            get
            {
                // An explicit set, as done after SetDateTimeModified, wins over the server's
                // mtime.
                return
                    base.LastModifiedDateTime ??
                    (base.LastModifiedDateTime = DateTimeHelpers.UnixToDateTime(this.MetaData.LastModifiedDateTime));
            }

            set
            {
                base.LastModifiedDateTime = value;
            }
        }

        /// <summary>
        /// Provides a way for updating items.
        /// </summary>
        protected override object ItemsObject
        {
            get
            {
                return this.Items;
            }
        }

        /// <summary>
        /// Loads properties in this class from the meta data passed.
        /// </summary>
        /// <param name="metaData">Meta data where data is pulled from.</param>
        public void LoadFromMetaData(MetaData metaData)
        {
            if (metaData == null)
            {
                throw new ArgumentNullException("metaData");
            }

            // Before we hit any value change in the item, reset the 
            //  attributes so our new attributes are properly set.
            ResetAttributes();

            // "MetaData" is:
            //  - Callback object constructed during UploadFile/CreateFolder.
            //  - Called Meta by HiDrive.
            this.MetaData = metaData;

            // Only "dir" sets the type to Folder. Any other type leaves ItemType unchanged.
            if (metaData.Type == "dir")
            {
                this.ItemType = ItemType.Folder;
            }
        }
    }
}
