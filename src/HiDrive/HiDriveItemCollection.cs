using System.Diagnostics.CodeAnalysis;

using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.HiDrive
{
    /// <summary>
    /// Represents a collection of HiDriveItem within the HiDrive API.
    /// 
    /// Revision:   1.2.4.5
    ///  - Created From DropBoxItemCollection
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1010:CollectionsShouldImplementGenericInterface")]
    public class HiDriveItemCollection : CloudStorageItemCollection<HiDriveItem>
    {
        /// <summary>
        /// Initializes a HiDriveItemCollection, this is the only constructor for HiDriveItemCollection.
        /// </summary>
        public HiDriveItemCollection()
            : base()
        {
            // Copy and move are not in this list, which matches HiDrive.Copy and HiDrive.Move
            // throwing.
            this.SupportedItemActions =
                  SupportedItemActions.AddFolder
                | SupportedItemActions.RemoveFolder
                | SupportedItemActions.UpdateFolder
                | SupportedItemActions.AddFile
                | SupportedItemActions.RemoveFile
                | SupportedItemActions.UpdateFile;
        }

        /// <summary>
        /// Returns a new HiDriveItem with the name strName.
        /// </summary>
        /// <param name="strName">Name to assign to the new HiDriveItem.</param>
        /// <returns>A new HiDriveItem of the name strName.</returns>
        public override HiDriveItem GetNew(string strName)
        {
            // The item is parented to this collection but is not added to it. The caller has to
            // add it.
            HiDriveItem item = new HiDriveItem(this);

            item.Name = strName;

            return item;
        }

        /// <summary>
        /// Loads our item list from an HiDrive metaDataCollection specified.
        /// </summary>
        /// <param name="metaDataCollection">MetaDataCollection to convert to HiDrive RESTful API items.</param>
        public void LoadFromMetaData(MetaDataCollection metaDataCollection)
        {
            // Existing items are discarded, so calling this again replaces the list rather than
            // adding to it.
            base.Clear();

            foreach (MetaData metaData in metaDataCollection)
            {
                HiDriveItem hdItem = new HiDriveItem(this);
                hdItem.LoadFromMetaData(metaData);

                this.Add(hdItem);
            }

            // This flag stops HiDriveRootFolder.Items from fetching the list again.
            this.LoadedFromServer = true;
        }
    }
}
