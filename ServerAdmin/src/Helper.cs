/*
 * Sends the lines of the help file privately to one player, one line every 1.2 seconds. The
 * constructor loads the file and, if that works, starts a timer whose ticks walk the lines by
 * index until all of them are sent.
 */
using System;
using System.Collections.Generic;
using Addon;
using System.IO;

namespace ServerAdmin
{
    class Helper : CPlugin
    {
        private Dictionary<int, String> helpList = new Dictionary<int, String>();
        private System.Timers.Timer helpDelay = new System.Timers.Timer();
        private ServerClient issuer;
        /// <summary>
        /// Index of the next line to send; each tick reads it and then moves it on.
        /// </summary>
        private int cmdNum = 0;

        public Helper(ServerClient Client)
        {
            // When the file can't be read, issuer stays unset and no timer starts, so nothing is
            // sent.
            if (readFile())
            {
                issuer = Client;
                helpDelay.Interval = 1200;
                helpDelay.Enabled = true;
                helpDelay.Elapsed += new System.Timers.ElapsedEventHandler(nextCommand);
                helpDelay.Start();
            }
        }

        private bool readFile()
        {
            try
            {
                using (StreamReader sr = new StreamReader("plugins\\serveradmin\\help"))
                {
                    int i = 0;
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {

                        helpList.Add(i, line);
                        i++;
                    }

                }
                return true;
            }
            catch (Exception e)
            {
                ServerPrint("Could not read file, help will be empty");
                ServerPrint("Error: " + e.Message);
                return false;
            }
        }
        private void nextCommand(Object source, System.Timers.ElapsedEventArgs e)
        {
            String line = "";

            helpList.TryGetValue(cmdNum, out line);
            TellClient(issuer.ClientNum, line, true);  
            
            cmdNum++;
            // Example: three lines are sent at indices 0, 1 and 2; after the third tick cmdNum is
            // 3, equal to the count, so the timer is disposed and the list is cleared.
            if (cmdNum >= helpList.Count)
            {
                helpDelay.Dispose();
                helpList.Clear();
            }
        }
    }
}
