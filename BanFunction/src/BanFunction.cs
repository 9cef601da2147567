/*
 * Compares the given ID against the first space-separated field of each line in the ban file,
 * returning refusal text on a match and null otherwise.
 */
using Addon;
using System;
using System.IO;

namespace BanFunction
{
    public class BanFunction : CPlugin
    {
        override public void OnServerLoad()
        {
            ServerPrint("Ban fixer loaded");
        }

        /// <summary>
        /// A missing or unreadable file is caught, printed, and treated as no match, so the player
        /// is allowed in.
        /// </summary>
        override public string OnCheckBan(string xuid)
        {
            try
            {
                String line;
                // Read the ban file line by line.
                StreamReader FILE = new StreamReader("main\\permanent.ban");
                while ((line = FILE.ReadLine()) != null)
                {
                    String[] parts = line.Split(' ');
                    // The exact, case-sensitive comparison means the line "123 cheating" matches
                    // ID "123".
                    if (parts[0].Equals(xuid))
                    {
                        FILE.Close();
                        return ("You have been banned from this server");
                    }
                }
                FILE.Close();
            }
            catch (Exception e)
            {
                ServerPrint("An error has occured:" + e.Message);

            }
            //Return null to allow connection to the server
            //XUID Could not be found in permanent ban list
            return (null);

        }
    }
}
