using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Scratch folders, free ports and the stand-in repository server.</summary>
    internal static class Support
    {
        internal static string OutDirectory => AppDomain.CurrentDomain.BaseDirectory;

        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "obroro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A TIFF of the given number of blank 1x1 pages, with a tag so files differ.</summary>
        internal static byte[] Tiff(int pages, byte tag)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
            writer.Write(8u);
            for (int page = 0; page < pages; page++)
            {
                long start = stream.Position;
                writer.Write((ushort)3);
                foreach (ushort entryTag in new ushort[] { 256, 257, 273 })
                {
                    writer.Write(entryTag);
                    writer.Write((ushort)4);
                    writer.Write(1u);
                    writer.Write(273 == entryTag ? (uint)(start + 2 + 3 * 12 + 4) : 1u);
                }
                writer.Write(page + 1 < pages ? (uint)(start + 2 + 3 * 12 + 4 + 4) : 0u);
                writer.Write(new byte[] { tag, 0, 0, 0 });
            }
            return stream.ToArray();
        }
    }

    /// <summary>The stand-in repository server, on a free port, with a scratch repository.</summary>
    public sealed class Repository : IDisposable
    {
        internal readonly string Folder = Support.NewFolder();
        internal readonly CmisServer.Server Server;

        public Repository()
        {
            Server = new CmisServer.Server(Support.FreePort(), Folder, CmisServer.Model.Load(Path.Combine(Support.OutDirectory, "model.txt")));
            Server.Start();
        }

        internal Uri Url => new Uri(Server.Url);

        /// <summary>The properties stored beside a document, "id=value" a line.</summary>
        internal string[] Properties(string repositoryPath)
        {
            return File.ReadAllLines(Local(repositoryPath) + ".properties");
        }

        internal string Local(string repositoryPath)
        {
            return Path.Combine(new[] { Folder }.Concat(repositoryPath.Split('/')).ToArray());
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
