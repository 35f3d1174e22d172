/*
 * Collection of root folders that can create a root from a path string; WebDav.OpenInit uses it to
 * add the single root "/".
 */
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.WebDav
{
    /// <summary>
    /// Collection of <see cref="WebDavRootFolder"/>.
    /// </summary>
    public class WebDavRootFolderCollection : CloudStorageRootFolderCollection<WebDavRootFolder>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="WebDavRootFolderCollection"/> class.
        /// </summary>
        /// <param name="parent">The Parent of the item being created.</param>
        public WebDavRootFolderCollection(object parent) : base(parent) { }
        /// <summary>
        /// Adds a new <see cref="WebDavRootFolder"/> with the given name to the collection and returns it.
        /// </summary>
        /// <param name="strRoot">The name of the new root to add.</param>
        /// <returns>Returns a new <see cref="WebDavRootFolder"/> object.</returns>
        public override WebDavRootFolder Add(string strRoot)
        {
            // Creates the root folder, passes it to the inherited Add overload and returns the
            // same instance so the caller can use it directly.
            WebDavRootFolder rootFolder = new WebDavRootFolder(strRoot);

            Add(rootFolder);

            return rootFolder;
        }
    }
}
