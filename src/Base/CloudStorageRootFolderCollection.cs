using System;
using System.Collections.Generic;
namespace QuariBex.Base
{
    /// <include file="Docs/docs.xml" path="docs/class[@name='CloudStorageRootFolderCollection{TFolderType}']/membersignaturesonly/*"/>
    public abstract class CloudStorageRootFolderCollection<TFolderType> : List<TFolderType>, IParent,
                                                                      ISynchronizable, ICloudStorageRootFolderCollection
         where TFolderType: CloudStorageRootFolder
    {
        object _parent;
        /// <summary>
        /// Unlike the item collection, the interface setter re-parents the folders only once.
        /// </summary>
        object IParent.Parent
        {
            get { return Parent; }
            set { Parent = value; }
        }

        /// <summary>
        /// Construct a new collection with the specified parent
        /// </summary>
        /// <param name="parent">The parent of the collection</param>
        protected CloudStorageRootFolderCollection(object parent)
        {
            // The list is empty at this point, so only the parent is stored.
            Parent = parent;
        }

        /// <summary>
        /// Add a new root object <typeparamref name="TFolderType"/> with the given root name to the collection
        /// </summary>
        /// <param name="strRoot">The root name</param>
        /// <returns>The newly added object</returns>
        public abstract TFolderType Add(string strRoot);

        /// <summary>
        /// Synchronize the collection with the server
        /// Including synchronizing all the cloud roots
        /// </summary>
        public virtual void SyncToServer()
        {
            // Folders are synced in list order; an exception stops the folders after it.
            foreach (TFolderType folder in this)
            {
                folder.SyncToServer();
            }
        }

        ICloudStorageRootFolder ICloudStorageRootFolderCollection.this[int nIndex] { get { return this[nIndex]; } }

        /// <summary>
        /// index operator
        /// </summary>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public TFolderType this[int nIndex] 
        { 
            // No setter is exposed here, so on this type folders enter only through Add or Insert,
            // which set their parent.
            get { return base[nIndex]; } 
        }

        /// <summary>
        /// Get the cloud root properties of the specified root
        /// </summary>
        /// <param name="strRoot">The name of the root</param>
        /// <value>The <see cref="CloudStorageRootFolder"/> of the named root</value>
        public TFolderType this[string strRoot] 
        {
            get
            {
                // Reading an unknown root does not throw. It creates the root through the abstract
                // Add, so the collection grows.
                int nRootIndex = FindByRoot(strRoot);
                if (nRootIndex != -1)
                {
                    return this[nRootIndex];
                }
                return Add(strRoot);
            }
        }

        /// <summary>
        /// Searches up through the parent chain for a cloud and returns it.
        /// </summary>
        /// <value></value>
        public CloudBase CloudBase
        {
            get
            {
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
        /// Get or set the parent of this collection
        /// </summary>
        /// <value>The parent of the collection</value>
        public object Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                SetParent();
            }
        }

        /// <summary>
        /// Add a new root object <typeparamref name="TFolderType"/> to the collection
        /// </summary>
        /// <returns>The newly added object</returns>
        public TFolderType Add()
        {
            // Uses an empty root name. Repeated calls can create several such roots, and
            // FindByRoot("") returns the first.
            return Add("");
            
        }

        /// <summary>
        /// Add a new root object <typeparamref name="TFolderType"/> to the collection
        /// </summary>
        /// <param name="itemToAdd"></param>
        /// <remarks>All objects in the collection get their <see cref="CloudStorageRootFolder.Parent"/> property
        /// to be the <see langword="this"/> instance</remarks>
        public void Add(TFolderType itemToAdd)
        {
            // These Add and Insert methods hide List<T>.Add and List<T>.Insert rather than
            // override them. Calls made through a List<T> or IList reference therefore skip
            // setting the parent.
            base.Add(itemToAdd);
            ((IParent)itemToAdd).Parent = this;
        }

        /// <summary>
        /// Insert a new root object <typeparamref name="TFolderType"/> into the collection
        /// </summary>
        /// <param name="nIndex">The index to insert the object in</param>
        /// <param name="itemToInsert">The object to insert</param>
        /// <remarks>All objects in the collection get their <see cref="CloudStorageRootFolder.Parent"/> property
        /// to be the <see langword="this"/> instance</remarks>
        public void Insert(int nIndex, TFolderType itemToInsert)
        {
            base.Insert(nIndex, itemToInsert);
            ((IParent)itemToInsert).Parent = this;
        }

        /// <summary>
        /// Find a root object by it's <see cref="CloudStorageRootFolder.Root"/> member
        /// </summary>
        /// <param name="strRoot">The root name</param>
        /// <returns>
        /// The index of the item in the collection, or -1
        /// if the item is not found
        /// </returns>
        public int FindByRoot(string strRoot)
        {
            // strRoot and every Root must be non-null. The comparison ignores case and the first
            // match wins.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Root.ToLower() == strRoot.ToLower())
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Find out if the collection includes a root
        /// </summary>
        /// <param name="strRoot">The root name to search</param>
        /// <returns><see langword="true"/> if the root is found</returns>
        public bool ContainsRoot(string strRoot)
        {
            return FindByRoot(strRoot) != -1;
        }

        /// <summary>
        /// Sets the parent of all objects in the collection to the given parent
        /// </summary>
        protected virtual void SetParent()
        {
            // Every entry must be non-null and implement IParent.
            foreach (var item in this)
            {
                ((IParent)item).Parent = this;
            }
        }
    }
}
