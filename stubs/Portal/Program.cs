// Starts the stand-ins of the online portal and of the race server on 127.0.0.1 and prints their addresses:
//     dotnet run --project stubs/Portal [-- <video folder> [<portal port>]]
// The race server listens on the race port of the program (9009) and takes the portal's users as accounts.
using System;
using System.IO;
using System.Threading;

namespace Stubs.Portal
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (PortalServer portal = new PortalServer())
            using (RaceServer.RaceServer race = new RaceServer.RaceServer())
            {
                if (args.Length > 0)
                    portal.Store.RLVFolder = Path.GetFullPath(args[0]);
                portal.Start(args.Length > 1 ? int.Parse(args[1]) : 0);
                race.FindAccount = portal.Store.FindAccount;
                race.Start();
                Console.WriteLine("portal:      " + portal.BaseAddress + "  (setting Config.PortalAddress)");
                Console.WriteLine("race server: " + race.Host + ":" + race.Port + "  (setting Config.OnlineServerAddress = " + race.Host + ")");
                if (portal.Store.RLVFolder != null)
                    Console.WriteLine("videos:      " + portal.Store.RLVFolder);
                Console.WriteLine("Ctrl+C ends both.");
                ManualResetEvent end = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    end.Set();
                };
                end.WaitOne();
            }
        }
    }
}
