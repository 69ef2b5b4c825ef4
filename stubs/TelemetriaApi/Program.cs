// Stand-in for the app's REST backend (cannot be reached here): runs it from the command line (`--urls`, default http://127.0.0.1:3000).
using System;
using Microsoft.Extensions.Hosting;

namespace TelemetriaApi
{
    static class Program
    {
        static void Main(string[] args)
        {
            string url = "http://127.0.0.1:3000";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i];
                else if (args[i].StartsWith("--urls=")) url = args[i].Substring("--urls=".Length);
            }
            var app = Server.Start(url);
            Console.WriteLine("TelemetriaApi (stand-in do backend) em " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }
    }
}
