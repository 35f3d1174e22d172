/*
 * Collection type for Image items that adds nothing to SkyDriveCollectionBase.
 */
namespace QuariBex.SkyDrive
{
    public class ImageCollection : SkyDriveCollectionBase<Image>
    {
    }
}
