/*
 * Collection of Dropbox items that declares add, remove and update of both files and folders as
 * supported actions. It creates new named items owned by itself and can rebuild its contents from
 * a metadata collection.
 */
using QuariBex.Base;

namespace QuariBex.Dropbox
{
    public class DropboxItemCollection : CloudStorageItemCollection<DropboxItem>
    {

        public DropboxItemCollection()
        {
            SupportedItemActions =
                SupportedItemActions.AddFolder |
                SupportedItemActions.RemoveFolder |
                SupportedItemActions.UpdateFolder |
                SupportedItemActions.AddFile |
                SupportedItemActions.RemoveFile |
                SupportedItemActions.UpdateFile;
        }

        public override DropboxItem GetNew(string strName)
        {
            return new DropboxItem(this) { Name = strName };
        }

        public void LoadFromMetaData(MetaDataCollection metaDataCollection)
        {
            // Clearing first makes a reload replace the contents rather than append to them; each
            // record then becomes one item parented to this collection, and the loaded flag is set
            // last.
            Clear();

            foreach (var metaData in metaDataCollection)
            {
                var dropboxItem = new DropboxItem(this);
                dropboxItem.LoadFromMetaData(metaData);

                Add(dropboxItem);
            }

            LoadedFromServer = true;
        }
    }
}
