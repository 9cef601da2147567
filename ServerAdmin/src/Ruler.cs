/*
 * Sends the lines of the rules file one per second, either privately to the player who asked or to
 * the whole server, and stops when the last line is out. Each request creates its own Ruler, whose
 * timer drives nextRule until it disposes itself.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Addon;

namespace ServerAdmin
{
    class Ruler : CPlugin
    {
        Dictionary<int, String> ruleList = new Dictionary<int, string>();
        System.Timers.Timer ruleDelay = new System.Timers.Timer();

        ServerClient issuer;

        int ruleNum = 0;
        /// <summary>
        /// True sends the rules only to the issuer, and false broadcasts them.
        /// </summary>
        Boolean pmRules = false;

        public Ruler(ServerClient Client)
        {
            // If the file cannot be read, no timer starts and nothing is sent.
            if (readFile())
            {
                issuer = Client;
                // One-second spacing between rule lines.
                ruleDelay.Interval = 1000;
                ruleDelay.Enabled = true;
                ruleDelay.Elapsed += new System.Timers.ElapsedEventHandler(nextRule);
                ruleDelay.Start();
            }
        }

        private bool readFile()
        {
            if (!Boolean.TryParse(GetServerCFG("ServerAdmin", "pmrules", "false"), out pmRules))
            {
                // An unreadable setting sends the rules privately, while a missing one uses the
                // default false and broadcasts them.
                pmRules = true;
                ServerPrint("Could not read pmrules setting, defaulting to true");
            }
            try
            {
                using (StreamReader sr = new StreamReader("plugins\\serveradmin\\rules"))
                {
                    int i = 0;
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {

                        // Keys are 0-based line positions, which nextRule walks in order.
                        ruleList.Add(i, line);
                        i++;
                    }

                }
                return true;
            }
            catch (Exception e)
            {
                ServerPrint("Could not read file, rules will be empty");
                ServerPrint("Error: " + e.Message);
                return false;
            }
        }
        private void nextRule(Object source, System.Timers.ElapsedEventArgs e)
        {
            String line = "";
            if (pmRules)
            {
                ruleList.TryGetValue(ruleNum, out line);
                TellClient(issuer.ClientNum, line, true);   
            }
            else
            {
                ruleList.TryGetValue(ruleNum, out line);
                ServerSay(line, true);                
            }
            ruleNum++;
            // After the last index the timer is disposed and the list is emptied, so later ticks
            // send no more lines.
            if (ruleNum >= ruleList.Count)
            {
                ruleDelay.Dispose();
                ruleList.Clear();
            }
        }
    }
}
