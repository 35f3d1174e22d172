/*
 * An internal interface that adds a read-only GoogleDrive property to IParent.
 */
using QuariBex.Base;

namespace QuariBex.GoogleDrive
{
    interface IGoogleComponent : IParent
    {
        GoogleDrive GoogleDrive { get; }
    }
}
