namespace QuariBex.Base
{
    /// <summary>
    /// An interface for synchronize an item or a collection of items on the server
    /// </summary>
    public interface ISynchronizable
    {
        /// <summary>
        /// Pushes pending local changes to the server.
        /// </summary>
        void                                SyncToServer();
    }

    /// <summary>
    /// Defines the status of the item in relation with the server
    /// </summary>
    public enum ItemState
    {
        /// <summary>
        /// No pending difference from the server.
        /// </summary>
        None,
        UpdatedInClient,
        InsertedInClient,
        DeletedInClient,
        UpdatedInServer,
        InsertedInServer,
        DeletedInServer
    }

    /// <summary>
    /// An interface for an item whose state is tracked in relation with the server
    /// </summary>
    public interface ISynchronizableItem
    {
        /// <summary>
        /// Records which side changed the item and how, so Post knows what to send.
        /// </summary>
        ItemState                           ItemState {get;set;}
        void                                Post();
    }
}
