/*
 * Root folders of a drive. Add(string) creates a root folder for the given root string, appends it
 * and returns it.
 */
using QuariBex.Base;

namespace QuariBex.Box
{
    public class BoxDriveRootFolderCollection : CloudStorageRootFolderCollection<BoxDriveRootFolder>
    {
        public BoxDriveRootFolderCollection(object parent):base(parent)
        {
        }

        public override BoxDriveRootFolder Add(string strRoot)
        {
            BoxDriveRootFolder rootFolder = new BoxDriveRootFolder(strRoot);
            this.Add(rootFolder);
            return rootFolder;
        }

    }
}
