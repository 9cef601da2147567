using System;
using System.IO;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Smoke
    {
        [Fact]
        public void Xuid()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Host host = new Host("ServerAdmin");
            host.Run("connect 111 Bob 50");
            host.Run("say 0 !xuid");
            Assert.Contains("tell 0: ^2XUID: ^1111", output.ToString());
        }
    }
}
