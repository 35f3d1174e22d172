/*
 * Root folder whose item collection is filled on first access by calling SkyDrive.GetList with the
 * root string. The collection is linked back to this folder so children can build their parent URL
 * from Root.
 */
using QuariBex.Base;

namespace QuariBex.SkyDrive
{
	public class SkyDriveRootFolder : CloudStorageRootFolder
	{
		private readonly SkyDriveItemCollection _items;

		public SkyDriveRootFolder(string strRoot)
		{
			Root = strRoot;
			_items = new SkyDriveItemCollection();
			// Hands the same collection to the base class through the InternalItems setter.
			InternalItems = _items;
		}

		public SkyDriveItemCollection Items
		{
			get
			{
				if (!_items.LoadedFromServer)
				{
					// GetList runs before the flag is set, so a failing fetch leaves it false and
					// the next read fetches again.
					CloudStorageItemCollection<SkyDriveItem> items = ((SkyDrive)CloudBase).GetList(Root);
					_items.LoadedFromServer = true;
					_items.AddRange(items);
					_items.Parent = this;
				}

				return _items;
			}
		}

		/// <summary>
		/// Makes base-class access to the children go through Items, which triggers the first load.
		/// </summary>
		protected override ICloudStorageItemCollection InternalItems
		{
			get { return Items; }
		}
	}
}
