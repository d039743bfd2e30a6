// Starts the stand-ins of the online portal (with the update server and the report service) and of the race
// server on 127.0.0.1 and prints their addresses:
//     dotnet run --project stubs/Portal [-- <video folder> [<portal port> [<installer file> <version>]]]
// A port of 0 takes a free one. The race server listens on the race port of the program (9009) and takes the
// portal's users as accounts. Given an installer file and its version, the update server offers that release
// under the program's update key.
using System;
using System.IO;
using System.Threading;

namespace Stubs.Portal
{
    public static class Program
    {
        // the update key the program sends: the value of ELLATOR's Settings.GARVATRO_UpdateKey (a placeholder)
        private const string UpdateKey = "<update-key>";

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
                if (args.Length > 2)
                    Offer(portal, args[2], args.Length > 3 ? args[3] : null);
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

        /// <summary>Publishes the installer file as version of the program, or says in one line why not.</summary>
        private static void Offer(PortalServer portal, string file, string version)
        {
            if (!File.Exists(file))
                Console.WriteLine("no update offered: no installer file " + file);
            else if (!Version.TryParse(version, out _))
                Console.WriteLine("no update offered: the version \"" + version + "\" is not one like 3.5.0.0");
            else
            {
                portal.Updates.Publish(UpdateKey, version, Path.GetFileName(file), File.ReadAllBytes(file));
                Console.WriteLine("update:      " + version + " (" + Path.GetFullPath(file) + ") at " + portal.BaseAddress + UpdateService.Path + "  (setting Config.UpdateAddress)");
            }
        }
    }
}
