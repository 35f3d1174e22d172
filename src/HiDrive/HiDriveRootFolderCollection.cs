using QuariBex.Base;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents a collection of root folders within the HiDrive API.
    /// 
    /// Revision:  1.2.4.5
    ///  - Created from HiDriveItemCollection from <see cref="HiDriveItemCollection"/>
    /// 
    /// </summary>
    public class HiDriveRootFolderCollection : CloudStorageRootFolderCollection<HiDriveRootFolder>
    {
        public HiDriveRootFolderCollection(object parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Adds an HiDriveRootFolder to the collection of HiDriveRootFolder objects.
        /// </summary>
        /// <param name="strRoot">Path of item relative to HiDrive API access.</param>
        /// <returns>A new HiDriveRootFolder.</returns>
        public override HiDriveRootFolder Add(string strRoot)
        {
            // No check for duplicate roots is made, so adding the same path twice gives two root
            // folders.
            HiDriveRootFolder rootFolder = 
                new HiDriveRootFolder(strRoot);

            this.Add(rootFolder);

            return rootFolder;
        }
    }
}
