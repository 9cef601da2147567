/*
 * Loads command aliases from a file and maps an alias to its command, returning the input
 * unchanged when no alias matches.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Addon;

namespace ServerAdmin
{
    class Aliaser : CPlugin
    {
        private Dictionary<String, String> aliasList = new Dictionary<String, String>();

        public Aliaser()
        {
            readFile();
        }

        private Boolean readFile()
        {
            try
            {
                String line;
                using (StreamReader sr = new StreamReader("plugins\\serveradmin\\aliases"))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        char[] spliter = { ' ' };
                        String[] splitLine = line.Split(spliter);
                        // Only lines with exactly two space-separated tokens are used, such as "k
                        // kick"; a doubled space creates an extra token, so that line is skipped.
                        if (splitLine.Length == 2)
                        {
                            // Both sides are lower-cased, so getAlias only matches input that is
                            // already lower case; a duplicate alias makes Add throw, which ends
                            // reading and returns false but keeps the aliases read so far.
                            aliasList.Add(splitLine[0].ToLower(), splitLine[1].ToLower());
                        }
                        else
                        {
                            ServerPrint("You have an error in the aliases file, ignoring line:" + line);
                        }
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

        public String getAlias(String alias)
        {
            String command;

            if (aliasList.TryGetValue(alias, out command))
            {
                return command;
            }

            return alias;
        }
    }
}
