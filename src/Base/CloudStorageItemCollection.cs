using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace QuariBex.Base
{
    /// <inheritdoc cref="IQueryableCloudItems"/>
    public abstract class CloudStorageItemCollection<TItemType> : List<TItemType>, IQueryableCloudItems, IParent,
                                                                  ILoadedFromServer, ICloudStorageItemCollection
        where TItemType : CloudStorageItem
    {
        /// <summary>
        /// Holds the container this collection belongs to. It is only set through Parent, so every
        /// assignment also re-parents the items.
        /// </summary>
        object _parent;
        protected SupportedItemActions _supportedItemActions;

        /// <summary>
        /// Setting the parent through the interface goes through the Parent property, so every item
        /// in the list is pointed back at this collection.
        /// </summary>
        object IParent.Parent
        {
            get { return Parent; }
            set
            {
                Parent = value;
                SetParent();
            }
        }

        /// <summary>
        /// Indicates if an object is loaded from the server.
        /// If an unloaded object is resolved, then a Refresh() is done to retrieve it from the server.
        /// </summary>
        public virtual bool LoadedFromServer { get; set; }

        /// <summary>
        /// The interface indexers cast the incoming value to TItemType, so assigning an item of
        /// another type throws InvalidCastException.
        /// </summary>
        CloudStorageItem IQueryableCloudItems.this[int nIndex]
        {
            get { return this[nIndex]; }
            set { this[nIndex] = (TItemType)value; }
        }

        CloudStorageItem IQueryableCloudItems.this[string strName]
        {
            get { return this[strName]; }
            set { this[strName] = (TItemType)value; }
        }

        CloudStorageItem IQueryableCloudItems.InsertItem(string strName)
        {
            return InsertItem(strName);
        }

        /// <summary>
        /// Returns null for an unknown name, where DeleteItem(string) throws ItemNotFoundException.
        /// The item is only marked and stays in the list.
        /// </summary>
        CloudStorageItem IQueryableCloudItems.Delete(string strName)
        {
            CloudStorageItem itemToDelete = FindItemByName(strName);
            if (itemToDelete != null)
            {
                itemToDelete.ItemState = ItemState.DeletedInClient;
            }
            return itemToDelete;
        }

        CloudStorageItem IQueryableCloudItems.FindItemByName(string strName)
        {
            return FindItemByName(strName);
        }

        int IQueryableCloudItems.GetIndexByName(string strName)
        {
            return GetIndexByName(strName);
        }

        /// <summary>
        /// Find an item by name
        /// </summary>
        /// <param name="strName">the name to search</param>
        /// <returns>TItemType or null if not found</returns>
        public virtual CloudStorageItem FindItemByName(string strName)
        {
            // The match ignores case through ToLower and the first match wins. A null name or a
            // null entry never matches, so a null name returns null.
            foreach (TItemType item in this)
            {
                if (item != null && strName != null)
                {
                    if (item.Name.ToLower() == strName.ToLower())
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        ICloudStorageItem ICloudStorageItemCollection.this[int nIndex]
        {
            get { return this[nIndex]; }
            set { this[nIndex] = (TItemType)value; }
        }

        CloudStorageItem ICloudStorageItemCollection.this[string strName]
        {
            get { return this[strName]; }
            set { this[strName] = (TItemType)value; }
        }

        CloudStorageItem ICloudStorageItemCollection.AddItem(string strName)
        {
            return AddItem(strName);
        }

        CloudStorageItem ICloudStorageItemCollection.InsertItem()
        {
            return InsertItem();
        }

        CloudStorageItem ICloudStorageItemCollection.InsertItem(string strName)
        {
            return InsertItem(strName);
        }

        CloudStorageItem ICloudStorageItemCollection.InsertItem(CloudStorageItem itemToInsert)
        {
            return InsertItem((TItemType)itemToInsert);
        }

        CloudStorageItem ICloudStorageItemCollection.UpdateItem(int nIndex)
        {
            return UpdateItem(nIndex);
        }

        CloudStorageItem ICloudStorageItemCollection.UpdateItem(string strName)
        {
            return UpdateItem(strName);
        }

        CloudStorageItem ICloudStorageItemCollection.UpdateItem(CloudStorageItem itemToUpdate)
        {
            return UpdateItem((TItemType)itemToUpdate);
        }

        CloudStorageItem ICloudStorageItemCollection.DeleteItem(int nIndex)
        {
            return DeleteItem(nIndex);
        }

        CloudStorageItem ICloudStorageItemCollection.DeleteItem(string strName)
        {
            return DeleteItem(strName);
        }

        CloudStorageItem ICloudStorageItemCollection.DeleteItem(CloudStorageItem itemToDelete)
        {
            return DeleteItem((TItemType)itemToDelete);
        }

        CloudStorageItem ICloudStorageItemCollection.InsertFile(string strName, string strLocalPathName)
        {
            return InsertFile(strName, strLocalPathName);
        }

        CloudStorageItem ICloudStorageItemCollection.InsertFile(string strName, Stream stream)
        {
            return InsertFile(strName, stream);
        }

        CloudStorageItem ICloudStorageItemCollection.InsertDirectory(string strDirectory)
        {
            return InsertDirectory(strDirectory);
        }

        int ICloudStorageItemCollection.GetIndexByName(string strName)
        {
            return GetIndexByName(strName);
        }

        /// <summary>
        /// The indexer for getting or setting item in the collection object
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        /// <remarks>Throws an <see cref="ItemNotFoundException"/> if not found</remarks>
        public TItemType this[string strName]
        {
            // Throws ItemNotFoundException with the bare name as its message when no item matches.
            get
            {
                int nIndex = GetIndexByName(strName);
                if (-1 == nIndex)
                {
                    throw new ItemNotFoundException(strName);
                }
                return this[nIndex];
            }
            // Replaces the entry at the matching index. The new item's state and parent are left
            // as they are.
            protected internal set
            {
                int nIndex = GetIndexByName(strName);
                if (-1 == nIndex)
                {
                    throw new ItemNotFoundException(strName);
                }
                this[nIndex] = value;
            }
        }

        /// <summary>
        /// Add a new item without affecting the server
        /// </summary>
        /// <param name="strName">the name of the new item</param>
        /// <returns>the instance of the new item inserted into the collection</returns>
        public virtual TItemType AddItem(string strName)
        {
            // The item is only added to the list. Its state and parent are whatever GetNew gave
            // it, so nothing is sent for it.
            TItemType newItem = GetNew(strName);
            Add(newItem);
            return newItem;
        }

        /// <summary>
        /// Insert an item into the server
        /// </summary>
        /// <returns>The new inserted item</returns>
        public virtual TItemType InsertItem()
        {
            // TItemType must have a public constructor that takes the collection as its only
            // argument; otherwise Activator throws.
            var newItem =
                (TItemType)Activator.CreateInstance(typeof(TItemType), new object[] { this });
            return InsertItem(newItem);
        }

        /// <summary>
        /// Create an item
        /// </summary>
        /// <param name="strName">The name of the item</param>
        /// <returns>The item that was inserted</returns>
        public virtual TItemType InsertItem(string strName)
        {
            // The name is set after the item is already in the list and marked as inserted.
            TItemType item = InsertItem();
            item.Name = strName;
            return item;
        }

        /// <summary>
        /// Marks the given item as created.
        /// </summary>
        /// <param name="itemToInsert">The item to mark to be inserted</param>
        /// <returns>The item that is marked for insert</returns>
        /// <remarks><paramref name="itemToInsert"/> has to be of proper type.
        /// The call does not send the item to the server (unless 
        /// <see cref="CloudStorageItem.IsItemAlwaysUsingAPI"/> is true),
        /// instead marks it to be sent by <see cref="CloudBase.Post"/></remarks>
        /// 
        public virtual TItemType InsertItem(TItemType itemToInsert)
        {
            // There is no duplicate check, so an existing name, or the same instance, can be added
            // and marked twice.
            Add(itemToInsert);
            itemToInsert.ItemState = ItemState.InsertedInClient;
            itemToInsert.Parent = this;
            return itemToInsert;
        }

        /// <summary>
        /// Mark the specified item for update in the cloud
        /// </summary>
        /// <param name="strName">The name of the item in the collection to update</param>
        /// <returns>The marked item</returns>
        public virtual TItemType UpdateItem(string strName)
        {
            return UpdateItem(this[strName]);
        }

        /// <summary>
        /// Mark the specified item for update in the cloud
        /// </summary>
        /// <param name="nIndex">The index of the item in the collection to update</param>
        /// <returns>The marked item</returns>
        public virtual TItemType UpdateItem(int nIndex)
        {
            return UpdateItem(this[nIndex]);
        }

        /// <summary>
        /// Mark the specified item for update from the cloud unless 
        /// <see cref="CloudStorageItem.IsItemAlwaysUsingAPI"/> is true
        /// </summary>
        /// <param name="itemToUpdate">The item in the collection to update</param>
        /// <returns>The marked item</returns>
        /// <remarks>
        /// @warning <paramref name="itemToUpdate"/> items that are being sent to the server at the
        /// time of the call are ignored.
        /// </remarks>
        public virtual TItemType UpdateItem(TItemType itemToUpdate)
        {

            // An item still marked InsertedInClient stays so, since it does not exist on the
            // server yet. Membership in this collection is not checked.
            if (itemToUpdate.ItemState != ItemState.InsertedInClient)
                itemToUpdate.ItemState = ItemState.UpdatedInClient;
            return itemToUpdate;
        }

        /// <summary>
        /// Delete the specified item from the cloud
        /// </summary>
        /// <param name="strName">The name of the item to delete</param>
        /// <returns>The marked item</returns>
        /// <remarks>
        /// @warning <paramref name="strName"/> items that are being sent to the server at the
        /// time of the call are ignored.
        /// </remarks>
        public virtual TItemType DeleteItem(string strName)
        {
            return DeleteItem(this[strName]);
        }

        /// <summary>
        /// Delete the specified item from the cloud
        /// </summary>
        /// <param name="nIndex">The index of the item to delete</param>
        /// <returns>The marked item</returns>
        /// <remarks>
        /// @warning <paramref name="nIndex"/> items that are being sent to the server at the
        /// time of the call are ignored.
        /// </remarks>
        public virtual TItemType DeleteItem(int nIndex)
        {
            return DeleteItem(this[nIndex]);
        }

        /// <summary>
        /// Mark the specified item for deletion from the cloud
        /// </summary>
        /// <param name="itemToDelete">The item in the collection to delete</param>
        /// <returns>The marked item</returns>
        /// <remarks>
        /// @warning <paramref name="itemToDelete"/> items that are being sent to the server at the
        /// time of the call are ignored.
        /// </remarks>
        public virtual TItemType DeleteItem(TItemType itemToDelete)
        {
            // Only marks the item. It stays in the list and is still found by name until it is
            // sent.
            itemToDelete.ItemState = ItemState.DeletedInClient;
            return itemToDelete;
        }

        /// <summary>
        /// Insert a file into the server
        /// </summary>
        /// <param name="strName">The remote name (without folder) of the file</param>
        /// <param name="strLocalPathName">The local path of the file to upload</param>
        /// <returns>The item that was inserted</returns>
        public TItemType InsertFile(string strName, string strLocalPathName)
        {
            // Only the local path is stored; no file is opened here, so a missing file is not
            // noticed at this point. ItemType is left as GetNew set it.
            CheckReadOnly(SupportedItemActions.AddFile);
            TItemType item = GetNew(strName);
            item.LocalFileName = strLocalPathName;
            item.ItemState = ItemState.InsertedInClient;
            item.Parent = this;
            Add(item);
            return item;
        }

        /// <summary>
        /// Creates a new item with the specified name from a stream, marks it for insertion into the cloud and inserts it to the collection
        /// </summary>
        /// <param name="strName">The name for the new item</param>
        /// <param name="stream">The stream to write to the server with the output of <see cref="CloudStorageItem.ContentStream"/></param>
        /// <returns>The created item</returns>
        public virtual TItemType InsertFile(string strName, Stream stream)
        {
            // The check runs before anything is created, so a rejected call leaves the collection
            // unchanged.
            CheckReadOnly(SupportedItemActions.AddFile);
            TItemType item = GetNew(strName);
            item.Name = strName;
            item.ItemType = ItemType.File;

            // The stream is stored, not read, so it must stay open and readable until the item is
            // posted.
            item.ContentStream = stream;
            item.ItemState = ItemState.InsertedInClient;
            item.Parent = this;
            Add(item);
            return item;
        }

        /// <summary>
        /// Marks a new item with the specified name to be created in the cloud and inserts it to the collection
        /// </summary>
        /// <param name="strDirectory">The name (not path) of the new directory</param>
        /// <returns>The created item</returns>
        public virtual TItemType InsertDirectory(string strDirectory)
        {
            // Folders require the AddFolder flag, files the AddFile flag.
            CheckReadOnly(SupportedItemActions.AddFolder);
            TItemType item = GetNew(strDirectory);
            item.Name = strDirectory;
            item.ItemType = ItemType.Folder;
            item.ItemState = ItemState.InsertedInClient;
            // A folder carries no size, so Size is cleared rather than left at GetNew's value.
            item.Size = null;
            Add(item);
            return item;
        }

        /// <summary>
        /// Refresh the items information from the server: a folder item drops its items, and a
        /// root folder's list is emptied to be fetched again on the next read.
        /// </summary>
        public virtual void Refresh()
        {
            if (Parent is CloudStorageItem)
            {
                ((CloudStorageItem)Parent).Cleanup();
                return;
            }
            Clear();
            LoadedFromServer = false;
        }

        /// <summary>
        /// Find out if an item exists in the collection
        /// </summary>
        /// <param name="strName"></param>
        /// <returns><see langword="true"/> if item exists otherwise <see langword="false"/></returns>
        /// <remarks>Does not affect the server - items in cache only</remarks>
        public bool Exists(string strName)
        {
            // A null or empty name always gives false.
            return (-1 != GetIndexByName(strName));
        }

        /// <summary>
        /// Ignores case and returns the first match. Returns -1 for a null or empty name or when
        /// nothing matches.
        /// </summary>
        private int GetIndexByName(string strName)
        {
            if (!string.IsNullOrEmpty(strName))
            {
                for (int nIndex = 0; nIndex < Count; nIndex++)
                {
                    if (strName.ToLower() == this[nIndex].Name.ToLower())
                    {
                        return nIndex;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches up through the parent chain for a cloud and returns it.
        /// </summary>
        /// <value></value>
        public CloudBase CloudBase
        {
            get
            {
                // Every object on the chain must implement IParent, or the cast throws. The chain
                // must end in null or a CloudBase, otherwise the loop never ends. Returns null
                // when no CloudBase is found.
                object parentToReturn = Parent;
                while (parentToReturn != null)
                {
                    if (parentToReturn is CloudBase)
                    {
                        return (CloudBase)parentToReturn;
                    }
                    parentToReturn = ((IParent)parentToReturn).Parent;
                }
                return null;
            }
        }


        /// <summary>
        /// The container that holds this <see cref="CloudStorageItemCollection{TItemType}"/> instance
        /// </summary>
        protected internal object Parent
        {
            get { return _parent; }
            set
            {
                // Every assignment re-parents all current items; items added later are not
                // affected.
                _parent = value;
                SetParent();
            }
        }

        /// <summary>
        /// The actions that the cloud storage provider supports
        /// </summary>
        protected SupportedItemActions SupportedItemActions
        {
            get { return _supportedItemActions; }
            set { _supportedItemActions = value; }
        }

        /// <summary>
        /// Initiate a post process
        /// </summary>
        public void Post()
        {
            // Takes a snapshot with ToList so that an item's Post can add to or remove from this
            // collection without breaking the loop. Items that are not ISynchronizableItem are
            // skipped.
            foreach (ISynchronizableItem item in this.OfType<ISynchronizableItem>().ToList())
            {
                item.Post();
            }
        }

        /// <summary>
        /// Sets the parent of all objects in the collection to be "<see langword="this"/>"
        /// </summary>
        protected virtual void SetParent()
        {
            // Every entry must be non-null and implement IParent, or this throws.
            foreach (var item in this)
            {
                ((IParent)item).Parent = this;
            }
        }

        /// <summary>
        /// Construct a new collection
        /// </summary>
        protected CloudStorageItemCollection()
        {
        }

        /// <summary>
        /// Construct a new collection with the specified parent
        /// </summary>
        /// <param name="parent">The parent (Cloud, RootFolder, ItemCollection) of the collection</param>
        /// <remarks>Each cloud may have its own internal set of methods for <paramref name="parent"/></remarks>
        protected CloudStorageItemCollection(object parent)
        {
            // The list is still empty here, so this only stores the parent.
            Parent = parent;
        }

        /// <summary>
        /// Create a new item of type <typeparamref name="TItemType"/> and set its name and parent
        /// </summary>
        /// <param name="strName">Item name</param>
        /// <returns>New item bound to this collection with the specified name</returns>
        public abstract TItemType GetNew(string strName);

        /// <summary>
        /// Check if a specified action is supported
        /// </summary>
        /// <param name="itemAction">The action to check</param>
        /// <remarks>
        /// Throws a <see cref="NotSupportedException"/> if the action is not supported
        /// </remarks>
        protected void CheckReadOnly(SupportedItemActions itemAction)
        {
            // This is a flags test. With a combined argument it passes if any one of its flags is
            // supported, and an action with no bits set always throws.
            if ((SupportedItemActions & itemAction) == 0)
            {
                throw new NotSupportedException("Not supported actions " + itemAction);
            }
        }
    }
}
