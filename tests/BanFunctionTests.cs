/*
 * Checks that a player whose XUID is listed in main/permanent.ban is refused, and that without the
 * file an error is printed and players still join.
 */
using Xunit;

namespace Tests
{
    public class BanFunctionTests
    {
        [Fact]
        public void ListedXuidIsRefused()
        {
            Scenario s = new Scenario("BanFunction", "main/permanent.ban", "123 cheating\n");
            // 1234 begins with 123, yet Alice must still connect, so only a whole XUID may match.
            s.Run("connect 123 Bob 50", "connect 1234 Alice 80");
            s.Has("refused Bob: You have been banned from this server", "connected 0: Alice");
        }

        [Fact]
        public void MissingBanFileLetsPlayersIn()
        {
            Scenario s = new Scenario("BanFunction");
            s.Run(Scenario.Bob);
            s.Has("print: An error has occured:", "connected 0: Bob");
        }
    }
}
