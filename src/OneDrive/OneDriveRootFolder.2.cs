/*
 * Top-level folder identified by a root ID; its item collection is filled from the server on first
 * access.
 */
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    public class OneDriveRootFolder : CloudStorageRootFolder
    {

        #region members
		private OneDriveItemCollection _items;

        public OneDriveRootFolder(string strRoot)
        {
            Root = strRoot;
            _items = new OneDriveItemCollection();
            InternalItems = _items;
        }

        public OneDriveItemCollection Items
        {
            get 
            {
                // The items are fetched by the root ID, and LoadedFromServer is set before they
                // are added, so later reads return the same collection without a request.
                if (!_items.LoadedFromServer)
                {
                    var tmpItems = ((OneDrive)CloudBase).GetList(this.Root);
                    _items.LoadedFromServer = true;
                    _items.AddRange(tmpItems);
                    _items.Parent = this;
                }
                
                return _items;
            }
        }

        protected override ICloudStorageItemCollection InternalItems
        {
            get { return Items; }
        }

        #endregion
    }
}
