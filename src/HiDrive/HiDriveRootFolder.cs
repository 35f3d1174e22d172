using QuariBex.Base;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents a root folder within the HiDrive API.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From DropBoxRootFolder
    /// </summary>
    public class HiDriveRootFolder : CloudStorageRootFolder
    {
        /// <summary>
        /// Items are the root of all items/folders for HiDrive, no shared 
        ///  or sandbox.
        /// </summary>
        HiDriveItemCollection _items;

        /// <summary>
        /// Initializes a HiDriveRootFolder, this is the only constructor for HiDriveRootFolder.
        /// </summary>
        public HiDriveRootFolder(string strRoot)
        {
            // The root string is put in front of every item path below this folder, so it must be
            // "/" or a path without a trailing slash.
            this.Root = strRoot;

            _items = new HiDriveItemCollection();

            // Have the base connect InternalItems to the items.
            this.InternalItems = _items;
        }

        /// <summary>
        /// Gets an HiDriveItemCollection that represents the items at the 
        /// root of the HiDrive.
        /// </summary>
        public HiDriveItemCollection Items
        {
            get
            {
                // Load the items from the server only once.
                if (!_items.LoadedFromServer)
                {
                    // Go and get a listing of items, this will close the 
                    //  request when it is over without using up sockets.
                    CloudStorageItemCollection<HiDriveItem> items = ((HiDrive)this.CloudBase).GetList(this.Root);

                    // Note that we loaded these from the server.
                    _items.LoadedFromServer = true;

                    // Transfer the items and set our items object.
                    _items.AddRange(items);
                    // Setting the parent makes items in this list resolve ParentID through this
                    // root folder.
                    _items.Parent = this;
                    this.InternalItems = _items;
                }

                // Return what may be a list that is currently return from the server.
                return _items;
            }
        }

        /// <summary>
        /// Gets the items of this root returning Items.
        /// </summary>
        protected override ICloudStorageItemCollection InternalItems
        {
            get
            {
                return this.Items;
            }
        }
    }
}
