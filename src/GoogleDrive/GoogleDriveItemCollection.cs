/*
 * A collection of Drive items that allows adding, removing and updating both files and folders.
 * GetNew makes an unsaved item that has a name but no ID. LoadFromMetaData replaces the contents
 * with one item per metadata record and marks the collection as loaded from the server.
 */
using QuariBex.Base;

namespace QuariBex.GoogleDrive
{
    public class GoogleDriveItemCollection : CloudStorageItemCollection<GoogleDriveItem>
    {
        public GoogleDriveItemCollection()
        {
            SupportedItemActions = SupportedItemActions.AddFolder |
                                    SupportedItemActions.RemoveFolder |
                                    SupportedItemActions.UpdateFolder |
                                    SupportedItemActions.AddFile |
                                    SupportedItemActions.RemoveFile |
                                    SupportedItemActions.UpdateFile;
        }

        public override GoogleDriveItem GetNew(string strName)
        {
            // The new item's parent is this collection, which ParentID later walks through.
            GoogleDriveItem item = new GoogleDriveItem(this);
            item.Name = strName;
            return item;
        }

        public void LoadFromMetaData(MetaDataCollection metaDataCollection)
        {
            // Clearing first means a reload replaces the entries instead of duplicating them.
            Clear();

            foreach (MetaData metaData in metaDataCollection)
            {
                GoogleDriveItem item = new GoogleDriveItem(this);
                item.LoadFromMetaData(metaData);
                Add(item);
            }
            LoadedFromServer = true;
        }
    }
}
