using LorneDex.Properties;
using Xunit;

namespace LorneDex.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void StringsTheCodeComparesOrIndexesHoldWhatItNeeds()
        {
            // The error handler clears the room label only while it shows exactly this text.
            Assert.Equal("CONNECTING...", Resources.sResConnectionConnecting);
            // GetDefaultDirectory reads the first character of the folder name.
            Assert.False(string.IsNullOrEmpty(Resources.sResDefaultDirectoryName));
            // The search boxes show this placeholder and their filters treat it as no search.
            Assert.Equal("Search", Resources.sSearch);
        }
    }
}
