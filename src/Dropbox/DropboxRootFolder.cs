/*
 * Root folder of a Dropbox store, holding the root path string and one item collection that is
 * filled from the server on first access.
 */
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.Dropbox
{
    public class DropboxRootFolder : CloudStorageRootFolder
    {

        private DropboxItemCollection _items;

        public DropboxRootFolder(string strRoot)
        {
            Root = strRoot;

            _items = new DropboxItemCollection();
            InternalItems = _items;
        }

        public DropboxItemCollection Items
        {
            get
            {
                // Once LoadedFromServer is set, later reads return the cached items without
                // another listing call, even if the listing came back empty.
                if (!_items.LoadedFromServer)
                {
                    var savedItems = ((Dropbox)CloudBase).GetList(Root);
                    _items.LoadedFromServer = true;
                    _items.AddRange(savedItems);
                    _items.Parent = this;

                    InternalItems = _items;
                }
                return _items;
            }
        }


        protected override ICloudStorageItemCollection InternalItems { get { return Items; } }
    }
}
