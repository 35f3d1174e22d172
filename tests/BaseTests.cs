using QuariBex.Base;
using Xunit;

namespace QuariBex.Tests
{
    public class BaseTests
    {
        [Fact]
        public void MergerPathJoinsRelativeAndRootedPaths()
        {
            Assert.Equal("https://h/a/b", CloudBase.MergerPath("https://h/a/", "b"));
            Assert.Equal("https://h/c", CloudBase.MergerPath("https://h/a/", "/c"));
            Assert.Equal("http://x/y", CloudBase.MergerPath("https://h/a", "http://x/y"));
        }
    }
}
