/*
 * Stand-in for the game server's plugin API: the base class the plugins derive from, with only the
 * members they call. Every server action prints one line to standard output. Settings live in the
 * INI file server.ini in the server's folder (the current directory), dvars in its [Dvars] section.
 * The connected clients are one list shared by every instance, filled by the host (stubs/Server).
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Addon
{
    public class CPlugin
    {
        internal static readonly List<ServerClient> Clients = new List<ServerClient>();
        const string ConfigFile = "server.ini";

        public virtual void OnServerLoad() { }
        public virtual string OnCheckBan(string xuid) { return null; }
        public virtual void OnPlayerConnect(ServerClient Client) { }
        public virtual ChatType OnSay(string Message, ServerClient Client) { return ChatType.CHAT_SHOW; }

        public void ServerPrint(string Message) { Console.WriteLine("print: " + Message); }
        public void ServerSay(string Message, bool ShowName) { Console.WriteLine("say: " + Message); }
        public void TellClient(int ClientNum, string Message, bool ShowName) { Console.WriteLine("tell " + ClientNum + ": " + Message); }
        public void ServerCommand(string Command) { Console.WriteLine("command: " + Command); }

        // A null client shows the text to every player.
        public void iPrintLnBold(string Message, ServerClient Client)
        {
            Console.WriteLine("bold " + (Client == null ? "all" : Client.ClientNum.ToString()) + ": " + Message);
        }

        public List<ServerClient> GetClients()
        {
            lock (Clients) { return new List<ServerClient>(Clients); }
        }

        public ServerClient GetClient(int ClientNum)
        {
            ServerClient client = GetClients().Find(c => c.ClientNum == ClientNum);
            return client ?? new ServerClient { ClientNum = ClientNum, Name = "", XUID = "" };
        }

        public string GetDvar(string Name)
        {
            return GetServerCFG("Dvars", Name, "");
        }

        public string GetServerCFG(string Section, string Key, string Default)
        {
            List<string> lines = ReadConfig();
            int i = FindKey(lines, Section, Key);
            return i < 0 ? Default : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        public void SetServerCFG(string Section, string Key, string Value)
        {
            List<string> lines = ReadConfig();
            int i = FindKey(lines, Section, Key);
            if (i >= 0)
                lines[i] = Key + "=" + Value;
            else
            {
                int section = lines.FindIndex(l => IsSection(l, Section));
                if (section < 0)
                {
                    lines.Add("[" + Section + "]");
                    section = lines.Count - 1;
                }
                lines.Insert(section + 1, Key + "=" + Value);
            }
            File.WriteAllLines(ConfigFile, lines);
        }

        static List<string> ReadConfig()
        {
            return File.Exists(ConfigFile) ? new List<string>(File.ReadAllLines(ConfigFile)) : new List<string>();
        }

        static bool IsSection(string line, string section)
        {
            return line.Trim() == "[" + section + "]";
        }

        // Index of the line holding Key inside [Section], or -1.
        static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                    inSection = IsSection(line, section);
                else if (inSection && line.Contains("=") && line.Substring(0, line.IndexOf('=')).Trim() == key)
                    return i;
            }
            return -1;
        }
    }
}
