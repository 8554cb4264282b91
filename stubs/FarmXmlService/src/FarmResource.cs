// Stand-in for the data of a farm's XML service (stubs/FarmXmlService): an application, desktop or document that the farm publishes to some of its users.
using System.Collections.Generic;

namespace FarmXmlService
{
    public class FarmResource
    {
        public string Name;
        public string Title;
        public string Folder;
        public string Description;
        public bool IsDesktop;
        public string ContentAddress;
        public string[] Extensions;
        public string Server;
        public string Machine;
        public string IconColour;
        public HashSet<string> Users;
    }
}
