/*
 * An indexed list of storage items, with lookup by name and helpers that insert, update or delete
 * an item and return a CloudStorageItem.
 */
using System.Collections;
using System.IO;
using QuariBex.Common;

namespace QuariBex.Base
{
    /// <summary>
    /// Collection for ICloudStorageItem
    /// </summary>
    public interface ICloudStorageItemCollection : IList
    {
        /// <summary>
        /// The int indexer gives the interface type; the name indexer gives the concrete
        /// CloudStorageItem.
        /// </summary>
        ICloudStorageItem this[int nItem] { get; set; }
        CloudStorageItem this[string strName] { get; set; }
        CloudStorageItem AddItem(string strName);
        CloudStorageItem InsertItem();
        CloudStorageItem InsertItem(string strName);
        CloudStorageItem InsertItem(CloudStorageItem itemToInsert);
        CloudStorageItem UpdateItem(string strName);
        CloudStorageItem UpdateItem(int nIndex);
        CloudStorageItem UpdateItem(CloudStorageItem itemToUpdate);
        CloudStorageItem DeleteItem(string strName);
        CloudStorageItem DeleteItem(int nIndex);
        CloudStorageItem DeleteItem(CloudStorageItem itemToDelete);
        CloudStorageItem InsertFile(string strName, Stream stream);
        CloudStorageItem InsertFile(string strName, string strLocalPathName);
        CloudStorageItem InsertDirectory(string strDirectory);
        void Refresh();

        /// <summary>
        /// Exists and GetIndexByName look items up by name without going through the indexer.
        /// </summary>
        bool Exists(string strName);

        int GetIndexByName(string strName);
    }
}
