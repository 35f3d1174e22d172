/*
 * Declares Box sync states and shared-link access levels, each ending with None.
 */
namespace QuariBex.Box
{
    public enum SyncState
    {
        Synced,
        NotSynced,
        PartiallySynced,
        None
    }

    public enum SharedLinkAccess
    {
        Open,
        Company,
        Collaborators,
        None
    }
    
}
