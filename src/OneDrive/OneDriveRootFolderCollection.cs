/*
 * Root folder collection whose Add builds a OneDriveRootFolder from a root string.
 */
using QuariBex.Base;

namespace QuariBex.OneDrive
{
	public class OneDriveRootFolderCollection : CloudStorageRootFolderCollection<OneDriveRootFolder>
	{
		public OneDriveRootFolderCollection(object parent) : base(parent)
		{	
		}

		/// <summary>
		/// Creates the folder, adds it through the base Add and returns it.
		/// </summary>
		public override OneDriveRootFolder Add(string strRoot)
		{
			var root = new OneDriveRootFolder(strRoot);
			Add(root);
			return root;
		}
	}
}
