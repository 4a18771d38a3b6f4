// Stand-in for the game's backend server: `dotnet run --project stubs/GameServer [port]` serves it (port from the
// argument, else env SELDETRA_SERVER_PORT, else 5080) until the process is stopped.
using System;
using System.Threading;

namespace SeldeTra.Stubs.GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SELDETRA_SERVER_PORT") ?? "5080");
            using (var server = new GameServer(port))
            {
                server.Start();
                Console.WriteLine("Game server at " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
