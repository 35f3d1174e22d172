/*
 * Declares shared enums for item actions, service providers, authentication, request content,
 * token checks, work direction, HTTP methods, locales and share visibility. The [Flags] enums use
 * single-bit values, so several members combine into one value. The others are single choices with
 * fixed numbers.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace QuariBex.Base
{
    /// <summary>
    /// Members combine with '|', and a member is tested with '&amp;'. Example: AddFile | RemoveFile
    /// is 0x18, and (value &amp; AddFile) != 0 asks for AddFile.
    /// </summary>
    [Flags]
    public enum SupportedItemActions
    {
        AddFolder =                             0x0001,
        RemoveFolder =                          0x0002 ,
        UpdateFolder =                          0x0004,
        AddFile =                               0x0008,
        RemoveFile =                            0x0010,
        UpdateFile =                            0x0020
    }

    /// <summary>
    /// Providers combine the same way; Url | Google is 3.
    /// </summary>
    [Flags]
    public enum SupportedServiceProvider  
    {
        Url =                                   0x0001,
        Google =                                0x0002,
        Yahoo =                                 0x0004,
        LinkedIn =                              0x0008,
        Apple =                                 0x0010
    }

    /// <summary>
    /// None (0) and No (1) are different values, so a check for one does not match the other. An
    /// unset field holds None.
    /// </summary>
    public enum AuthenticationRequired
    {
        None=                                   0,
        No =                                    1,
        Always =                                2,
        OnDemand =                              3
    }

    /// <summary>
    /// None is 0, the value an unset field holds.
    /// </summary>
    public enum AuthenticationType
    {
        None =                                  0,
        Credential =                            1,
        OAuth =                                 2
    }

    public enum RequestContentType
    {
        File =                                  0,
        Text =                                  1
    }

    /// <summary>
    /// Three outcomes rather than a bool, so an invalid or expired token can be told apart from a
    /// check that could not run.
    /// </summary>
    public enum TokensValidation
    {
        TokensAreValid =                0,
        InvalidTokensOrExpired =        1,
        UnableToValidate =              2
    }

    public enum HttpWorkType
    {
        Sending =                               0,
        Receiving =                             1
    }

    /// <summary>
    /// Each method is one bit, 31 in all, from 0x1 to 0x40000000, so any set of them fits a signed
    /// int without the sign bit. Example: Get | Post is 0x0A.
    /// </summary>
    [Flags]
    public enum HttpRequestMethods
    {
        Options =                               0x00000001,
        Get =                                   0x00000002,
        Head =                                  0x00000004,
        Post =                                  0x00000008,
        Put =                                   0x00000010,
        Delete =                                0x00000020,
        MkCol =                                 0x00000040,
        Trace =                                 0x00000080,
        Copy =                                  0x00000100,
        Move =                                  0x00000200,
        PropFind =                              0x00000400,
        PropPatch =                             0x00000800,
        Lock =                                  0x00001000,
        Unlock =                                0x00002000,
        Report =                                0x00004000,
        Acl =                                   0x00008000,
        VersionControl =                        0x00010000,
        CheckOut =                              0x00020000,
        CheckIn =                               0x00040000,
        UnCheckOut =                            0x00080000,
        MkWorkSpace =                           0x00100000,
        Update =                                0x00200000,
        Label =                                 0x00400000,
        Merge =                                 0x00800000,
        BaseLineControl =                       0x01000000,
        MkActivity =                            0x02000000,
        OrderPath =                             0x04000000,
        Path =                                  0x08000000,
        DraftDusseaultHttpPatch =               0x10000000,
        Search =                                0x20000000,
        DraftReschkeWebdavSearch =              0x40000000
    }

    /// <summary>
    /// Default is 0, so an unset locale reads as Default. The explicit numbers keep each value
    /// fixed even if the members are reordered.
    /// </summary>
    public enum Locale
    {
        Default =                               0,
        English =                               1,
        Dutch =                                 2,
        German =                                3,
        French =                                4,
        Spanish =                               5,
        Italian =                               6,
        Portuguese =                            7,
        Greek =                                 8,
        Danish =                                9,
        Russian =                               10,
        Romanian =                              11,
        Swedish =                               12,
        Finnish =                               13,
        Turkish =                               14,
        Japanese =                              15
    }

    /// <summary>
    /// Private is 0, the value of an unset field, while the GetShare methods of ICloudStorage and
    /// ICloudStorageItem default to Public.
    /// </summary>
    public enum ShareVisibility
    {
        Private =                               0,
        AnUser =                                1,
        Public =                                2,
        Collaborators =                         3,
        Company =                               4
    }
}
