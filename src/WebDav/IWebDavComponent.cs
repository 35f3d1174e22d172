/*
 * Adds a read-only WebDav property, typed WebDav, to IParent.
 */
using QuariBex.Base;

namespace QuariBex.WebDav
{
    public interface IWebDavComponent : IParent
    {
        WebDav WebDav { get; }
    }
}
