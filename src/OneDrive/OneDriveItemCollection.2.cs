/*
 * Holds OneDrive items under one parent and fills itself from a server listing, then flags itself
 * as loaded so root folders do not fetch again.
 */
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    public class OneDriveItemCollection : CloudStorageItemCollection<OneDriveItem>
    {
        #region constructor
        public OneDriveItemCollection()
        {
            this.SupportedItemActions = SupportedItemActions.AddFolder | SupportedItemActions.RemoveFolder | SupportedItemActions.UpdateFolder |
                                        SupportedItemActions.AddFile | SupportedItemActions.RemoveFile | SupportedItemActions.UpdateFile;
        }
        #endregion

        #region members
        public override OneDriveItem GetNew(string strName)
        {
            return new OneDriveItem(this) { Name = strName };
        }

        public void LoadFromMetaData(MetaDataCollection metaDataCollection)
        {
            // Clearing first makes a reload replace the old contents instead of appending to them.
            this.Clear();
            foreach (var m in metaDataCollection)
            {
                // Items are parented to this collection, which ParentID depends on.
                var i = new OneDriveItem(this);
                i.LoadFromMetaData(m);
                this.Add(i);
            }
            this.LoadedFromServer = true;
        }
        #endregion
    }
}
