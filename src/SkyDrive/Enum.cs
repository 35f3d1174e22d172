/*
 * Declares SkyDrive photo sizes, visibility, item types, overwrite choices, image types and
 * permission bits.
 */
using System;

namespace QuariBex.SkyDrive
{
    public enum UserPhotoSize
    {
        Small,
        Medium,
        Large
    }

    public enum VisibilityType
    {
        Unknown,
        Public,
        Private
    }

    /// <summary>
    /// Item types combine as bits; Folders | Photos is 0x0C.
    /// </summary>
    [Flags]
    public enum SkyDriveItemType
    {
        Albums =        0x01,
        Audio =         0x02,
        Folders =       0x04,
        Photos =        0x08,
        Videos =        0x10
    }

    /// <summary>
    /// A separate type from OneDrive.OverwriteType, so values do not convert without a cast.
    /// </summary>
    public enum OverwriteType
    {
        True,
        False,
        ChooseNewFilename
    }

    public enum ImageType
    {
        Unknown,
        Full,
        Normal,
        Album,
        Small
    }

    /// <summary>
    /// Nineteen single bits, from 0x01 to 0x40000. CotnactsPhotos (0x40) and ContactsPhotos
    /// (0x40000) are separate bits, so testing for one does not find the other.
    /// </summary>
    [Flags]
    public enum Permission
    {
        BirthDay =              0x01,
        Calendars =             0x02,
        CalendarsUpdate =       0x04,
        ContactsBirthDay =      0x08,
        ContactsCreate =        0x10,
        ContactsCalendars =     0x20,
        CotnactsPhotos =        0x40,
        ContactsSkydrive =      0x80,
        Emails =                0x100,
        EventsCreate =          0x200,
        IMap =                  0x400,
        PhoneNumbers =          0x800,
        Photos =                0x1000,
        PostalAddresses =       0x2000,
        Share =                 0x4000,
        OneDrive =              0x8000,
        OneDriveUpdate =        0x10000,
        WorkProfile =           0x20000,
        ContactsPhotos =        0x40000
    }
}
