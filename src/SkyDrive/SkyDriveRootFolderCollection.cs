/*
 * Root folder collection whose Add builds a SkyDriveRootFolder from a root string.
 */
using QuariBex.Base;

namespace QuariBex.SkyDrive
{
	public class SkyDriveRootFolderCollection : CloudStorageRootFolderCollection<SkyDriveRootFolder>
	{
		public SkyDriveRootFolderCollection(object parent) : base(parent)
		{	
		}

		/// <summary>
		/// Creates the folder, adds it through the base Add and returns it.
		/// </summary>
		public override SkyDriveRootFolder Add(string strRoot)
		{
			var root = new SkyDriveRootFolder(strRoot);
			Add(root);
			return root;
		}
	}
}
