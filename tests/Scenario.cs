/*
 * Runs plugins through the server stand-in as the server joins them, in a working folder of its
 * own holding the given files, and collects the lines they print.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    class Scenario
    {
        public const string Bob = "connect 111 Bob 50";
        public const string Alice = "connect 222 Alice 80";

        readonly StringWriter printed = new StringWriter();
        readonly TextWriter output;
        readonly Host host;

        // files holds pairs of a path and its text.
        public Scenario(string plugins, params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "plugins", "serveradmin"));
            Directory.SetCurrentDirectory(folder);
            for (int i = 0; i < files.Length; i += 2)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(files[i])));
                File.WriteAllText(files[i], files[i + 1]);
            }
            output = TextWriter.Synchronized(printed);
            Console.SetOut(output);
            host = new Host(plugins.Split(' '));
        }

        public string Output
        {
            get { lock (output) return printed.ToString(); }
        }

        public Scenario Run(params string[] lines)
        {
            foreach (string line in lines)
                host.Run(line);
            return this;
        }

        public void Has(params string[] texts)
        {
            foreach (string text in texts)
                Assert.Contains(text, Output);
        }

        public int Count(string text)
        {
            return Regex.Matches(Output, Regex.Escape(text)).Count;
        }

        // For the jobs that answer from a timer or a thread.
        public void WaitFor(string text)
        {
            for (int i = 0; i < 100 && !Output.Contains(text); i++)
                Thread.Sleep(100);
            Has(text);
        }
    }
}
