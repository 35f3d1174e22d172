/*
 * A top-level folder identified by its Root path, whose items are fetched from the owning WebDav
 * account on first access. The constructor installs an empty WebDavItemCollection as the internal
 * items. Reading Items or InternalItems while that collection is not marked LoadedFromServer sends
 * a listing for Root and copies the results in. After that the cached collection is returned.
 */
using System;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.WebDav
{
    /// <summary>
    /// An item representing a root folder for a <see cref="WebDav"/> account.
    /// Root folders are the base folders for other folder and file items.
    /// </summary>
    public class WebDavRootFolder : CloudStorageRootFolder
    {
        private WebDavItemCollection _items;

        /// <summary>
        /// Initializes a new instance of <see cref="WebDavRootFolder"/> class.
        /// </summary>
        /// <param name="strRoot">The name to use for the root.</param>
        public WebDavRootFolder(String strRoot)
        {
            Root = strRoot;

            _items = new WebDavItemCollection();

            base.InternalItems = _items;
        }

        /// <summary>
        /// Gets the collection of file and folder items.
        /// If the item is not loaded yet (<see cref="QuariBex.Base.CloudStorageCollectionBase.LoadedFromServer"/> = false), it automatically gets the file and folder items from the parent WebDAV account.
        /// </summary>
        public WebDavItemCollection Items
        {
            get
            {
                // LoadedFromServer is set before AddRange, so even an empty listing is not fetched
                // again. If GetList throws, the flag stays false and the next read retries.
                if (!_items.LoadedFromServer)
                {
                    //  Get the list of file and folder items from the WebDAV account.
                    CloudStorageItemCollection<WebDavItem> list = ((WebDav)CloudBase).GetList(Root);

                    _items.LoadedFromServer = true;
                    _items.AddRange(list);

                    //  Set the child items Parent value to this.
                    _items.Parent = this;

                    //  Set the internal items object to be the current items collection.
                    InternalItems = _items;
                }

                return _items;
            }
        }

        protected override ICloudStorageItemCollection InternalItems
        {
            get
            {
                // The getter goes through Items, so any base-class access to the internal items
                // triggers the first load.
                return Items;
            }
        }
    }
}
