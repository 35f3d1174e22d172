/*
 * Top of an item tree below a CloudBase. It holds the item collection, points every item's parent
 * at itself whenever its own Parent is assigned, and pushes pending client-side changes to the
 * server in SyncToServer. Status is parsed into CloudStatus each time it is set, as for items.
 */
namespace QuariBex.Base
{
    public  abstract class CloudStorageRootFolder : ISynchronizable, IParent, ICloudStorageRootFolder
    {
        private string _status;
        private CloudStatus _cloudStatus;

        protected ICloudStorageItemCollection _internalItems;

        #region IParent

        object IParent.Parent { get { return Parent; } set { Parent = value; } }

        #endregion


        #region ICloudStorageRootFolder

        ICloudStorageItemCollection ICloudStorageRootFolder.Items { get { return InternalItems; } set { InternalItems = value; } }

        #endregion


        public CloudBase CloudBase
        {
            get
            {
                object parent = Parent;
                while (parent != null)
                {
                    if (parent is CloudBase) return (CloudBase)parent;
                    parent = ((IParent)parent).Parent;
                }
                return null;
            }
        }


        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                _cloudStatus = CloudBase.SeparateStatus(value);
            }
        }

        private object _parent;
        /// <summary>
        /// Assigning Parent re-parents the items already present. The InternalItems setter does
        /// not, so items assigned after Parent keep their previous parent until Parent is set
        /// again.
        /// </summary>
        protected object Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                SetParent();
            }
        }


        protected virtual ICloudStorageItemCollection InternalItems
        {
            get { return _internalItems; }
            set
            {
                _internalItems = value;
            }
        }

        protected void SetParent()
        {
            if (_internalItems != null)
            {
                // Every element must implement IParent, or the cast throws.
                foreach (object item in _internalItems)
                {
                    ((IParent)item).Parent = this;
                }
            }
        }


        public string Root
        {
            get;
            set;
        }


        /// <summary>
        /// Posts each item's pending change in collection order, over a snapshot, since a deleted
        /// item's Post removes it from the list. Every item must be a CloudStorageItem, or the cast
        /// throws.
        /// </summary>
        public virtual void SyncToServer()
        {
            foreach (object item in new System.Collections.ArrayList(InternalItems))
            {
                ((CloudStorageItem)item).Post();
            }
        }
    }
}
