/*
 * Item base for credential-based providers. It adds a typed child collection and maps the item's
 * pending client-side change to the matching server call. Post chooses Upload, Update or Delete
 * from ItemState and records the server-side state only after that call returns, so a call that
 * throws leaves ItemState unchanged.
 */
using System;
using QuariBex.Authentication;

namespace QuariBex.Base
{
    public abstract class CloudCredentialStorageItem<TItemType> : CloudStorageItem 
                                                                  where TItemType : CloudCredentialStorageItem<TItemType>
    {
        public CloudCredentialStorageItem(object parent)
            : base(parent)
        {

        }

        public virtual CloudStorageItemCollection<TItemType> Items { get; set; }

        public override void Post()
        {
            switch (ItemState)
            {
                case ItemState.UpdatedInClient:
                    Update();
                    ItemState = ItemState.UpdatedInServer;
                    break;
                case ItemState.InsertedInClient:
                    // After its upload, a new item becomes UpdatedInServer, not InsertedInServer.
                    Upload();
                    ItemState = ItemState.UpdatedInServer;
                    break;
                case ItemState.DeletedInClient:
                    Delete();
                    ItemState = ItemState.DeletedInServer;
                    break;
                case ItemState.None:
                case ItemState.UpdatedInServer:
                case ItemState.InsertedInServer:
                case ItemState.DeletedInServer:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Drops only the child collection reference; ContentStream and the other properties are
        /// left as they are.
        /// </summary>
        public override void Cleanup()
        {
            Items = null;
        }
    }
}
