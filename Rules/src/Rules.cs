/*
 * Loads rule lines from a text file and a pm setting when the server starts, then answers any chat
 * message beginning with !rules by sending every rule either privately to every connected client
 * or as public server chat.
 */
using Addon;
using System.IO;

namespace Rules
{
    public class Rules : CPlugin
    {
        // Our variables.
        private string[] rules = { "" };
        private string pm = string.Empty;

        // When the server is loaded, gives variables proper values.
        public override void OnServerLoad()
        {
            pm = GetServerCFG("RULES", "pm", "yes");
            rules = File.ReadAllLines("addon\\rules.txt");

            ServerPrint("ohai. Rules v2 loaded");
        }

        // When a client sends a !rules command. 
        public override ChatType OnSay(string Message, ServerClient Client)
        {
            if (Message.StartsWith("!rules"))
            {
                foreach (string rule in rules)
                {
                    // Only the exact, case-sensitive value yes chooses private messages; any other
                    // value broadcasts.
                    if (pm == "yes")
                    {
                        foreach (ServerClient client in GetClients())
                        {
                            TellClient(client.ClientNum, rule, true);
                        }
                    }
                    else
                    {
                        ServerSay(rule, true);
                    }
                }
                return ChatType.ChatNone;
            }
            return ChatType.ChatContinue;
        }
    }
}
