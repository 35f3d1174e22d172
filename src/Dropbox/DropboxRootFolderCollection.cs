/*
 * Dropbox-specific root folder collection whose string Add builds a DropboxRootFolder from the
 * path and stores it through the inherited Add overload.
 */
using QuariBex.Base;

namespace QuariBex.Dropbox {
	/// <summary>
	/// CloudStorageRootFolderを集めたコレクションクラス
	/// </summary>
	public class DropboxRootFolderCollection : CloudStorageRootFolderCollection<DropboxRootFolder> {
		/// <summary>
		/// （ＧＵＩから呼ばれる時にコンストラクタを明示する必要があるので定義する）
		/// </summary>
		public DropboxRootFolderCollection(object parent) : base(parent) { }

		public override DropboxRootFolder Add(string strRoot) {
			DropboxRootFolder rootFolder = new DropboxRootFolder(strRoot);
			// The new folder is added to the collection before it is returned, so callers get an
			// object already held by the collection.
			Add(rootFolder);
			return rootFolder;
		}
	}
}
