/*
 * Loads a list of banned words and tells whether a chat message contains one of them; it also lets
 * new words be added and saved back to the file. The enable flag and the word list are both set by
 * readFile, and issueWarning checks the flag before touching the list.
 */
using System;
using System.Collections.Generic;
using Addon;
using System.IO;


namespace ServerAdmin
{
    class Langfilter : CPlugin
    {
        List<String> wordList = new List<String>();
        bool useLangFilter;

        public Langfilter()
        {
            readFile();
        }

        public void addWord(String word)
        {
            // Words are stored trimmed and lower-cased, and the whole list is rewritten to the
            // file at once.
            wordList.Add(word.ToLower().Trim());
            writeFile();
        }
        private void writeFile()
        {
            try
            {
                // This overwrites the file rather than appending to it.
                StreamWriter sw = new StreamWriter("plugins\\serveradmin\\badwords");
                foreach (String s in wordList)
                {
                    sw.WriteLine(s.Trim().ToLower());
                }

                sw.Close();
            }
            catch (Exception e)
            {
                ServerPrint("Error while writing:" + e.Message);

            }
        }

        private void readFile()
        {
            if (!Boolean.TryParse(GetServerCFG("ServerAdmin", "useLangFilter", "false"), out useLangFilter))
            {
                useLangFilter = false;
                ServerPrint("Failed to read language filter settings, language filter disabled");
            }
            try
            {
                using (StreamReader sr = new StreamReader("plugins\\serveradmin\\badwords"))
                {
                    wordList = new List<string>();
                    // The setting is parsed again inside the try; a value that fails here throws,
                    // and the catch then turns the filter off.
                    useLangFilter = Boolean.Parse(GetServerCFG("ServerAdmin", "useLangFilter", "false"));
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        wordList.Add(line.ToLower());
                    }
                }
            }
            catch (Exception e)
            {
                // When the file cannot be read the filter is off, so issueWarning returns before
                // it uses wordList.
                useLangFilter = false;
                ServerPrint("Could not read file, Language filter disabled");
                ServerPrint("Error: " + e.Message);

            }
        }

        /// <summary>
        /// Matches whole words split on single spaces, ignoring case: with "idiot" listed, "You
        /// IDIOT" returns true but "idiot!" does not.
        /// </summary>
        public bool issueWarning(String message)
        {
            if (!useLangFilter)
            {
                return false;//issue no warning IF the lanfilter doesnt use the lang filter
            }

            char[] splitter = { ' ' };
            String[] words = message.Split(splitter);
            for (int i = 0; i < words.Length; i++)
            {
                foreach (String s in wordList)
                {
                    if (words[i] == null)
                    {
                        return false;
                    }
                    if (words[i].Trim().ToLower().Equals(s.Trim().ToLower()))
                    {
                        return true;                    
                    }
                }
            }
            return false;
        }
    }
}
