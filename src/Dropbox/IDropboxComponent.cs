/*
 * Adds a read-only Dropbox property, typed Dropbox, to IParent.
 */
using QuariBex.Base;

namespace QuariBex.Dropbox
{
    public interface IDropboxComponent : IParent
    {
        Dropbox Dropbox { get; }
    }
}
