using QuariBex.Base;

namespace QuariBex.SkyDrive
{
    public interface ISkyDriveComponent : IParent
    {
        /// <summary>
        /// Named OneDrive, though its type is SkyDrive.
        /// </summary>
        SkyDrive OneDrive { get; }
    }
}
