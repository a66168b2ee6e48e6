// Stand-in for the app's backend: runs BackendServer alone (`dotnet run --project stubs/Server -- --port N`).
using System;
using System.Threading;

namespace Ixvalin.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = BackendServer.DefaultPort;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[++i], out port))
                {
                    continue;
                }
                Console.Error.WriteLine("usage: Server [--port N]");
                return 2;
            }
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new BackendServer())
            {
                server.Start(port);
                Console.WriteLine("Server stand-in listening on " + server.BaseUrl + " (Ctrl+C stops it)");
                stop.Wait();
            }
            return 0;
        }
    }
}
