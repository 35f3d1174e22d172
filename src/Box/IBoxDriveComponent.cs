/*
 * Adds a read-only Box property, typed BoxDrive, to IParent.
 */
using QuariBex.Base;

namespace QuariBex.Box
{
    public interface IBoxDriveComponent : IParent
    {
        BoxDrive Box { get; }
    }
}
