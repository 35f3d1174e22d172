/*
 * Declares Google Drive choices for file visibility, supported MIME types, account types, roles
 * and kinds.
 */
namespace QuariBex.GoogleDrive
{
    public enum FileVisibility
    {
        Default,
        Private
    }

    /// <summary>
    /// Values follow declaration order, so inserting a member shifts every later value.
    /// </summary>
    public enum SupportedMimeTypes
    {
        Audio,
        Document,
        Drawing,
        File,
        Folder,
        Form,
        FusionTable,
        Photo,
        Presentation,
        Script,
        Sites,
        SpreadSheet,
        Unknown,
        Video
    }

    public enum GoogleAccountType
    {
        User,
        Group,
        Domain,
        Anyone
    }

    public enum GoogleDriveRole
    {
        Owner,
        Reader,
        Writer,
        None
    }

    public enum GoogleDriveKind
    { 
        None,
        Drive,
        Permission
    }
}
