/*
 * Declares thumbnail sizes and formats, and a DropboxRootType choice in the HiDrive namespace.
 */
namespace QuariBex.HiDrive
{
    public enum ThumbnailSize
    {
        S32x32,
        S64x64,
        S128x128,
        S640x480,
        S1024x768
    }

    public enum ThumbnailFormat
    {
        Jpeg,
        Png
    }

    public enum DropboxRootType
    {
        SandBox,
        Dropbox
    }
}
