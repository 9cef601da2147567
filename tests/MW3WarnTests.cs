/*
 * Drives the warning plugin through the test host with scripted connects and chat lines. It checks
 * the exact lines told to players, the kick command, and that command lines stay out of chat.
 */
using Xunit;

namespace Tests
{
    public class MW3WarnTests
    {
        const string Plugin = "melbevo_warnPlugin";

        [Fact]
        public void WarnByNameKicksAtMaxWarnings()
        {
            // max_warnings=2, so Alice's second warning kicks her. The upper-case "ALI" still
            // matches her because names are compared case-insensitively.
            Scenario s = new Scenario(Plugin, "server.ini", "[ADMIN]\nmax_warnings=2\n");
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !warn ali camping here");
            // The trailing space comes from the way the reason words are joined.
            s.Has("tell 1: Warning (^11^7): camping here ");
            Assert.DoesNotContain("kickClient", s.Output);
            s.Run("say 0 !warn ALI");
            s.Has("command: kickClient 1 \"Kick: Too many warnings (^12^7)\"");
            Assert.DoesNotContain("chat Bob", s.Output);
        }

        [Fact]
        public void WarnByNameAnswersMistakes()
        {
            Scenario s = new Scenario(Plugin);
            // "zed" matches no one, and "al" matches both Alice and Alina, so no warning is given.
            s.Run(Scenario.Bob, Scenario.Alice, "connect 333 Alina 60", "say 0 !warn", "say 0 !warn zed", "say 0 !warn al");
            s.Has("tell 0: PM: Invalid parameter. Usage: !warn clientname <optional>reason",
                "tell 0: Player not available",
                "tell 0: Too many possibilities, use ClientID or more specific name");
            Assert.DoesNotContain("Warning (", s.Output);
        }

        [Fact]
        public void WarnByNumber()
        {
            Scenario s = new Scenario(Plugin);
            // Slot 7 holds no player, and its empty XUID gives "Player not available".
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !warnid 1 spam", "say 0 !warnid x", "say 0 !warnid 7");
            s.Has("tell 1: Warning (^11^7): spam ",
                "tell 0: PM: Invalid parameter. Usage: !warnid clientID <optional>reason",
                "tell 0: Player not available");
        }

        [Fact]
        public void RemoveWarningsByNameAndNumber()
        {
            Scenario s = new Scenario(Plugin);
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !warn alice", "say 0 !rmwarn alice", "say 0 !warn alice", "say 0 !warn alice");
            s.Has("tell 1: Warning (^12^7)");
            s.Run("say 0 !rmwarnid 1", "say 0 !warn alice");
            // Trace: warn to 1, clear, warn to 1, warn to 2, clear, warn to 1. That gives two
            // clears and three first warnings; the default maximum of 3 is never reached.
            Assert.Equal(2, s.Count("tell 1: Warnings cleared"));
            Assert.Equal(3, s.Count("tell 1: Warning (^11^7)"));
        }

        [Fact]
        public void StatusOfSelfOfNameAndOfAll()
        {
            Scenario s = new Scenario(Plugin);
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !warn alice", "say 1 !status", "say 1 !status bob", "say 0 !status all");
            s.Has("tell 1: Num: 1; Name: Alice; Warnings: ^11^7; XUID: 222", "tell 1: Num: 0; Name: Bob; Warnings: ^10^7; XUID: 111");
            // The all-players status comes from a thread that pauses 4 seconds per line, so each
            // line is polled for.
            s.WaitFor("tell 0: Num: 0; Name: Bob; Warnings: ^10^7; XUID: 111");
            s.WaitFor("tell 0: Num: 1; Name: Alice; Warnings: ^11^7; XUID: 222");
        }
    }
}
