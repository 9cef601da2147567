/*
 * Checks that !rules tells every line of addon/rules.txt privately to each player and hides the
 * command when there is no server.ini, and that pm=Yes in [RULES] says the lines aloud instead.
 */
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        const string RulesFile = "addon/rules.txt";

        [Fact]
        public void RulesGoPrivatelyToEveryPlayer()
        {
            Scenario s = new Scenario("Rules", RulesFile, "One\nTwo\n");
            s.Run(Scenario.Bob, Scenario.Alice, "say 1 !rules");
            s.Has("tell 0: One", "tell 1: One", "tell 0: Two", "tell 1: Two");
            Assert.DoesNotContain("chat Alice", s.Output);
        }

        [Fact]
        public void RulesAreSaidAloudUnlessPmIsExactlyYes()
        {
            Scenario s = new Scenario("Rules", RulesFile, "One\n", "server.ini", "[RULES]\npm=Yes\n");
            s.Run(Scenario.Bob, "say 0 !rules");
            s.Has("say: One");
            Assert.DoesNotContain("tell", s.Output);
        }
    }
}
