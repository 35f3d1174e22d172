/*
 * Represents one top-level folder named by an ID such as "root". Its item collection is created
 * empty and registered with the base class, then filled from the server on the first read of
 * Items.
 */
using System.Collections.Generic;

using QuariBex.Base;

namespace QuariBex.OneDrive
{
    public class OneDriveRootFolder : CloudStorageRootFolder
    {
        #region FIELD(S)

        private OneDriveItemCollection _items = null;

        #endregion

        #region CONSTRUCTOR(S)

        public OneDriveRootFolder(string strRoot) : base()
        {
            Root = strRoot;

            _items = new OneDriveItemCollection();
            // The same collection object is handed to the base class, so both views share one
            // list.
            base.InternalItems = _items;
        }

        #endregion

        #region PROPERTY(IES)

        public OneDriveItemCollection Items
        {
            get
            {
                // LoadedFromServer is set before the items are added, so only the first read
                // fetches children; later reads return the cached list.
                if (!_items.LoadedFromServer)
                {
                    CloudStorageItemCollection<OneDriveItem> colItems = ((OneDrive)CloudBase).GetList(Root);
                    _items.LoadedFromServer = true;
                    _items.AddRange(colItems);
                    _items.Parent = this;
                }

                return _items;
            }
        }

        protected override ICloudStorageItemCollection InternalItems { get { return Items; } }
        #endregion

        #region METHOD(S)

        #endregion
    }
}
