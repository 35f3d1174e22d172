/*
 * Checks shared helpers that need no server: CloudBase path merging, disposal of a drive that has
 * no authenticator, the StringList comma text round trip, the member lists built from data
 * contracts, and ISO 8601 formatting of local times. Each fact builds its own objects. Only the
 * time zone fact changes process-wide state, and it restores that state afterwards.
 */
using System;
using System.Runtime.Serialization;
using QuariBex.Base;
using QuariBex.Common;
using Xunit;

namespace QuariBex.Tests
{
    public class BaseTests
    {
        [Fact]
        public void MergerPathJoinsRelativeAndRootedPaths()
        {
            // A relative path is appended to the base. A rooted one replaces the base path but
            // keeps its scheme and host. An absolute address is returned as given.
            Assert.Equal("https://h/a/b", CloudBase.MergerPath("https://h/a/", "b"));
            Assert.Equal("https://h/c", CloudBase.MergerPath("https://h/a/", "/c"));
            Assert.Equal("http://x/y", CloudBase.MergerPath("https://h/a", "http://x/y"));
        }

        [Fact]
        public void DisposeWithoutAnAuthenticatorClosesAndIsAnnouncedOnce()
        {
            var drive = new Dropbox.Dropbox();
            ((ICloudBase)drive).Authenticator = null;
            int nDisposed = 0;
            drive.Disposed += (sender, e) => nDisposed++;
            // Even with the authenticator cleared, Dispose must finish and raise Disposed exactly
            // once.
            drive.Dispose();
            Assert.Equal(1, nDisposed);
        }

        [Fact]
        public void CommaTextReadsBackDoubledQuotesAndQuotedDelimiters()
        {
            // Each entry holds a quote or a comma, so CommaText must quote and double them for the
            // list to read back equal.
            var list = new StringList { "say \"hi\"", "a,b", "end\"" };
            Assert.Equal(list, new StringList { CommaText = list.CommaText });
        }

        [DataContract]
        private class Unnamed
        {
            [DataMember]
            public string Title { get; set; }
        }

        [Fact]
        public void DataMembersWithoutANameAreListedUnderThePropertyName()
        {
            // The DataMember attribute has no Name, so the key falls back to the property name and
            // maps to the type name.
            Assert.Equal("String", JsonComponentUtil.GetDataContractMembersLists(typeof(Unnamed), 1)["Title"]);
        }

        [Fact]
        public void LocalTimesWestOfUtcCarryTheirOffsetOnce()
        {
            string strZone = Environment.GetEnvironmentVariable("TZ");
            // The cache is cleared after each change of TZ so the local zone is read again. The
            // finally block puts the old value back for the other tests.
            Environment.SetEnvironmentVariable("TZ", "America/St_Johns");
            TimeZoneInfo.ClearCachedData();
            try
            {
                Assert.Equal("2020-01-02T03:04:05-03:30", DateTimeHelpers.DateTimeToIso8601(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Local)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", strZone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
