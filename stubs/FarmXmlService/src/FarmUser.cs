// Stand-in for the data of a farm's XML service (stubs/FarmXmlService): a user of the farm, with the password it logs on with.

namespace FarmXmlService
{
    public class FarmUser
    {
        public string Name;
        public string Domain;
        public string Password;
    }
}
