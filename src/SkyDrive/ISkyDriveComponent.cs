/*
 * Adds a read-only SkyDrive property, typed SkyDrive, to IParent.
 */
using QuariBex.Base;

namespace QuariBex.SkyDrive
{
    public interface ISkyDriveComponent : IParent
    {
        SkyDrive SkyDrive { get; }
    }
}
