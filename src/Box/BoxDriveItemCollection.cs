/*
 * Holds the BoxDriveItem children of a root folder or folder item and builds them, either empty by
 * name or from server metadata. Each item is created with this collection as its parent, which
 * BoxDriveItem.ParentID depends on to find the owning folder.
 */
using QuariBex.Base;

namespace QuariBex.Box
{
    public class BoxDriveItemCollection : CloudStorageItemCollection<BoxDriveItem>
    {
        public BoxDriveItemCollection()
        {
            // Allows adding, removing and updating both folders and files.
            SupportedItemActions = SupportedItemActions.AddFolder |
                                    SupportedItemActions.RemoveFolder |
                                    SupportedItemActions.UpdateFolder |
                                    SupportedItemActions.AddFile |
                                    SupportedItemActions.RemoveFile |
                                    SupportedItemActions.UpdateFile;
        }

        public override BoxDriveItem GetNew(string strName)
        {
            // The new item is parented to this collection but not added to it, so the caller must
            // add it.
            BoxDriveItem item = new BoxDriveItem(this);
            item.Name = strName;
            return item;
        }

        public void LoadFromMetaData(MetaDataCollection metaDataCollection)
        {
            // Existing entries are dropped first, so the result holds one item per metadata entry,
            // in the same order. LoadedFromServer is set only after every item has been added.
            Clear();

            foreach (MetaData metaData in metaDataCollection)
            {
                BoxDriveItem item = new BoxDriveItem(this);
                item.LoadFromMetaData(metaData);
                Add(item);
            }
            LoadedFromServer = true;
        }
    }
}
