/*
 * Adds a read-only HiDrive property, typed HiDrive, to IParent.
 */
using QuariBex.Base;

namespace QuariBex.HiDrive
{
    public interface IHiDriveComponent : IParent
    {
        HiDrive HiDrive { get; }
    }
}
