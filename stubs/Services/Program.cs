// Stand-in for the outside services (README.md, "Stand-ins"): starts the Server on 127.0.0.1 and runs until ended.
//   Services.exe [port]   (8090 when none)
using System;
using System.Threading;

namespace Services
{
    static class Program
    {
        static void Main(string[] args)
        {
            Server server = new Server(args.Length > 0 ? int.Parse(args[0]) : 8090);
            server.Start();
            Console.WriteLine("Outside services stand-in at " + server.Address + " (TALROVIA_SERVICES)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
