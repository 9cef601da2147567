/*
 * Entry point that the host calls on load, on player connect and on chat; it hands each event to a
 * single CommandClass created at load.
 */
using System;

using Addon;

namespace ServerAdmin
{
    public class ServerAdmin : CPlugin
    {
        private CommandClass commander;
        public override void OnServerLoad()
        {
            ServerPrint("Galvobex's ingame RCON v0.7.0 BETA loaded");
            commander = new CommandClass();
        }

        public override void OnPlayerConnect(ServerClient Client)
        {
            // The configured message may contain <playername> and <rank>, and both are replaced
            // before the message is broadcast.
            String connectMessage = GetServerCFG("ServerAdmin", "connectmessage", "^2<playername> ^7has connected");
            connectMessage = connectMessage.Replace("<playername>", Client.Name);
            connectMessage = connectMessage.Replace("<rank>", commander.getRankFromPlayername(Client.Name));
            ServerSay(connectMessage, true);
            commander.addClient(Client);
        }

        public override ChatType OnSay(String Message, ServerClient Client)
        {
            // A false result sends the message as team chat, and a true one sends it as chat to
            // all.
            bool notacmd = commander.execCommand(Message, Client);
            if (!notacmd)
            {
                return ChatType.CHAT_TEAM;
            }
            return ChatType.CHAT_ALL;
        }
    }
}
