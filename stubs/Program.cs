// Starts the stand-ins for NMService and the web server; the data file's path may be given.
using System;
using System.IO;
using System.Threading;

namespace Stubs
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string data_path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server_data.json");
            NMService.Open();
            new WebServer(data_path).Start();
            Console.WriteLine("NMService and web server stand-ins are running");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
