// Starts the data service stand-in (see DataService.cs): DataService.exe <data folder> <port>
using System;
using System.Threading;

namespace DataService
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[1], out var port))
            {
                Console.Error.WriteLine("usage: DataService.exe <data folder> <port>");
                return 1;
            }
            using (DataService.Start(args[0], port))
            {
                Console.WriteLine($"Data service stand-in on http://127.0.0.1:{port}/DataService serving {args[0]}; Ctrl+C stops it.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
