// Stand-in for the program's servers (version check, sign-in, user, page config…): one HTTP server on loopback.
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public const string DefaultPrefix = "http://127.0.0.1:18765/";

        /// <summary>
        /// Serves at prefix (loopback only). dataDir holds users.json, catalogue/ and, optionally,
        /// versions.json; what is kept goes to storeDir (default dataDir/store).
        /// </summary>
        public static ServerHost Start(string prefix, string dataDir, string storeDir = null)
        {
            ServerHost host = new ServerHost(prefix, dataDir, storeDir ?? Path.Combine(dataDir, "store"));
            host.Start();
            return host;
        }

        // Server [--urls PREFIX] [--data DIR] [--store DIR]; runs until SIGINT/SIGTERM.
        public static int Main(string[] args)
        {
            string prefix = DefaultPrefix;
            string dataDir = AppContext.BaseDirectory;
            string storeDir = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--urls": prefix = args[i + 1]; break;
                    case "--data": dataDir = args[i + 1]; break;
                    case "--store": storeDir = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: Server [--urls http://127.0.0.1:PORT/] [--data DIR] [--store DIR]");
                        return 2;
                }
            }

            ManualResetEventSlim done = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            using (ServerHost host = Start(prefix, Path.GetFullPath(dataDir), storeDir == null ? null : Path.GetFullPath(storeDir)))
            {
                host.Log = Console.Out;
                Console.WriteLine("server: listening on " + host.Prefix + " (data " + host.DataDir + ", store " + host.StoreDir + ")");
                done.Wait();
            }
            return 0;
        }
    }
}
