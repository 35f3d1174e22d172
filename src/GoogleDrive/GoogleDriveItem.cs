/*
 * Represents a Drive item backed by a MetaData object. Name, description and item type read and
 * write straight through that object, while size and the two dates are taken from it on first read
 * and cached in the base class. A folder's contents are fetched from GoogleDrive by the folder's
 * ID the first time Items is read. LoadFromMetaData calls ResetAttributes before swapping in new
 * metadata.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.GoogleDrive
{
	public class GoogleDriveItem : CloudOAuthStorageItem<GoogleDriveItem>
	{
		private MetaData _metaData;

		public GoogleDriveItem(object parent) : base(parent)
		{
		}

		public override string Folder
		{
			get
			{
				// Prefixes the base folder path with a slash.
				return "/" + base.Folder;
			}
		}
		public override string FullPath
		{
			get
			{
				return "/" + base.FullPath;
			}
		}

		public string ParentID
		{
			get
			{
				// The ID comes from whoever owns the containing collection: a root folder gives
				// its Root string, and a folder item gives its Drive ID. Any other owner throws
				// NotSavedException.
				if (((GoogleDriveItemCollection)Parent).Parent is GoogleDriveRootFolder)
				{
					return ((GoogleDriveRootFolder)((GoogleDriveItemCollection)Parent).Parent).Root;
				}
				if (((GoogleDriveItemCollection)Parent).Parent is GoogleDriveItem)
				{
					return ((GoogleDriveItem)((GoogleDriveItemCollection)Parent).Parent).MetaData.ID;
				}
				throw new NotSavedException();
			}
		}

		public GoogleDriveItemCollection Items
		{
			get
			{
				if (ItemType != ItemType.Folder)
				{
					throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");
				}

				if (base.Items == null)
				{
					// The collection is assigned after the fetch, so a read after a failed GetList
					// fetches again.
					CloudStorageItemCollection<GoogleDriveItem> items = ((GoogleDrive)CloudBase).GetList(MetaData.ID);
					base.Items = new GoogleDriveItemCollection();
					base.Items.AddRange(items);
					base.Items.Parent = this;
				}
				return (GoogleDriveItemCollection)base.Items;
			}
		}


		public MetaData MetaData
		{
			get
			{
				// Creates an empty MetaData on first access, so reads and writes on a new item
				// never meet null.
				_metaData = _metaData ?? new MetaData();
				return _metaData;
			}
			set
			{
				_metaData = value;
			}
		}

		public override string Name
		{
			get
			{
				return MetaData.Title;
			}
			set
			{
				MetaData.Title = value;
			}
		}

		public override string Description
		{
			get
			{
				return MetaData.Description;
			}
			set
			{
				MetaData.Description = value;
			}
		}

		public override ItemType ItemType
		{
			get
			{
				return MetaData.ItemType;
			}

			set
			{
				MetaData.ItemType = value;
			}
		}

		public override long? Size
		{
			get
			{
				// Caches the metadata size on the first read, using 0 when fileSize is absent.
				// After that, the cached value is returned even if MetaData changes.
				if (!base.Size.HasValue)
				{
					base.Size = MetaData.Size.GetValueOrDefault();
				}
				return base.Size;
			}
			set
			{
				base.Size = value;
			}
		}

		public override DateTime? CreationDateTime
		{
			get
			{
				if (!base.CreationDateTime.HasValue)
				{
					// Parses the ISO 8601 created-date string only while no creation time is
					// cached.
					base.CreationDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.CreatedDate);
				}
				return base.CreationDateTime;
			}
			set
			{
				base.CreationDateTime = value;
			}
		}

		public override DateTime? LastModifiedDateTime
		{
			get
			{
				if (!base.LastModifiedDateTime.HasValue)
				{
					base.LastModifiedDateTime = DateTimeHelpers.Iso8601ToDateTime(MetaData.ModifiedDate);
				}
				return base.LastModifiedDateTime;
			}
			set
			{
				base.LastModifiedDateTime = value;
			}
		}

		protected override Object ItemsObject
		{
			get
			{
				return Items;
			}
		}

		
		public void LoadFromMetaData(MetaData metaData)
		{
			// Null metadata throws ArgumentNullException before any state changes.
			if (metaData == null)
			{
				throw new ArgumentNullException("metaData");
			}

			this.ResetAttributes();

			MetaData = metaData;
		}

	}
}
