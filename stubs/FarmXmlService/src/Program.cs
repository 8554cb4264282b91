// Stand-in for a farm's XML service (stubs/FarmXmlService): starts FarmServer on
// 127.0.0.1:<port> with the users and resources of a data file, until the input closes.
//   mono FarmXmlService.exe <port> [farm.xml]
using System;
using System.IO;

namespace FarmXmlService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FarmXmlService <port> [farm data file]");
                return 2;
            }
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "farm.xml");
            using (var server = new FarmServer(int.Parse(args[0]), FarmData.Load(data)))
            {
                Console.WriteLine("Farm XML service listening on http://127.0.0.1:{0}/ (Ctrl+D to stop)", server.Port);
                while (Console.In.ReadLine() != null)
                {
                }
            }
            return 0;
        }
    }
}
