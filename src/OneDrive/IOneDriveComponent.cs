/*
 * Adds a read-only OneDrive property, typed OneDrive, to IParent.
 */
using QuariBex.Base;

namespace QuariBex.OneDrive
{
    public interface IOneDriveComponent : IParent
    {
        OneDrive OneDrive { get; }
    }
}
