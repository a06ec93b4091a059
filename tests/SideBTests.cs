/*
 * Starts side B with seed 1 against a fresh GameServer and checks that the home page answer fills
 * the score, cash, left item count and avatar.
 */
using Xunit;

namespace Tests
{
    public class SideBTests
    {
        [Fact]
        public void SideBStartFillsTheTopFromTheHomePage()
        {
            string output;
            using (GameServer server = new GameServer())
            {
                output = Harness.Run("wait 3\ndump", "--seed", "1", "--side", "B", "--server", server.Url);
            }
            // A new server's player starts with 0 of the 1000 points level 1 needs.
            Assert.Contains("ScoreText text \"0/1000\"", output);
            Assert.Contains("/Canvas/MoneyBg/CashBalance text \"0.00\"", output);
            Assert.Contains("/Canvas/LeftItem/Text text \"2\"", output);
            Assert.Contains("/Canvas/PlayerIcon sprite 64x64", output);
        }
    }
}
