/*
 * Collection of SkyDriveItem children that allows adding, removing and updating both files and
 * folders. It can be rebuilt from a MetaDataCollection, with each record becoming an item whose
 * parent is this collection.
 */
using QuariBex.Base;

namespace QuariBex.SkyDrive
{
	public class SkyDriveItemCollection : CloudStorageItemCollection<SkyDriveItem>
	{
		public SkyDriveItemCollection()
		{
			SupportedItemActions = SupportedItemActions.AddFolder | SupportedItemActions.RemoveFolder | SupportedItemActions.UpdateFolder |
			                SupportedItemActions.AddFile | SupportedItemActions.RemoveFile | SupportedItemActions.UpdateFile;

		}

		public override SkyDriveItem GetNew(string strName)
		{
			// The item's parent is this collection, and the name goes into its lazily created
			// MetaData.
			return new SkyDriveItem(this) { Name = strName };
		}

		public void LoadFromMetaData(MetaDataCollection metaDataCollection)
		{
			// Clearing first means a repeated load replaces the contents instead of adding
			// duplicates.
			Clear();

			foreach (var metaData in metaDataCollection)
			{
				var item = new SkyDriveItem(this);
				item.LoadFromMetaData(metaData);
				Add(item);
			}

			// Set only after every item loads; if an item throws midway, the flag keeps its
			// earlier value.
			LoadedFromServer = true;
		}
	}
}
