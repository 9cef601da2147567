/*
 * Stand-in for the game server that hosts the plugins, doing the host's part and no more: creates
 * the plugins named on the command line, calls OnServerLoad, then reads standard input a line at a
 * time: "connect XUID NAME PING" and "say NUM MESSAGE". It ends at the end of its input.
 */
using System;
using System.Collections.Generic;
using Addon;

namespace Server
{
    public class Host
    {
        readonly List<CPlugin> plugins = new List<CPlugin>();

        static void Main(string[] args)
        {
            Host host = new Host(args);
            string line;
            while ((line = Console.ReadLine()) != null)
                host.Run(line);
        }

        // A new server starts with no players.
        public Host(params string[] names)
        {
            lock (CPlugin.Clients) CPlugin.Clients.Clear();
            foreach (string name in names)
            {
                switch (name)
                {
                    case "ServerAdmin": plugins.Add(new ServerAdmin.ServerAdmin()); break;
                    case "Rules": plugins.Add(new Rules.Rules()); break;
                    case "BanFunction": plugins.Add(new BanFunction.BanFunction()); break;
                    case "melbevo_warnPlugin": plugins.Add(new MW3_Warn.melbevo_warnPlugin()); break;
                    default: Console.WriteLine("unknown plugin: " + name); break;
                }
            }
            foreach (CPlugin plugin in plugins)
                Call(plugin, () => plugin.OnServerLoad());
        }

        public void Run(string line)
        {
            string[] words = line.Split(' ');
            int number;
            if (words[0] == "connect" && words.Length > 3 && int.TryParse(words[words.Length - 1], out number))
                Connect(words[1], string.Join(" ", words, 2, words.Length - 3), number);
            else if (words[0] == "say" && words.Length > 2 && int.TryParse(words[1], out number))
                Say(number, string.Join(" ", words, 2, words.Length - 2));
            else if (line.Trim() != "")
                Console.WriteLine("usage: connect XUID NAME PING | say NUM MESSAGE");
        }

        void Connect(string xuid, string name, int ping)
        {
            foreach (CPlugin plugin in plugins)
            {
                string refusal = null;
                Call(plugin, () => refusal = plugin.OnCheckBan(xuid));
                if (refusal != null)
                {
                    Console.WriteLine("refused " + name + ": " + refusal);
                    return;
                }
            }
            ServerClient client = new ServerClient { XUID = xuid, Name = name, Ping = ping };
            lock (CPlugin.Clients)
            {
                while (CPlugin.Clients.Exists(c => c.ClientNum == client.ClientNum))
                    client.ClientNum++;
                CPlugin.Clients.Add(client);
            }
            Console.WriteLine("connected " + client.ClientNum + ": " + name);
            foreach (CPlugin plugin in plugins)
                Call(plugin, () => plugin.OnPlayerConnect(client));
        }

        void Say(int number, string message)
        {
            ServerClient client;
            lock (CPlugin.Clients) client = CPlugin.Clients.Find(c => c.ClientNum == number);
            if (client == null)
            {
                Console.WriteLine("no player " + number);
                return;
            }
            ChatType shown = ChatType.CHAT_SHOW;
            foreach (CPlugin plugin in plugins)
            {
                ChatType answer = ChatType.CHAT_SHOW;
                Call(plugin, () => answer = plugin.OnSay(message, client));
                if (answer > shown)
                    shown = answer;
            }
            if (shown == ChatType.CHAT_TEAM)
                Console.WriteLine("team " + client.Name + ": " + message);
            else if (shown != ChatType.CHAT_HIDE)
                Console.WriteLine("chat " + client.Name + ": " + message);
        }

        static void Call(CPlugin plugin, Action action)
        {
            try { action(); }
            catch (Exception e) { Console.WriteLine("exception in " + plugin.GetType().Name + ": " + e.Message); }
        }
    }
}
