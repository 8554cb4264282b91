// Stand-in for a gateway appliance's authentication callback web service (stubs/GatewayCallbackService):
// starts CallbackServer on 127.0.0.1:<port> with the gateway sessions of a data file, until Ctrl+C or kill.
//   mono GatewayCallbackService.exe <port> [sessions.txt]
using System;
using System.IO;
using System.Threading;

namespace GatewayCallbackService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: GatewayCallbackService <port> [sessions file]");
                return 2;
            }

            string sessions = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sessions.txt");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new CallbackServer(int.Parse(args[0]), sessions))
            {
                Console.WriteLine("Gateway callback service listening on {0}", server.Url);
                stop.WaitOne();
            }

            return 0;
        }
    }
}
