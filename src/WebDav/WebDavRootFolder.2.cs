/*
 * Root of a WebDAV folder tree, identified by its path string. It owns one item collection that is
 * filled from the server the first time Items is read.
 */
using System.Collections.Generic;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.WebDav
{
    public class WebDavRootFolder : CloudStorageRootFolder
    {
        /// <summary>
        /// Created once in the constructor and reused for the root's lifetime. Loading only adds
        /// items to it.
        /// </summary>
        readonly WebDavItemCollection _items;

        public WebDavRootFolder(string strRoot)
        {
            Root = strRoot;
            _items = new WebDavItemCollection();
            InternalItems = _items;
        }

        #region public properties

        public WebDavItemCollection Items
        {
            get
            {
                // LoadedFromServer is the guard, so the server listing runs once per root rather
                // than on every read.
                if (!_items.LoadedFromServer)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    CloudStorageItemCollection<WebDavItem> itemCollection = ((WebDav)CloudBase).GetList(Root);
                    _items.LoadedFromServer = true;
                    _items.AddRange(itemCollection);
                    // The loaded collection's Parent is set to this root.
                    _items.Parent = this;
                    InternalItems = _items;
                }

                return _items;
            }
        }

        #endregion

        #region ICloudStorageRootFolder

        /// <summary>
        /// Base-class access goes through Items, so generic callers also trigger the lazy load.
        /// </summary>
        protected override ICloudStorageItemCollection InternalItems
        {
            get
            {
                return Items;
            }
        }

        #endregion
    }
}
