// Stand-in for a farm's XML service (stubs/FarmXmlService): starts FarmServer on
// 127.0.0.1:<port> with the users and resources of a data file, until Ctrl+C or kill.
//   mono FarmXmlService.exe <port> [farm.xml]
using System;
using System.IO;
using System.Threading;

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
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new FarmServer(int.Parse(args[0]), FarmData.Load(data)))
            {
                Console.WriteLine("Farm XML service listening on http://127.0.0.1:{0}/", server.Port);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
