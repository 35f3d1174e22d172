/*
 * Declares OneDrive choices for sharing link scope and type, storage state, drive type and
 * overwriting.
 */
using QuariBex.Common;

namespace QuariBex.OneDrive
{
    public enum SharingLinkScope
    {
        Anonymous,
        Organization
    }

    public enum SharingLinkType
    {
        View,
        Edit,
        Embed
    }

    public enum StorageState
    {
        Normal,
        Nearing,
        Critical,
        Exceeded
    }

    public enum DriveType
    {
        Personal,
        Business
    }

    /// <summary>
    /// A separate type from SkyDrive.OverwriteType, despite the same members, so converting between
    /// them needs a cast.
    /// </summary>
    public enum OverwriteType
    {
        True,
        False,
        ChooseNewFilename
    }
}
