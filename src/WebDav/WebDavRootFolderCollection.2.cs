/*
 * Root folder list for a WebDAV session. Add with a path string builds a WebDavRootFolder for that
 * path, adds it to the list and returns it, so the caller can use the new root at once.
 */
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.WebDav
{
    public class WebDavRootFolderCollection : CloudStorageRootFolderCollection<WebDavRootFolder>
    {
        public WebDavRootFolderCollection(object parent) : base(parent)
        {
        }

        #region Public methods

        public override WebDavRootFolder Add(string strRoot)
        {
            var newRoot = new WebDavRootFolder(strRoot);
            Add(newRoot);
            return newRoot;
        }

        #endregion
    }
}
