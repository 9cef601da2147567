/*
 * Stand-in for the plugin API's connected player; the host (stubs/Server) fills it in.
 */
namespace Addon
{
    public class ServerClient
    {
        public int ClientNum { get; set; }
        public string Name { get; set; }
        public string XUID { get; set; }
        public int Ping { get; set; }
    }
}
