using System.Collections;

namespace QuariBex.Base
{
    /// <summary>
    /// Collection for ICloudStorageRootFolder
    /// </summary>
    public interface ICloudStorageRootFolderCollection : IList
    {
        /// <summary>
        /// Typed indexer that hides the object indexer of IList.
        /// </summary>
        new ICloudStorageRootFolder this[int nIndex] { get; }
    }
}
