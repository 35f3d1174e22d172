/*
 * OAuth counterpart of the credential item base, with the same typed Items collection and the same
 * Post state machine. Post turns a client-side insert, update or delete into Upload, Update or
 * Delete and records the server-side state afterwards. Items in None or in a server-side state are
 * left alone.
 */
using System;
using QuariBex.Base;

namespace QuariBex.Base
{
    public abstract class CloudOAuthStorageItem<TItemType> : CloudStorageItem 
                                                                  where TItemType : CloudOAuthStorageItem<TItemType>
    {
        public CloudOAuthStorageItem(object parent)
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
                    // After an upload the state is UpdatedInServer rather than InsertedInServer.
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
                    // Reached only for values outside the declared ItemState members.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void Cleanup()
        {
            Items = null;
        }
    }
}
