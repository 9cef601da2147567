/*
 * Tracks warning counts per player XUID, turns a reason abbreviation into its full text, announces
 * each warning and reports when a player has reached the kick threshold. warnPlayer raises the
 * count and stamps an expiry time, unWarnPlayer lowers it, and a one-minute timer resets counts
 * whose expiry has passed. The three dictionaries are keyed by XUID and are shared by the public
 * calls and the timer callback, which take turns on this instance. The threshold and the
 * abbreviation table are loaded once, by the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

using Addon;

namespace ServerAdmin
{
    class Warner : CPlugin
    {
        /// <summary>
        /// Current warning count per XUID; a kick or an expiry sets the entry back to 0 instead of
        /// removing it.
        /// </summary>
        private Dictionary<String, int> playerWarnings = new Dictionary<String, int>();
        /// <summary>
        /// Lower-cased abbreviation mapped to its full reason text, filled from the warnings file.
        /// </summary>
        private Dictionary<String, String> warningsAbbr = new Dictionary<String, String>();
        /// <summary>
        /// Moment after which a player's count is reset; it is renewed on every warning, so the TTL
        /// counts from the latest one.
        /// </summary>
        private Dictionary<String, DateTime> warningTime = new Dictionary<String, DateTime>();
        private System.Timers.Timer warningTimeChecker = new System.Timers.Timer();
        private int kickWarnings;

        private double warningTTL;

        public Warner()
        {
            // Expiry is checked once a minute, so a reset can land up to a minute after the TTL
            // ends.
            warningTimeChecker.Interval = 60000;
            warningTimeChecker.Enabled = true;
            warningTimeChecker.Elapsed += new System.Timers.ElapsedEventHandler(checkWarningReset);
            warningTimeChecker.Start();

            // The TTL is in hours, as AddHours uses it; a missing or unparsable setting gives 12.
            if (!Double.TryParse(GetServerCFG("ServerAdmin", "warningTTL", "12"), out warningTTL))
            {
                warningTTL = 12;
            }
            // Also sets kickWarnings, which warnPlayer needs before its first comparison.
            readFile();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void addClient(ServerClient client)
        {
            // A count of 0 is only added when the XUID is absent, so an existing count is kept.
            if (!playerWarnings.ContainsKey(client.XUID))
            {
                playerWarnings.Add(client.XUID, 0);
            }
        }

        /// <summary>
        /// Returns true only when this warning reaches kickWarnings; the method itself only
        /// announces the kick and resets the count, leaving the kick to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool warnPlayer(ServerClient target, String reason)
        {
            int warnings = 0;
            reason = reason.Trim();
            // Example: with a file line "tk team killing", a reason of "TK" becomes "team killing
            // " with a trailing space.
            reason = reasonParser(reason);

            if (playerWarnings.TryGetValue(target.XUID, out warnings))//if player has warnings
            {
                warnings++; //increase warnings by 1 
                // Example with kickWarnings 3: a stored count of 2 becomes 3, and 3 >= 3, so the
                // kick is announced, the count goes back to 0 and the expiry is dropped.
                if (warnings >= kickWarnings)//if warnings>=kickWarnings then kick the player
                {
                    ServerSay("^2" + target.Name + " ^7has been ^1kicked for ^1" + reason, true);
                    playerWarnings.Remove(target.XUID);
                    warningTime.Remove(target.XUID);

                    playerWarnings.Add(target.XUID, 0);
                    return true;
                }
                if (warnings < kickWarnings)//if player is going to be kicked, allow the kick to set player warnings to 0, else method to set warnings
                {
                    // Remove then Add replaces the stored count with the raised one.
                    playerWarnings.Remove(target.XUID);
                    playerWarnings.Add(target.XUID, warnings);
                    if (warningTime.ContainsKey(target.XUID))
                    {
                        warningTime.Remove(target.XUID);
                    }
                    warningTime.Add(target.XUID, DateTime.Now.AddHours(warningTTL));

                    iPrintLnBold("You have been ^3Warned ^7for ^1" + reason + " ^7Warning number:^1 " + warnings, target);
                    ServerSay("^2" + target.Name + " ^7has been ^3warned for ^1" + reason + " ^7Warning number:^1 " + warnings, true);
                }
            }
            else if (!playerWarnings.TryGetValue(target.XUID, out warnings))//the player doesnt have any warnings
            {
                warnings = warnings + 1;//set num of warnings to 1
                playerWarnings.Add(target.XUID, 1);//they will definately not get kicked, as the need kickWarnings to get kicked and 1<kickWarnings    
                if (warningTime.ContainsKey(target.XUID))
                {
                    warningTime.Remove(target.XUID);
                }
                warningTime.Add(target.XUID, DateTime.Now.AddHours(warningTTL));

                iPrintLnBold("You have been ^3Warned ^7for ^1" + reason + " ^7Warning number:^1 " + warnings, target);
                ServerSay("^2" + target.Name + " ^7has been ^3warned for ^1" + reason + " ^7Warning number:^1 " + warnings, true);
            }
            return false;//weve issued a warning and considered kicking - however we havent kicked. 
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool unWarnPlayer(ServerClient target, String reason)
        {
            int warnings = 0;
            // Only a positive count is decremented; the expiry time is left as it is, so the
            // remaining warnings still reset when it passes.
            if (playerWarnings.TryGetValue(target.XUID, out warnings) && warnings > 0)//if player has warnings
            {
                ServerSay("^2" + target.Name + " ^7has ^3had a warning removed", true);
                warnings--; //decrease warnings by 1 
                playerWarnings.Remove(target.XUID);
                playerWarnings.Add(target.XUID, warnings);
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public int getWarnings(ServerClient client)
        {
            // Players never seen give 0, the same as a cleared count.
            int warnings = 0;
            if (playerWarnings.TryGetValue(client.XUID, out warnings))
            {
                return warnings;
            }
            return 0;
        }

        /// <summary>
        /// Each line is an abbreviation followed by its text, separated by single spaces; the words
        /// after the first are joined back with a space after each.
        /// </summary>
        private void readFile()
        {
            try
            {
                using (StreamReader sr = new StreamReader("plugins\\serveradmin\\warnings"))
                {
                    String line;
                    char[] spliter = { ' ' };
                    String[] splitLine;
                    String warningMsg = "";
                    int j;
                    while ((line = sr.ReadLine()) != null)
                    {
                        warningMsg = "";
                        splitLine = line.Split(spliter);
                        for (j = 1; j < splitLine.Length; j++)
                        {
                            warningMsg = warningMsg + splitLine[j] + " ";
                        }
                        // A repeated abbreviation makes Add throw, which ends reading at that
                        // line; entries already added stay usable.
                        warningsAbbr.Add(splitLine[0].ToLower(), warningMsg);
                    }
                }
            }
            catch (Exception e)
            {
                ServerPrint("Could not read file, Warnings abbreviations disabled");
                ServerPrint("Error: " + e.Message);
            }

            // This is read after the try, so the threshold is set even when the file is missing or
            // cannot be parsed.
            if (!Int32.TryParse(GetServerCFG("ServerAdmin", "kickwarnings", "3"), out kickWarnings))
            {
                kickWarnings = 3;
                ServerPrint("Failed to read the number of warnings before a kick, defaulting to 3");
            }
        }

        private String reasonParser(String reason)
        {
            String message = reason;
            // On a miss, TryGetValue leaves message null, which is why the original reason is
            // returned instead.
            if (warningsAbbr.TryGetValue(reason.ToLower(), out message))
            {
                return message;
            }
            return reason;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void checkWarningReset(Object source, System.Timers.ElapsedEventArgs e)
        {

            // Iterates over a copy so that entries can be removed from warningTime inside the
            // loop.
            foreach (KeyValuePair<String, DateTime> time in new List<KeyValuePair<String, DateTime>>(warningTime))
            {
                // A result of >= 0 means the deadline is now or has already passed.
                if (DateTime.Compare(DateTime.Now, time.Value) >= 0)
                {
                    //reset warnings
                    playerWarnings.Remove(time.Key);
                    playerWarnings.Add(time.Key, 0);
                    warningTime.Remove(time.Key);
                }
            }
        }
    }
}
