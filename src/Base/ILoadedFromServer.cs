/*
 * Marks an object with a settable LoadedFromServer flag.
 */
namespace QuariBex.Base
{
    public interface ILoadedFromServer
    {
        bool LoadedFromServer { get; set; }
    }
}
