/*
 * Holds the items of one folder and declares the add, remove and update actions it supports.
 * LoadFromMetaData replaces the whole contents with one item per metadata record and marks the
 * collection as loaded from the server.
 */
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    public class OneDriveItemCollection : CloudStorageItemCollection<OneDriveItem>
    {
        public OneDriveItemCollection()
        {
            SupportedItemActions = SupportedItemActions.AddFolder | SupportedItemActions.RemoveFolder |
                SupportedItemActions.UpdateFolder | SupportedItemActions.AddFile |
                SupportedItemActions.RemoveFile | SupportedItemActions.UpdateFile;
        }

        public override OneDriveItem GetNew(string strName)
        {
            // The new item is parented to this collection, so its ParentID resolves through this
            // collection's owner.
            return new OneDriveItem(this) { Name = strName };
        }

        public void LoadFromMetaData(MetaDataCollection metaDataCollection)
        {
            // Existing items are removed first, so repeated loads never duplicate entries.
            Clear();

            foreach (MetaData metaData in metaDataCollection)
            {
                OneDriveItem item = new OneDriveItem(this);
                item.LoadFromMetaData(metaData);
                Add(item);
            }

            LoadedFromServer = true;
        }
    }
}
