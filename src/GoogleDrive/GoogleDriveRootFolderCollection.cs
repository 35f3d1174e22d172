/*
 * Its Add(string) creates a root folder for the given root ID, adds it to the collection and
 * returns it.
 */
using QuariBex.Base;

namespace QuariBex.GoogleDrive
{
    public class GoogleDriveRootFolderCollection : CloudStorageRootFolderCollection<GoogleDriveRootFolder>
    {
        public GoogleDriveRootFolderCollection(object parent):base(parent)
        {
        }

        public override GoogleDriveRootFolder Add(string strRoot)
        {
            GoogleDriveRootFolder rootFolder = new GoogleDriveRootFolder(strRoot);
            this.Add(rootFolder);
            return rootFolder;
        }

    }
}
