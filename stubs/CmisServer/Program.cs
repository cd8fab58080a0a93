// STAND-IN: starts the stand-in CMIS server (see Server.cs).
using System;
using System.IO;
using System.Threading;

namespace CmisServer
{
    static class Program
    {
        /// <summary>
        /// CmisServer.exe port repository-folder [model-file] [user:password ...]
        /// </summary>
        static int Main(string[] args)
        {
            if (2 > args.Length)
            {
                Console.Error.WriteLine("Usage: CmisServer.exe <port> <repository folder> [model file] [user:password ...]");
                return 2;
            }
            int next = 2;
            string modelFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "model.txt");
            if (2 < args.Length && !args[2].Contains(":"))
                modelFile = args[next++];
            Model model = Model.Load(modelFile);
            for (; next < args.Length; next++)
            {
                int colon = args[next].IndexOf(':');
                model.Users[args[next].Substring(0, colon)] = args[next].Substring(colon + 1);
            }
            var server = new Server(int.Parse(args[0]), args[1], model);
            server.Start();
            Console.WriteLine("Serving {0} from {1}", server.Url, Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
