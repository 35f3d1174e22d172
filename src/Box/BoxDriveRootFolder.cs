/*
 * A top-level folder identified by a Root string. Its children are listed from the owning BoxDrive
 * the first time Items is read, and InternalItems returns Items so that access through the base
 * class triggers the same load.
 */
using System.Collections.Generic;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.Box
{
	public class BoxDriveRootFolder : CloudStorageRootFolder
	{
		private BoxDriveItemCollection _items;

		public BoxDriveRootFolder(string strRoot)
		{
			Root = strRoot;
			_items = new BoxDriveItemCollection();
			InternalItems = _items;
		}

		public BoxDriveItemCollection Items
		{
			get
			{
				// The flag is set only after GetList returns, so a failed fetch is tried again on
				// the next read.
				if (!_items.LoadedFromServer)
				{
					CloudStorageItemCollection<BoxDriveItem> items = ((BoxDrive)CloudBase).GetList(Root);
					_items.LoadedFromServer = true;
					_items.AddRange(items);
					_items.Parent = this;
					InternalItems = _items;
				}
				return _items;
			}
		}

		protected override ICloudStorageItemCollection InternalItems
		{
			get
			{
				return Items;
			}
		}
	}
}
