/*
 * A root folder identified by its Root string. Its items are fetched with GetList(Root) on the
 * first read and then reused while LoadedFromServer stays set. InternalItems goes through Items,
 * so reading it also triggers that fetch.
 */
using System.Collections.Generic;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.GoogleDrive
{
	public class GoogleDriveRootFolder : CloudStorageRootFolder
	{
		private GoogleDriveItemCollection _items;

		public GoogleDriveRootFolder(string strRoot)
		{
			Root = strRoot;
			_items = new GoogleDriveItemCollection();
			InternalItems = _items;
		}

		public GoogleDriveItemCollection Items
		{
			get
			{
				if (!_items.LoadedFromServer)
				{
					CloudStorageItemCollection<GoogleDriveItem> items = ((GoogleDrive)CloudBase).GetList(Root);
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
