// Stand-in for the data of a farm's XML service (stubs/FarmXmlService): a session that a user left
// running on one of the farm's hosts, disconnected or still active, which the user may reconnect to.

namespace FarmXmlService
{
    public class FarmSession
    {
        public string User;
        public string Application;
        public string Host;
        public string Server;
        public string Id;
        public string State;
    }
}
