/*
 * Declares ObjectActivator, a delegate that builds a T from arguments, plus the storage and URL
 * encoding choices.
 */
namespace QuariBex.Common
{
    public delegate T ObjectActivator<T>(params object[] args);

    public enum StorageEncoding
    {
        AnsiString,
        Utf8,
        Utf7,
        Unicode,
        Utf32
    }

    public enum UrlEncodingType
    {
        Rfc2396,
        Rfc1738,
        NoEncode,
        Auto
    }
}
