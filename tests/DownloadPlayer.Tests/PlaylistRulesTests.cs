using Xunit;

namespace DownloadPlayerTests
{
    public class PlaylistRulesTests
    {
        [Fact]
        public void Placeholder()
        {
            Assert.True(true);
        }
    }
}
