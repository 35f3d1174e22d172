using QuariBex.Common;

namespace QuariBex.Base
{
    /// <summary>
    /// Query for cloud items
    /// </summary>
    public interface IQueryableCloudItems
    {
        /// <summary>
        /// Lookup by position or by name over queried items.
        /// </summary>
        CloudStorageItem this[int nIndex] { get; set; }
        CloudStorageItem this[string strName] { get; set; }
        /// <summary>
        /// strName identifies the item to insert or delete.
        /// </summary>
        CloudStorageItem InsertItem(string strName);
        CloudStorageItem Delete(string strName);
        void Clear();
        CloudStorageItem FindItemByName(string strName);
        /// <summary>
        /// Gives the position of the item with this name.
        /// </summary>
        int GetIndexByName(string strName);
    }
}
