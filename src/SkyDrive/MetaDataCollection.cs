/*
 * Collection of MetaData items with no members beyond SkyDriveCollectionBase.
 */
namespace QuariBex.SkyDrive
{
    public class MetaDataCollection : SkyDriveCollectionBase<MetaData>
    {
    }
}
