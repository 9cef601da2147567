/*
 * Exercises the ServerAdmin plugin through the test host. Each test writes server.ini and files
 * under plugins/serveradmin/ into a fresh folder and then matches printed lines. The areas covered
 * are greetings, information, messages, removals, warnings, the language filter, permissions,
 * immunity, aliases, rules and help, and server control. Several tests change files mid-run to
 * show that the plugin picks up the new contents.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class ServerAdminTests
    {
        const string Plugin = "ServerAdmin";
        const string Folder = "plugins/serveradmin/";
        /// <summary>
        /// Gives XUID 111 (Bob) the Admin group with every command. Per the greeting test, a player
        /// listed nowhere ranks as User.
        /// </summary>
        const string Permissions = "[ServerAdmin]\nusePermissions=true\n[Permission]\nUsergroups=Admin, User\nAdmin_xuids=111\nAdmin_commands=*ALL*\n";

        [Fact]
        public void ConnectGreetingNamesPlayerAndRank()
        {
            // Puts connectmessage inside [ServerAdmin], ahead of [Permission], with <playername>
            // and <rank> filled in per player.
            Scenario s = new Scenario(Plugin, "server.ini", Permissions.Replace("[Permission]", "connectmessage=Hi <playername>, <rank>\n[Permission]"));
            s.Run(Scenario.Bob, Scenario.Alice);
            s.Has("say: Hi Bob, Admin", "say: Hi Alice, User");
        }

        [Fact]
        public void Information()
        {
            Scenario s = new Scenario(Plugin);
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !xuid", "say 1 !ping", "say 1 !ping bob", "say 1 !ping zed", "say 0 !ver",
                "say 0 !maxping", "say 0 !minping", "say 0 !pi ali");
            // "!xuid" is answered and still shown, as team chat. "!ping zed" finds nobody.
            s.Has("tell 0: ^2XUID: ^1111", "team Bob: !xuid", "tell 1: ^2Your ping:80", "tell 1: ^2Bob's ^7ping:^250",
                "tell 1: No player was found, multiple were found", "tell 0: Jdoe's ingame Rcon, v0.7.0 BETA",
                "say: ^2Alice ^7has the highest ping: ^280", "say: ^2Bob ^7has the lowest ping: ^250",
                "tell 0: ^1Name: Alice ^2Clientnum: 1 ^3XUID:222 ^1Warnings: 0");
            s.Run("say 1 !pi");
            // "!pi" without a name lists every player later, so it is polled for.
            s.WaitFor("tell 1: ^1Name: Bob ^2Clientnum: 0 ^3XUID:111 ^1Warnings: 0");
            s.WaitFor("tell 1: ^1Name: Alice");
        }

        [Fact]
        public void PrivateAndLargeMessages()
        {
            Scenario s = new Scenario(Plugin);
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !pm alice see you", "say 0 !pm alice", "say 0 !yell all hello there",
                "say 0 !yell ali hi", "say 0 !yell zed hi");
            s.Has("tell 1: ^1[PM]^2Bob:^7 see you", "tell 0: Please provide a message", "bold all:  hello there", "bold 1:  hi",
                "tell 0: Could not find username, or multiple were found.");
        }

        [Fact]
        public void Removal()
        {
            // The template has no space before <reason>; the expected "for afk" shows the reason
            // keeps its leading space.
            Scenario s = new Scenario(Plugin, "server.ini", "[ServerAdmin]\ntmpbanmessage=<playername> banned <length> for<reason>\n");
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !kick alice camping", "say 0 !kick zed", "say 0 !kickc 1 spam",
                "say 0 !ban ali", "say 0 !banc 1", "say 0 !tmpban 30 alice afk", "say 0 !reserved");
            // "!banc" gives a lower-case banclient plus "Player kicked", and "!reserved" drops
            // client 1 with fixed text.
            s.Has("command: dropclient 1 \" camping\"", "say: ^2Alice ^7has been kicked for ^3 camping by Bob",
                "tell 0: Could not find username, or multiple were found.", "command: dropclient 1 \" spam\"",
                "command: banClient 1", "say: ^2Alice ^7has been banned by Bob", "command: banclient 1", "tell 0: Player kicked",
                "command: tempbanclient 1 \" afk\"", "say: Alice banned 30 for afk",
                "command: dropclient 1 \"Making room for members, sorry\"");
        }

        [Fact]
        public void WarningsDropThenTempBanAtKickWarnings()
        {
            // kickwarnings=2. The warnings file maps the code "tk" to "team killing", and "TK"
            // matches it regardless of case.
            Scenario s = new Scenario(Plugin, "server.ini", "[ServerAdmin]\nkickwarnings=2\n", Folder + "warnings", "tk team killing\n");
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !warn alice TK", "say 0 !unwarn alice", "say 0 !unwarn alice");
            s.Has("bold 1: You have been ^3Warned ^7for ^1team killing  ^7Warning number:^1 1",
                "say: ^2Alice ^7has been ^3warned for ^1team killing  ^7Warning number:^1 1",
                "say: ^2Alice ^7has ^3had a warning removed", "tell 0: The player does not have any warnings");
            s.Run("say 0 !warn alice tk", "say 0 !warn alice spam");
            // Warnings 1 ("tk") and 2 ("spam") reach kickwarnings, so Alice is dropped with the
            // last reason.
            s.Has("say: ^2Alice ^7has been ^1kicked for ^1spam", "command: dropclient 1 spam ");
            File.AppendAllText("server.ini", "warningtempban=true\n");
            s.Run("say 0 !warn alice", "say 0 !warn alice");
            // After warningtempban=true is appended, two more warnings reach 2 again and give a
            // temporary ban, so the count starts over after the kick.
            s.Has("command: tempbanclient 1 ");
        }

        [Fact]
        public void LanguageFilterWarnsOnWholeWordsExceptImmunes()
        {
            Scenario s = new Scenario(Plugin, "server.ini", "[ServerAdmin]\nuseLangFilter=true\n",
                Folder + "badwords", "idiot\n", Folder + "immuneplayers", "111 Bob\n");
            // "you IDIOT" is warned as a whole word in any case, "idiot!" is not, and Bob is
            // listed as immune. The offending line still shows in chat.
            s.Run(Scenario.Bob, Scenario.Alice, "say 1 you IDIOT", "say 1 idiot!", "say 0 idiot");
            s.Has("say: ^2Alice ^7has been ^3warned for ^1Bad language ^7Warning number:^1 1", "chat Alice: you IDIOT");
            Assert.Equal(1, s.Count("say: ^2Alice ^7has been ^3warned"));
            Assert.DoesNotContain("say: ^2Bob ^7has been ^3warned", s.Output);
            s.Run("say 0 !addword Noob fool", "say 1 noob");
            s.Has("tell 0: Word(s) Added!", "Bad language ^7Warning number:^1 2");
            // !addword lower-cases the words and appends them in order; "noob" takes effect at
            // once as warning 2.
            Assert.Equal(new[] { "idiot", "noob", "fool" }, File.ReadAllLines(Folder + "badwords"));
            s = new Scenario(Plugin).Run(Scenario.Bob, "say 0 !addword Noob");
            // Without a badwords file the filter reports itself disabled, yet !addword creates the
            // file.
            s.Has("print: Could not read file, Language filter disabled", "tell 0: Word(s) Added!");
            Assert.Equal(new[] { "noob" }, File.ReadAllLines(Folder + "badwords"));
        }

        [Fact]
        public void PermissionsLimitCommandsUntilPlayerIsAdded()
        {
            Scenario s = new Scenario(Plugin, "server.ini", Permissions + "User_commands=!XUID\nUser_xuids=222\n");
            s.Run(Scenario.Bob, Scenario.Alice, "say 1 !kick bob", "say 1 !xuid");
            // The User group may only use !XUID, so Alice (222) can read her XUID but cannot kick.
            s.Has("tell 1: ^2You don't have permission to use that", "tell 1: ^2XUID: ^1222");
            Assert.DoesNotContain("dropclient", s.Output);
            s.Run("say 0 !add Admin alice", "say 1 !kick bob");
            s.Has("command: dropclient 0");
            Assert.Contains("Admin_xuids=111,222", File.ReadAllLines("server.ini"));
            // !add moves Alice's XUID into Admin_xuids and leaves User_xuids empty.
            Assert.Contains("User_xuids=", File.ReadAllLines("server.ini"));
        }

        [Fact]
        public void ImmunePlayerCannotBeRemovedOrWarned()
        {
            Scenario s = new Scenario(Plugin);
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !addimmune alice", "say 0 !addimmune alice");
            s.Has("tell 1: You are now an immune!", "tell 0: Player is now an immune!", "tell 0: Alice already is immune!");
            // The second !addimmune is refused, so the file keeps a single line.
            Assert.Equal(new[] { "222 Alice" }, File.ReadAllLines(Folder + "immuneplayers"));
            s.Run("say 0 !kick alice", "say 0 !kick alice bye", "say 0 !ban alice", "say 0 !tmpban alice", "say 0 !warn alice");
            Assert.Equal(5, s.Count("tell 0: Alice is immune to that command."));
            Assert.DoesNotContain("command:", s.Output);
            // Each of the five commands is refused with the immune message, with no server command
            // and no warning.
            Assert.DoesNotContain("warned", s.Output);
        }

        [Fact]
        public void AliasRunsItsCommand()
        {
            Scenario s = new Scenario(Plugin, Folder + "aliases", "!k !kick\n!x  !xuid\n");
            s.Run(Scenario.Bob, Scenario.Alice, "say 0 !K alice", "say 0 !x");
            // An alias line needs one single space between its two words, so "!x  !xuid" is
            // rejected and "!x" does nothing. "!K" reaches !kick despite its case, and the default
            // reason is "See You...".
            s.Has("print: You have an error in the aliases file, ignoring line:!x  !xuid", "command: dropclient 1 \"See You...\"");
            Assert.DoesNotContain("XUID", s.Output);
        }

        [Fact]
        public void RulesAndHelpAreSentOneLineAtATime()
        {
            Scenario s = new Scenario(Plugin, "server.ini", "[ServerAdmin]\npmrules=true\n", Folder + "rules", "R1\nR2\n", Folder + "help", "H1\n");
            s.Run(Scenario.Bob, "say 0 !rules", "say 0 !help");
            s.WaitFor("tell 0: H1");
            s.WaitFor("tell 0: R2");
            // pmrules=true tells rules and help privately, line by line in file order.
            Assert.True(s.Output.IndexOf("tell 0: R1") < s.Output.IndexOf("tell 0: R2"));
            File.Delete("server.ini");
            s.Run("say 0 !rules");
            // With server.ini deleted, rules are said aloud instead.
            s.WaitFor("say: R2");
        }

        [Fact]
        public void ServerControl()
        {
            Scenario s = new Scenario(Plugin);
            s.Run(Scenario.Bob, "say 0 !fastrestart", "say 0 !rcon kick all now", "say 0 !resetconf");
            s.Has("command: map_restart", "command: kick all now", "tell 0: Config reset");
            // !resetconf writes default settings, including the connect message.
            Assert.Contains("connectmessage=<playername> has connected", File.ReadAllLines("server.ini"));
            File.WriteAllText(Folder + "aliases", "!f !fastrestart\n");
            s.Run("say 0 !rel", "say 0 !f");
            s.Has("tell 0: Config reloaded", "chat Bob: !rel");
            // !rel reads the aliases file written mid-run and still shows in chat, and "!f" runs
            // !fastrestart, so map_restart appears twice.
            Assert.Equal(2, s.Count("command: map_restart"));
        }
    }
}
