using LorneDex;
using Xunit;

namespace LorneDex.Tests
{
    public class LineTests
    {
        [Fact]
        public void NewPartiesAreNumberedFromOneAndNotInitialized()
        {
            var line = new Line();
            line.AddNewLineParty();
            line.AddNewLineParty();

            Assert.Equal(2, line.LstLineParties[1].ID);
            Assert.Equal(LinePartyState.enNOTINITIALIZED, line.LstLineParties[0].EnLinePartyState);
            Assert.True(line.IsLineIdleState());
        }
    }
}
