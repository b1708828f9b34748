// Stand-in for the licence server, which can't be had here: it ALWAYS REFUSES.
// Nothing (key, setting, date or class) makes it grant a licence.
namespace LicenceServerStandIn
{
    /// <summary>The licence server's stand-in; every request is refused.</summary>
    public class LicenceServer
    {
        /// <summary>Asks for a licence of that program and version; always false.</summary>
        public bool Request(string program, string version)
        {
            return false;
        }
    }
}
