/*
 * Presents a SkyDrive record as a generic storage item. Name and Description read and write a
 * MetaData record that is created on demand. Size and the dates are taken from that record on
 * first read and then cached in the base class. Paths get the root folder's Root as a prefix, and
 * a folder's children are fetched through SkyDrive.GetList by the record's ID on first access.
 */
using System;
using QuariBex.Common;
using QuariBex.Base;

namespace QuariBex.SkyDrive
{
	public class SkyDriveItem : CloudOAuthStorageItem<SkyDriveItem>
	{
		/// <summary>
		/// Backing store for MetaData; it stays null until first read or until it is assigned.
		/// </summary>
		private MetaData _metaData;

		public SkyDriveItem(object parent) : base(parent)
		{
		}

		public override string Folder
		{
			get
			{
				// Prefixes the root, e.g. Root "r1" and base folder "a/b" give "r1/a/b"; an empty
				// base folder gives "r1/".
				return (Root.Root + "/" + base.Folder);
			}
		}	

	public override string FullPath
	{
		get
		{
			return (Root.Root + "/" + base.FullPath);
		}
	}

		/// <summary>
		/// Assumes Parent is a SkyDriveItemCollection, since the cast throws otherwise. If that
		/// collection belongs to a root folder, the URL ends in the root string; otherwise it ends
		/// in the parent item's MetaData.ID.
		/// </summary>
		public string ParentFolderUrl
		{
			get
			{
				if (((SkyDriveItemCollection)Parent).Parent is SkyDriveRootFolder)
					return SkyDrive.ApiBase + "/" + ((SkyDriveRootFolder)((SkyDriveItemCollection)Parent).Parent).Root;

				return SkyDrive.ApiBase + "/" + ((SkyDriveItem)((SkyDriveItemCollection)Parent).Parent).MetaData.ID;
			}
		}

		public new SkyDriveItemCollection Items
		{
			get
			{
				// Only folders can list children, so a file throws here before any fetch runs.
				if (ItemType != ItemType.Folder)
					throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");

				if (base.Items == null)
				{
					// Fills the cache on first access only. Because base.Items is set after
					// GetList runs, a failing GetList leaves it unset and a later read fetches
					// again.
					CloudStorageItemCollection<SkyDriveItem> items = ((SkyDrive)CloudBase).GetList(this.MetaData.ID);
					base.Items = new SkyDriveItemCollection();
					base.Items.AddRange(items);
					// Links the new collection back to this item, which ParentFolderUrl reads
					// through the collection's Parent.
					base.Items.Parent = this;
				}

				return (SkyDriveItemCollection)base.Items;
			}
		}

		/// <summary>
		/// Lazy creation means Name and Description never see a null record, even on a new item
		/// from GetNew.
		/// </summary>
		public MetaData MetaData
		{
			get { return _metaData ?? (_metaData = new MetaData()); }
			set { _metaData = value; }
		}

		public override string Name
		{
			get { return MetaData.Name; }
			set { MetaData.Name = value; }
		}

		public override string Description
		{
			get { return MetaData.Description; }
			set { MetaData.Description = value; }
		}

		public override long? Size
		{
			// The first read stores the value in base.Size, using 0 when the record has no size.
			// After that, later changes to MetaData.Size are not seen while base.Size is non-null.
			get { return base.Size ?? (base.Size = MetaData.Size ?? 0); }
			set { base.Size = value; }
		}

		public override DateTime? CreationDateTime
		{
			// Parsed from the record's created text on first read and cached in the base class,
			// like Size.
			get { return base.CreationDateTime ?? (base.CreationDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.CreatedDateTime)); }
			set { base.CreationDateTime = value; }
		}

		public override DateTime? LastModifiedDateTime
		{
			// Uses the record's UpdatedDateTime as the modified time and caches it in the same
			// way.
			get { return base.LastModifiedDateTime ?? (base.LastModifiedDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.UpdatedDateTime)); }
			set { base.LastModifiedDateTime = value; }
		}

		/// <summary>
		/// Lets base-class access to the children go through Items, so it gets the folder check and
		/// the lazy fetch.
		/// </summary>
		protected override object ItemsObject
		{
			get { return Items; }
		}

		public void LoadFromMetaData(MetaData metaData)
		{
			if (metaData == null)
				throw new ArgumentNullException("metaData");

			// Runs before the new record is attached, ahead of setting ItemType.
			ResetAttributes();

			MetaData = metaData;

			if (!string.IsNullOrEmpty(metaData.Type))
			{
				// Exact lowercase match only, so "folder" and "album" become folders. Any other
				// type, or an empty one, leaves ItemType as it is at this point.
				if (metaData.Type == "folder" || metaData.Type == "album")
					ItemType = ItemType.Folder;
			}
		}
	}
}
