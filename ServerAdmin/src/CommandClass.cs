/*
 * Reads chat lines, treats the first word as a command and carries it out through the plugin base
 * class's ServerCommand, ServerSay, TellClient and config calls. execCommand lowercases the first
 * word and runs it through the alias table. It checks permission on lines typed with '!' and then
 * switches on the word. Any line that matches no command goes to the language filter, unless the
 * speaker is immune. Most handlers split the message again on single spaces, find the target by
 * partial name with findClient, check immunity and then send a console command. The five helper
 * objects are built together in the constructor and rebuilt together by !rel, so they always come
 * from the same load.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Addon;

namespace ServerAdmin
{
    /// <summary>
    /// Every handler reads the helper objects held in the fields below; statusAll also reads warner
    /// from a background thread.
    /// </summary>
    class CommandClass:CPlugin
    {
        /// <summary>
        /// Counts warnings; the warn paths treat a true result from warnPlayer as the signal to
        /// remove the player.
        /// </summary>
        private Warner warner;
        private Langfilter teacher;
        private Permissions bouncer;
        private Boolean usePermissions;
        private Aliaser cloaker;
        private Immunitizer untouchables;

        //Construction
        public CommandClass()
        {
            // Permissions must exist before the next line, which reads usePermissions from it.
            bouncer = new Permissions();
            usePermissions = bouncer.getPermEnabled();
            warner = new Warner();
            teacher = new Langfilter();
            cloaker = new Aliaser();
            untouchables = new Immunitizer();
        }

        /*****Command Logic*****/
        public Boolean execCommand(String Message, ServerClient issuer)
        {
            char[] charSeperators = new char[] {' '};
            String[] messageSplit;
            ServerClient player, second,immune;
            String reason;
            int i;

            // The message is split on single spaces only, so each handler sees the words at fixed
            // positions: [0] is the command, [1] usually the target and the rest the reason or
            // text.
            messageSplit = Message.Split(charSeperators);

            if (messageSplit[0] == null) { return true; }
            
            // Lowercasing happens before the alias lookup, so the word passed to getAlias is
            // always lowercase, and its result, not the typed word, is what the permission check
            // and the switch use.
            messageSplit[0] = messageSplit[0].ToLower();
            messageSplit[0] = cloaker.getAlias(messageSplit[0]);
            
            // This tests the raw typed text, so the permission check runs whenever the line starts
            // with '!', whatever getAlias returned.
            if(Message.StartsWith("!") ) 
            {
                if (!bouncer.canIssueCommand(issuer, messageSplit[0]))
                {
                    TellClient(issuer.ClientNum, "^2You don't have permission to use that", true);
                    // Returning here skips the switch, so a refused command never reaches the
                    // language filter in the default branch.
                    return false;
                }
            }
            
            switch (messageSplit[0])
            {
                case "!ping":
                    {
                        // With no name the issuer gets their own ping; with a name, findClient
                        // must match exactly one player.
                        if (messageSplit.Length > 1)
                        {
                            player = findClient(messageSplit[1]);

                            if (player != null)
                            {
                                TellClient(issuer.ClientNum, "^2" + player.Name + "'s ^7ping:^2" + player.Ping, true);
                            }
                            else TellClient(issuer.ClientNum, "No player was found, multiple were found", true);

                        }
                        else TellClient(issuer.ClientNum, "^2Your ping:" + issuer.Ping, true);

                        return false;
                    }
                #region Add
                case "!add":
                    {
                        if (messageSplit.Length > 2)
                        {
                            // Group is the second word and player the third, so "!add admin bob"
                            // puts the single match for "bob" into group "admin".
                            player = findClient(messageSplit[2]);
                            bouncer.setGroup(issuer, messageSplit[1], player);

                        }
                        else TellClient(issuer.ClientNum, "Please enter a group and playername, format: !addadmin groupname playername", true);

                        return false;
                    }
                    #endregion Add
                #region AddImmune
                case "!addimmune":
                    {
                    if (messageSplit.Length > 1)
                    {
                        // Immunitizer itself answers the issuer, both for a new immune player and
                        // for one already listed.
                        immune = findClient(messageSplit[1]);
                        untouchables.addImmune(issuer, immune);
                    }
                    else TellClient(issuer.ClientNum, "Please enter a playername", true);
                    return false;
                }
                #endregion AddImmunes
                #region ReConfig
                case "!rel":
                    {
                        // Each helper is replaced by a fresh instance that rereads its own
                        // settings, and usePermissions is refreshed from the new Permissions so
                        // the two stay in step.
                        bouncer = new Permissions();
                        usePermissions = bouncer.getPermEnabled();
                        warner = new Warner();
                        teacher = new Langfilter();
                        cloaker = new Aliaser();
                        untouchables = new Immunitizer();
                        TellClient(issuer.ClientNum, "Config reloaded", true);
                        // This branch uses break instead of return, so !rel ends at the method's
                        // final return true, unlike the other commands.
                        break;
                    }
                #endregion ReConfig
                #region MaxPing
                case "!maxping":
                    {
                        // The maxPing and minPing results are broadcast to the whole server, not
                        // only to the issuer.
                        maxPing();
                        return false;
                    }
                #endregion MaxPing
                #region MinPing
                case "!minping":
                    {
                        minPing();
                        return false;
                    }
                #endregion MinPing
                #region Fast Restart
                case "!fastrestart":
                    {
                        ServerCommand("map_restart");
                        return false;
                    }
                #endregion Fast Restart
                #region SayAll
                case "!yell":
                    {
                        yellCommand(Message, issuer);
                        return false;
                    }
                #endregion SayAll
                #region info
                case "!pi":
                    {
                        playerInfo(Message, issuer);
                        return false;
                    }
                #endregion info
                #region Version
                case "!ver":
                    {
                        TellClient(issuer.ClientNum, "Jdoe's ingame Rcon, v0.7.0 BETA", true);
                        return false;
                    }
                #endregion Version
                #region Information
                case "!xuid":
                    {
                        TellClient(issuer.ClientNum, "^2XUID: ^1" + issuer.XUID, true);
                        return false;
                    }
                #endregion Information
                #region AddWord
                case "!addword":
                    {
                        addToLangFilter(Message, issuer);
                        return false;
                    }
                #endregion AddWord
                #region PersonalMessage
                case "!pm":
                    {
                        personalMessage(issuer, Message);
                        return false;
                    }
                #endregion PersonalMessage
                #region Rules
                case "!rules":
                    {
                        // Ruler and Helper do their work when constructed; the instances are not
                        // kept.
                        new Ruler(issuer);
                        return false;
                    }
                #endregion Rules
                #region Help
                case "!help":
                    {
                        new Helper(issuer);
                        return false;
                    }
                #endregion Help
                #region SendCommand
                case "!rcon":
                    {
                        // Rejoins the words after the command with single spaces and trims the
                        // last one, so "!rcon map_restart" sends "map_restart".
                        reason = "";

                        for (i = 1; i < messageSplit.Length; i++)
                        {
                            if (messageSplit[i] == null) { return false; }
                            reason += messageSplit[i] + " ";
                        }
                        ServerCommand(reason.Trim());

                        return false;
                    }
                #endregion SendCommand
                #region ResetConf
                case "!resetconf":
                    {
                        // Overwrites these ServerAdmin keys with fixed values; the templates use
                        // the <playername>, <issuer> and <reason> placeholders that the kick, ban
                        // and temp-ban handlers replace.
                        SetServerCFG("ServerAdmin", "kickwarnings", "3");
                        SetServerCFG("ServerAdmin", "usePermissions", "false");
                        SetServerCFG("ServerAdmin", "useLangFilter", "false");
                        SetServerCFG("ServerAdmin", "warningTTL", "12");
                        SetServerCFG("ServerAdmin", "pmrules", "true");
                        SetServerCFG("ServerAdmin", "warningtempban", "true");
                        SetServerCFG("ServerAdmin", "kickmessage", "<playername> has been kicked for <reason> by <issuer>");
                        SetServerCFG("ServerAdmin", "banmessage", "<playername> has been banned by <issuer>");
                        SetServerCFG("ServerAdmin", "connectmessage", "<playername> has connected");
                        SetServerCFG("ServerAdmin", "tmpbanmessage", "<playername> has been tempbanned by <issuer>");

                        TellClient(issuer.ClientNum, "Config reset", true);
                        return false;
                    }
                #endregion ResetConf
                #region Reserved
                case "!reserved":
                    {
                        kickReserved(issuer);
                        return false;
                    }
                #endregion Reserved
                #region kick
                case "!kick":
                    {
                        kickCommand(Message, issuer);
                        return false;
                    }
                #endregion kick
                #region ban
                case "!ban":
                    {
                        banCommand(Message, issuer);
                        return false;
                    }
                #endregion ban
                #region clientkick
                case "!kickc":
                    {
                        kickCommandClientNum(Message, issuer);
                        return false;
                    }
                #endregion clientkick
                #region clientban
                case "!banc":
                    {
                        banCommandClientNum(Message, issuer);
                        return false;
                    }
                #endregion clientban
                #region Warn
                case "!warn":
                    {
                        warnPlayerCommand(Message, issuer);
                        return false;
                    }
                #endregion Warn
                #region tempBan
                case "!tmpban":
                    {
                        tempBanCommand(Message, issuer);
                        return false;
                    }
                #endregion tempBan
                #region unwarn
                case "!unwarn":
                    {
                        unWarnPlayerCommand(Message, issuer);
                        return false;
                    }
                #endregion unwarn
                #region NotACommand
                default:
                    {
                        // Immune players skip the filter entirely, so they never get bad-language
                        // warnings.
                        if(!untouchables.isPlayerImmune(issuer)) 
                        { testLang(Message, issuer); }
                        break;
                    }
                #endregion NotACommand
            }
            // Reached only by !rel and by lines that matched no command; every other branch
            // returns false earlier.
            return true;
        }
        #region UtilityMethods
        /// <summary>
        /// Removes double quotes, semicolons and line breaks, the characters that would close a
        /// surrounding quoted argument or separate console commands, so "spam; quit" becomes "spam
        /// quit".
        /// </summary>
        String cleanArgument(String value)
        {
            return value.Replace("\"", "").Replace(";", "").Replace("\r", "").Replace("\n", "");
        }

        /// <summary>
        /// Bans by partial name, using only the second word; any words after it are ignored and not
        /// shown in the broadcast.
        /// </summary>
        void banCommand(String command, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] commandSplit;
            ServerClient player,immune;
            String message;

            commandSplit = command.Split(charSeperators);

            if (commandSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a playername", true);
                return;
            }

            player = findClient(commandSplit[1]);

            if (player != null)
            {
                // immunityCheck looks the name up again by itself, and immune is fetched once more
                // only so its name can be printed.
                if (immunityCheck(commandSplit[1]))
                {
                    immune = findClient(commandSplit[1]);
                    TellClient(issuer.ClientNum, immune.Name + " is immune to that command.", true);
                    return;
                }

                ServerCommand("banClient " + player.ClientNum);
                // The fallback template applies only when the key is missing from the config;
                // <rank> is filled with the issuer's group from Permissions.
                message = GetServerCFG("ServerAdmin", "banmessage", "^2<playername> ^7has been banned by <issuer>");

                message = message.Replace("<playername>", player.Name);
                message = message.Replace("<issuer>", issuer.Name);
                message = message.Replace("<rank>", bouncer.getUserGroup(issuer.XUID));
                ServerSay(message, true);

            }
            else if (player == null)
            {
                TellClient(issuer.ClientNum, "Could not find username, or multiple were found.", false);
            }
        }

        /// <summary>
        /// Does a case-insensitive substring match over the connected clients and returns a client
        /// only when exactly one name contains the text. For example, "bo" against Bob and Bobby
        /// counts two and returns null, while "bby" returns Bobby. Null therefore means either no
        /// match or an ambiguous match, which is why the callers' error messages mention both.
        /// </summary>
        public ServerClient findClient(string clientName)
        {
            int clientsFound = 0;
            ServerClient player = null;
            List<ServerClient> Clients = GetClients();
            foreach (ServerClient client in Clients)
            {
                // An empty clientName is found at index 0 of every name, so it matches all clients
                // and returns one only when exactly one is connected.
                if (0 <= client.Name.IndexOf(clientName, StringComparison.InvariantCultureIgnoreCase))
                {
                    player = client;
                    clientsFound++;
                }
            }


            // player holds the last match seen, but it is returned only when the count shows it
            // was the only one.
            if (clientsFound > 1)
            {
                return null;
            }

            if (clientsFound == 1)
            {
                return player;
            }
            
            return null;
        }

        /// <summary>
        /// Kicks by partial name. Words after the name become the reason, both in the drop message
        /// and in the kickmessage broadcast.
        /// </summary>
        void kickCommand(String command, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] commandSplit;
            ServerClient player,immune;
            String reason;
            String message;
            int i;

            commandSplit = command.Split(charSeperators);

            if (commandSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a playername", true);
                return;
            }

            player = findClient(commandSplit[1]);

            if (player != null)
            {
                reason = "";
                if (immunityCheck(commandSplit[1]))
                {
                    immune = findClient(commandSplit[1]);
                    TellClient(issuer.ClientNum, immune.Name + " is immune to that command.", true);
                    return;
                }
                if (commandSplit.Length > 2)
                {
                    // Each word is added with a space before it, so the reason starts with a
                    // space: "!kick bob camping" gives " camping".
                    for (i = 2; i < commandSplit.Length; i++)
                    {
                        reason = reason + " " + commandSplit[i];
                    }

                    // The cleaned reason is wrapped in quotes so a reason of several words reaches
                    // dropclient as one argument.
                    ServerCommand("dropclient " + player.ClientNum + " \"" + cleanArgument(reason) + "\"");
                }
                else if (commandSplit.Length <= 2)
                {
                    // With no reason the player sees "See You...", while reason stays empty for
                    // the broadcast below.
                    ServerCommand("dropclient " + player.ClientNum + " \"See You...\"");
                }

                message = GetServerCFG("ServerAdmin", "kickmessage", "^2<playername> ^7has been kicked for ^3<reason> by <issuer>");
                message = message.Replace("<playername>", player.Name);
                message = message.Replace("<issuer>", issuer.Name);
                // When no reason was given, reason is empty and the <reason> placeholder is
                // removed from the broadcast.
                message = message.Replace("<reason>", reason);
                message = message.Replace("<rank>", bouncer.getUserGroup(issuer.XUID));
                ServerSay(message, true);
            }
            else if (player == null)
            {
                TellClient(issuer.ClientNum, "Could not find username, or multiple were found.", false);
            }
        }

        /// <summary>
        /// Same flow as kickCommand, but the second word is passed on as the client number, so no
        /// name lookup or broadcast takes place.
        /// </summary>
        void kickCommandClientNum(String command, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] commandSplit;
            String reason;
            int i;

            commandSplit = command.Split(charSeperators);

            if (commandSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a player number", true);
                return;
            }
            if (commandSplit.Length > 2)
            {
                reason = "";
                for (i = 2; i < commandSplit.Length; i++)
                {
                    reason = reason + " " + commandSplit[i];
                }

                // cleanArgument is applied to the client number as well as to the reason, since
                // both come straight from chat.
                ServerCommand("dropclient " + cleanArgument(commandSplit[1]) + " \"" + cleanArgument(reason) + "\"");

            }
            else if (commandSplit.Length <= 2)
            {
                ServerCommand("dropclient " + cleanArgument(commandSplit[1]) + " \"See You...\"");
            }
        }

        /// <summary>
        /// Bans by the client number given as the second word; both branches send the same
        /// banclient line, and the issuer is always told the player was kicked.
        /// </summary>
        void banCommandClientNum(String command, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] commandSplit;
            String reason;
            int i;

            commandSplit = command.Split(charSeperators);

            if (commandSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a player number", true);
                return;
            }

            if (commandSplit.Length > 2)
            {
                reason = "";
                for (i = 2; i < commandSplit.Length; i++)
                {
                    reason = reason + " " + commandSplit[i];
                }

                ServerCommand("banclient " + cleanArgument(commandSplit[1]));
            }
            else if (commandSplit.Length <= 2)
            {
                ServerCommand("banclient " + cleanArgument(commandSplit[1]));
            }

            TellClient(issuer.ClientNum, "Player kicked", false);
        }

        /// <summary>
        /// Joins the words after the target, each with a space before it, and shows them in large
        /// text. They go to everyone when the target is "all", otherwise to the single player that
        /// findClient resolves.
        /// </summary>
        void yellCommand(String command, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] commandSplit;
            String yell;
            ServerClient player;
            int i;

            commandSplit = command.Split(charSeperators);
            yell = "";

            if (commandSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a playername or all", true);
                return;
            }

            // The lookup runs before the "all" test, and its result is not used when the target is
            // "all".
            player = findClient(commandSplit[1]);

            for (i = 2; i < commandSplit.Length; i++)
            {
                yell = yell + " " + commandSplit[i];
            }

            // Equals is case-sensitive, so "All" or "ALL" is treated as a player name.
            if (commandSplit[1].Equals("all"))
            {
                // Null is passed as the recipient for the all-players case.
                iPrintLnBold(yell, null);
                return;
            }
            if (player != null)
            {
                iPrintLnBold(yell, player);
                return;
            }
            TellClient(issuer.ClientNum, "Could not find username, or multiple were found.", false);
        }

        /// <summary>
        /// With no argument, prints every player from a separate thread. Otherwise it prints name,
        /// client number, XUID and warning count for each client whose name contains the assembled
        /// argument, ignoring case.
        /// </summary>
        void playerInfo(String Message, ServerClient issuer)
        {
            List<ServerClient> Clients = GetClients();
            char[] charSeperators = new char[] { ' ' };
            String[] messageSplit;
            String playerName;
            int i;
            
            Thread StatusThread;

            messageSplit = Message.Split(charSeperators);

            playerName="";
            // Words after the command are joined with a space between each two.
            for (i = 1; i < messageSplit.Length; i++)
            {
                if (i > 1) playerName += " ";
                playerName += messageSplit[i];
            }

            if (messageSplit.Length == 1)
            {
                // statusAll sleeps between lines, so it runs on its own thread and this command
                // returns at once.
                StatusThread = new Thread(statusAll);
                StatusThread.Start(issuer);
                return;
            }

            foreach (ServerClient client in Clients)
            {
                // Both names are lowercased, and an empty playerName matches every client.
                if (client.Name.ToLower().Contains(playerName.ToLower()) || playerName == "")
                {
                    if (client.Name != "")
                    {
                        TellClient(issuer.ClientNum, "^1Name: " + client.Name + " ^2Clientnum: " + client.ClientNum
                            + " ^3XUID:" + client.XUID + " ^1Warnings: " + warner.getWarnings(client), true);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a warning to one player, with the words after the name as the reason. When
        /// warnPlayer reports true, the player is dropped or temp-banned depending on the
        /// warningtempban setting.
        /// </summary>
        void warnPlayerCommand(String Message, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] messageSplit;
            ServerClient player,immune;
            String reason;
            Boolean wasBaned;
            int i;
            bool tempBan;

            messageSplit = Message.Split(charSeperators);

            if (messageSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a playername", true);
                return;
            }

            player = findClient(messageSplit[1]);
            reason = "";
            wasBaned = false;
            if (player != null)
            {
                if (immunityCheck(messageSplit[1]))
                {
                    immune = findClient(messageSplit[1]);
                    TellClient(issuer.ClientNum, immune.Name + " is immune to that command.", true);
                    return;
                }

                for (i = 2; i < messageSplit.Length; i++)
                {
                    // Each word is followed by a space, so "!warn bob spam" passes "spam " to
                    // warnPlayer.
                    reason = reason + messageSplit[i] + " ";
                }
                wasBaned = warner.warnPlayer(player, reason);

                // If the value does not parse, TryParse leaves tempBan false and a notice goes to
                // the console, so removal falls back to dropclient.
                if (!bool.TryParse(GetServerCFG("ServerAdmin", "warningtempban", "false"), out tempBan))
                {
                    ServerPrint("Could not retrieve warningtempban value, make sure it is true or false");
                }

                if (wasBaned && !tempBan)
                {
                    ServerCommand("dropclient " + player.ClientNum + " " + cleanArgument(reason));
                    return;
                }

                if (wasBaned &&  tempBan)
                {
                    ServerCommand("tempbanclient " + player.ClientNum + " " + cleanArgument(reason));
                    return;
                }
            }
            else TellClient(issuer.ClientNum, "Could not find player, or multiple were found", true);
        }

        /// <summary>
        /// Removes a warning through unWarnPlayer, passing the remaining words. Only failure
        /// produces feedback; a successful unwarn sends nothing from here.
        /// </summary>
        void unWarnPlayerCommand(String Message, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] messageSplit;
            ServerClient player;
            Boolean success;
            String message;
            int i;
            
            messageSplit = Message.Split(charSeperators);

            if (messageSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a playername", true);
                return;
            }

            player = findClient(messageSplit[1]);
            success = false;
            message = "";


            if (player != null)
            {
                for (i = 2; i < messageSplit.Length; i++)
                {
                    message = message + messageSplit[i] + " ";
                }
                success = warner.unWarnPlayer(player, message);
                if (!success)
                {
                    TellClient(issuer.ClientNum, "The player does not have any warnings", true);
                    return;
                }
            }
            else TellClient(issuer.ClientNum, "Could not find player, or multiple were found", true);
        }

        /// <summary>
        /// Public so code outside this class can pass a client to warner.addClient.
        /// </summary>
        public void addClient(ServerClient client)
        {
            warner.addClient(client);
        }

        /// <summary>
        /// Runs the chat text through the language filter. On a hit it warns the speaker with the
        /// fixed reason "Bad language" and then applies the same drop-or-temp-ban rule as
        /// warnPlayerCommand.
        /// </summary>
        void testLang(String message, ServerClient target)
        {
            String warningReason;
            Boolean wasBaned;
            bool tmpBan;

            if (teacher.issueWarning(message))
            {
                warningReason = "Bad language";
                wasBaned = false;
                if (target != null)
                {
                    wasBaned = warner.warnPlayer(target, warningReason);

                    // An unreadable warningtempban value leaves tmpBan false, so the removal
                    // becomes a plain dropclient.
                    if (!bool.TryParse(GetServerCFG("ServerAdmin", "warningtempban", "false"), out tmpBan))
                    {
                        ServerPrint("Could not retrieve warningtempban value, make sure it is true or false");
                    }

                    if (wasBaned && !tmpBan)
                    {
                        ServerCommand("dropclient " + target.ClientNum + " " + warningReason);
                        return;
                    }

                    if (wasBaned && tmpBan)
                    {
                        ServerCommand("tempbanclient " + target.ClientNum + " " + warningReason);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each word after the command is added on its own, so "!addword foo bar" adds "foo" and
        /// "bar", never the phrase.
        /// </summary>
        void addToLangFilter(String message, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            String[] messageSplit;
            int i;

            messageSplit = message.Split(charSeperators);

            if (messageSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a word or words", true);
                return;
            }

            for (i = 1; i < messageSplit.Length; i++)
            {
                teacher.addWord(messageSplit[i]);
            }

            TellClient(issuer.ClientNum, "Word(s) Added!", true);
        }

        /// <summary>
        /// Accepts either "!tmpban name reason" or "!tmpban number name ...". The number form is
        /// used only when the second word parses as an integer and a third word exists.
        /// </summary>
        private void tempBanCommand(String command, ServerClient issuer)
        {
            char[] charSeperators = new char[] { ' ' };
            int time;
            String[] commandSplit;
            ServerClient player;
            String reason;
            String message;
            int i;
            int reasonStart = 2;

            time = 0;
            commandSplit = command.Split(charSeperators);
            if (commandSplit.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please enter a playername", true);
                return;
            }

            // TryParse sets time to 0 when the second word is not a number; time is used only for
            // the <length> placeholder.
            if (Int32.TryParse(commandSplit[1], out time) && commandSplit.Length > 2)
            {//if [1] was an int, we will use the name from [2]
                player = findClient(commandSplit[2]);
                reasonStart = 3;
            }
            else
            {
                player = findClient(commandSplit[1]);//if [1] was not an int, default to use it as name
            }

            if (player != null)
            {
                double banDays = 0;
                try
                {
                    banDays = (double.Parse(GetDvar("sv_kickbantime"))) / 60;
                }
                catch { }

                // Immunity is checked on the resolved player directly, without a second name
                // lookup as immunityCheck would do.
                if (untouchables.isPlayerImmune(player))
                {
                    TellClient(issuer.ClientNum, player.Name + " is immune to that command.", true);
                    return;
                }

                reason = "";
                // The reason collects every word after the name, with a space before each, and
                // is sent quoted after cleanArgument.
                if (commandSplit.Length > reasonStart)
                {
                    for (i = reasonStart; i < commandSplit.Length; i++)
                    {
                        reason = reason + " " + commandSplit[i];
                    }

                    ServerCommand("tempbanclient " + player.ClientNum + " \"" + cleanArgument(reason) + "\"");
                }
                else if (commandSplit.Length <= reasonStart)
                {
                    ServerCommand("tempbanclient " + player.ClientNum + " \"See You...\"");
                }

                message = GetServerCFG("ServerAdmin", "tmpbanmessage", "^2<playername> ^7has been tempbanned for ^3<reason> by <issuer>");
                message = message.Replace("<playername>", player.Name);
                message = message.Replace("<reason>", reason);
                message = message.Replace("<issuer>", issuer.Name);
                // <length> becomes the parsed number, or 0 when the name came first.
                message = message.Replace("<length>", time.ToString());
                message = message.Replace("<rank>", bouncer.getUserGroup(issuer.XUID));
                ServerSay(message, true);
            }
            else if (player == null)
            {
                TellClient(issuer.ClientNum, "Could not find username, or multiple were found.", false);
            }
        }
        /// <summary>
        /// Starts at 10000, so the first named client with a lower ping becomes the candidate;
        /// clients with empty names are skipped.
        /// </summary>
        void minPing()
        {
            ServerClient min = null;
            int lowestPing = 10000;

            foreach (ServerClient client in  GetClients())
            {
                if (client.Ping < lowestPing && client.Name != "")
                {
                    min = client;
                    lowestPing = client.Ping;
                }
            }

            ServerSay("^2" + min.Name + " ^7has the lowest ping: ^2" + min.Ping, true);
        }

        /// <summary>
        /// Starts at 0 with a strict &gt;, so a client with ping 0 is never picked; when no client
        /// qualifies, nothing is broadcast.
        /// </summary>
        void maxPing()
        {
            int highestPing = 0;
            ServerClient max = null;

            foreach (ServerClient client in GetClients())
            {
                if (client.Ping > highestPing && client.Name != "")
                {
                    max = client;
                    highestPing = client.Ping;
                }
            }

            if (max == null) return;

            ServerSay("^2" + max.Name + " ^7has the highest ping: ^2" + max.Ping, true);
        }

        /// <summary>
        /// Needs a receiver and at least one word of text. Words from the third on are rejoined
        /// with single spaces, so "!pm bob see you" sends "see you" to the one client matching
        /// "bob".
        /// </summary>
        void personalMessage(ServerClient issuer, string message)
        {
            String[] sentence = message.Split(' ');
            if (sentence.Length <= 1)
            {
                TellClient(issuer.ClientNum, "Please provide a receiver", true);
                return;
            }

            if (sentence.Length <= 2)
            {
                TellClient(issuer.ClientNum, "Please provide a message", true);
                return;
            }

            ServerClient pmReceiver = findClient(sentence[1]);
            if (pmReceiver == null)
            {
                TellClient(issuer.ClientNum, "Player could not be found, or multiple were found", true);
                return;
            }

            String pm = "";
            for (int i = 2; i < sentence.Length; i++)
            {
                if (i > 2) pm += " ";
                pm += sentence[i];
            }
            // Only the receiver sees the message, tagged with the sender's name; the sender gets
            // no confirmation.
            TellClient(pmReceiver.ClientNum, "^1[PM]^2" + issuer.Name + ":^7 " + pm, true);
        }

        /// <summary>
        /// Reports immunity only when the name resolves to exactly one player; a name with no match
        /// or several matches counts as not immune.
        /// </summary>
        bool immunityCheck(String name)
        {
            ServerClient client = findClient(name);
            if (client != null)
            {
                if(untouchables.isPlayerImmune(client))
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on the thread started by playerInfo, which passes the issuer in as an object. The
        /// 1.5 second sleep after each line spaces out the messages to the admin.
        /// </summary>
        void statusAll(Object Admin)
        {
            ServerClient admin = (ServerClient)Admin;
            List<ServerClient> Clients = GetClients();
            foreach (ServerClient client in Clients)
            {
                if(client.Name != "")
                {
                    TellClient(admin.ClientNum, "^1Name: " + client.Name + " ^2Clientnum: " + client.ClientNum
                        + " ^3XUID:" + client.XUID + " ^1Warnings: " + warner.getWarnings(client), true);
                    Thread.Sleep(1500);
                }
            }
        }

        //kickreserved
        public string getRankFromPlayername(string name)
        {
            // Returns "User" when the name resolves to no single player, the same group name
            // kickReserved treats as removable.
            ServerClient player = findClient(name);
            string rank = "User";

            if (player != null)
            {
                rank = bouncer.getUserGroup(player.XUID);
            }

            return rank;
        }

        /// <summary>
        /// Among players whose group is "User", picks the one with the highest ping below 999 and
        /// drops them with a fixed message. For example, pings 40, 120 and 999 pick the player at
        /// 120.
        /// </summary>
        void kickReserved(ServerClient issuer)
        {
            List<ServerClient> Clients = GetClients();
            // -1 marks that no candidate has been found yet; the strict > also passes over players
            // with ping 0.
            int possibleClient = -1;
            int highestLowestPing = 0;

            foreach (ServerClient client in Clients)
            {
                if (bouncer.getUserGroup(client.XUID).Equals("User"))
                {
                    if (client.Ping > highestLowestPing && client.Ping < 999) // set for bot pings
                    {
                        possibleClient = client.ClientNum;
                        highestLowestPing = client.Ping;
                    }
                }
            }

            if (possibleClient > -1)
            {
                ServerCommand("dropclient " + possibleClient + " \"Making room for members, sorry\"");
            }
            else
            {
                TellClient(issuer.ClientNum, "Could not find suitable client to kick", true);
            }
        }

        #endregion UtilityMethods

    }
}
