/*
 * Keeps the immune players in a dictionary keyed by XUID, filled from the immuneplayers file when
 * constructed and written back in full each time addImmune adds someone. Each file line holds an
 * XUID followed by the player's name. isPlayerImmune reads only the dictionary, so edits to the
 * file take effect when a new instance is built.
 */
using System;
using System.Collections.Generic;
using Addon;

namespace ServerAdmin
{
    class Immunitizer : CPlugin
    {
        /// <summary>
        /// Key is the XUID that isPlayerImmune matches on; the name is kept only so it can be
        /// written back to the file.
        /// </summary>
        private Dictionary<string, string> Immunes = new Dictionary<string, string>();

        public Immunitizer()
        {
            readFile();
        }

        /// <summary>
        /// The first word of each line becomes the key and the remaining words, joined by single
        /// spaces, the name. A missing file or a duplicate key
        /// throws, which the catch reports, and entries read before the failure stay loaded.
        /// </summary>
        private bool readFile()
        {
            string line;
            char[] charSeperators = new char[] { ' ' };
            string[] sentence;
            try
            {
                string name;
                using (System.IO.StreamReader file = new System.IO.StreamReader(@"plugins\serveradmin\immuneplayers"))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        sentence = line.Split(charSeperators);
                        name = "";
                        for (var i = 1; i < sentence.Length; i++)
                        {
                            name += sentence[i];
                            if (i < sentence.Length - 1) name += " ";
                        }
                        Immunes.Add(sentence[0], name);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ServerPrint("Could not read file, No one will be immune");
                ServerPrint("Error: " + e.Message);
            }
            return false;
        }

        public void addImmune(ServerClient issuer, ServerClient client)
        {
            // Checking first keeps Add from throwing on an XUID that is already listed.
            if (isPlayerImmune(client))
            {
                TellClient(issuer.ClientNum, client.Name + " already is immune!", true);
                return;
            }
            Immunes.Add(client.XUID, client.Name);
            TellClient(client.ClientNum, "You are now an immune!", true);
            TellClient(issuer.ClientNum, "Player is now an immune!", true);
            // Rewrites the whole file from the dictionary, so it always mirrors the in-memory
            // list.
            writeFile();
        }

        private void writeFile()
        {
            try
            {
                System.IO.StreamWriter file = new System.IO.StreamWriter(@"plugins\serveradmin\immuneplayers");
                string line;
                foreach (KeyValuePair<string, string> pair in Immunes)
                {
                    line = pair.Key + " " + pair.Value;
                    file.WriteLine(line);
                }
                file.Close();
            }
            catch (Exception e)
            {
                ServerPrint("Error while writing:" + e.Message);
            }
        }

        public bool isPlayerImmune(ServerClient client)
        {
            // Only the XUID is compared; a matching name with a different XUID is not immune.
            if (Immunes.ContainsKey(client.XUID)) return true;
            return false;
        }
    }
}
