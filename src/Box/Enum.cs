namespace QuariBex.Box
{
    public enum SyncState
    {
        /// <summary>
        /// Sync state of an item.
        /// </summary>
        Synced,
        NotSynced,
        PartiallySynced,
        None
    }

    public enum UserStatus
    {
        Active,
        InActive,
        None
    }

    public enum UserEnterpriseRole
    {
        /// <summary>
        /// Role of the user in an enterprise account.
        /// </summary>
        Admin,
        CoAdmin,
        User
    }

    public enum SharedLinkAccess
    {
        /// <summary>
        /// Who can open a shared link.
        /// </summary>
        Open,
        Company,
        Collaborators,
        None
    }
    
}
