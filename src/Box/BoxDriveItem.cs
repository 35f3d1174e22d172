/*
 * Represents one file or folder in the remote drive. It is backed by a MetaData record that holds
 * the service's fields, and Name, Description and ItemType read and write straight through to that
 * record. Size and the two timestamps are worked out from the metadata on first read and then
 * cached in the base class. A folder's children are fetched from the owning BoxDrive, keyed by
 * this item's ID, the first time Items is read. ParentID reaches through the containing collection
 * to the root folder or parent item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuariBex.Base;
using QuariBex.Common;

namespace QuariBex.Box
{
	public class BoxDriveItem : CloudOAuthStorageItem<BoxDriveItem>
	{
		/// <summary>
		/// Created on first read of MetaData, so the properties that delegate to it never see a
		/// null record.
		/// </summary>
		private MetaData _metaData;

		public BoxDriveItem(object parent) : base(parent)
		{
		}

		public override string Folder
		{
			get
			{
				// Puts a leading slash in front of the base folder path; FullPath below does the
				// same.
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
				// Parent must be a BoxDriveItemCollection, and that collection's owner decides the
				// ID: a root folder gives its Root string, a folder item gives its metadata ID,
				// and any other owner, including none, throws NotSavedException.
				if (((BoxDriveItemCollection)Parent).Parent is BoxDriveRootFolder)
				{
					return ((BoxDriveRootFolder)((BoxDriveItemCollection)Parent).Parent).Root;
				}
				if (((BoxDriveItemCollection)Parent).Parent is BoxDriveItem)
				{
					return ((BoxDriveItem)((BoxDriveItemCollection)Parent).Parent).MetaData.ID;
				}
				throw new NotSavedException();
			}
		}

		public BoxDriveItemCollection Items
		{
			get
			{
				// Only folders have children, and MetaData.ItemType decides this by parsing the
				// type text.
				if (ItemType != ItemType.Folder)
				{
					throw new NotSupportedException("Cannot browse items in a file, item must be a folder.");
				}

				if (base.Items == null)
				{
					// The collection is assigned after the fetch, so a read after a failed GetList
					// fetches again.
					CloudStorageItemCollection<BoxDriveItem> items = ((BoxDrive)CloudBase).GetList(MetaData.ID);
					base.Items = new BoxDriveItemCollection();
					base.Items.AddRange(items);
					// The collection's Parent is set to this item so that each child resolves its
					// ParentID to this item's metadata ID.
					base.Items.Parent = this;
				}
				return (BoxDriveItemCollection)base.Items;
			}
		}


		public MetaData MetaData
		{
			get
			{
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
				return MetaData.Name;
			}
			set
			{
				MetaData.Name = value;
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
				// A missing size is cached as 0, so this getter returns 0 rather than null.
				// Assigning null makes the next read work the value out from MetaData again.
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
					// Uses content_created_at and falls back to created_at when that is null or
					// empty; DateTimeHelpers parses the chosen ISO 8601 text.
					base.CreationDateTime = DateTimeHelpers.Iso8601ToDateTime(!String.IsNullOrEmpty(MetaData.ContentCreatedAt) ? MetaData.ContentCreatedAt : MetaData.CreatedAt);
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
					// Same fallback as CreationDateTime, from content_modified_at to modified_at.
					base.LastModifiedDateTime = DateTimeHelpers.Iso8601ToDateTime(!String.IsNullOrEmpty(MetaData.ContentModifiedAt) ? MetaData.ContentModifiedAt : MetaData.ModifiedAt);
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
				// Hands the base class the lazily loading Items, so reaching children through the
				// base fetches them the same way.
				return Items;
			}
		}

		
		public void LoadFromMetaData(MetaData metaData)
		{
			if (metaData == null)
			{
				throw new ArgumentNullException("metaData");
			}

			// ResetAttributes runs before the new record is assigned, and a null argument is
			// rejected before either step happens.
			this.ResetAttributes();

			MetaData = metaData;
		}

	}
}
