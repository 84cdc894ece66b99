// Runs the worklist server stand-in (WorklistServer.cs) from a terminal:
//   dotnet run --project stubs/webserver -- [--url http://127.0.0.1:8080] [--user U] [--password P]
//                                           [--worklist worklist.json] [--uploads uploads]
// The web plug-in's Url setting (Cyrinor.TouchPlugWebApp.Url) points at the printed address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Cyrinor.Stubs.WebServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>
            {
                { "--url", "http://127.0.0.1:8080" },
                { "--user", "cyrinor" },
                { "--password", "cyrinor" },
                { "--worklist", Path.Combine(AppContext.BaseDirectory, "worklist.json") },
                { "--uploads", "uploads" },
            };
            for (int i = 0; i + 1 < args.Length; i += 2) { options[args[i]] = args[i + 1]; }

            await using WorklistServer server = new WorklistServer(options["--user"], options["--password"], options["--worklist"], options["--uploads"]);
            string url = await server.StartAsync(options["--url"]);
            Console.WriteLine("worklist server on " + url + " (uploads in " + Path.GetFullPath(options["--uploads"]) + "); Ctrl+C stops it");

            using SemaphoreSlim stop = new SemaphoreSlim(0);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Release(); };
            await stop.WaitAsync();
        }
    }
}
