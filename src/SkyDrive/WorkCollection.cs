/*
 * Typed collection of Work items, adding nothing to SkyDriveCollectionBase.
 */
namespace QuariBex.SkyDrive
{
    public class WorkCollection : SkyDriveCollectionBase<Work>
    {
    }
}
