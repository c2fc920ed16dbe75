// Stand-in for the online text-to-speech service (not available here): starts it on loopback.
// Usage: dotnet run --project stubs/TtsService -- <port> ["<version>|<forced>" that GrayControl answers]
using System;
using System.Threading;

namespace TtsService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using var service = new Service(port);
            if (args.Length > 1)
            {
                service.VersionCode = args[1];
            }
            Console.WriteLine("TtsService on " + service.BaseUrl + ", files under " + service.StorageUrl + "; Ctrl+C stops it.");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
        }
    }
}
