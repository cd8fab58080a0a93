// STAND-IN: the capture host's registration tool RegAscSc.exe, which the uninstaller's KcConnectors
// module runs from a host's bin folder. It only unregisters: "/f <file> /u /s" with an .inf file
// that exists in the working folder exits 0; anything else fails.
using System;
using System.IO;
using System.Linq;

namespace RegAscSc
{
    static class Program
    {
        static int Main(string[] args)
        {
            int file = Array.IndexOf(args, "/f") + 1;
            if (0 == file || file >= args.Length || !args.Contains("/u") || !args.Contains("/s"))
            {
                Console.Error.WriteLine("Usage: RegAscSc.exe /f <file.inf> /u /s");
                return 1;
            }
            string inf = Path.Combine(Directory.GetCurrentDirectory(), args[file]);
            if (!".inf".Equals(Path.GetExtension(inf), StringComparison.OrdinalIgnoreCase) || !File.Exists(inf))
            {
                Console.Error.WriteLine("No such .inf file: " + inf);
                return 1;
            }
            Console.WriteLine("Unregistered " + inf);
            return 0;
        }
    }
}
