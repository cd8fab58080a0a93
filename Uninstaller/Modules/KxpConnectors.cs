/*
 * Removes export connectors installed into a host bin folder, working from per-connector records
 * parsed from a version-2000 stream. Uninstall deletes each recorded connector file under the bin
 * folder's ExportConnectors subfolder, along with any matching .resources.dll in its language
 * subfolders, then calls ProcessProductInfo. That method makes two passes over the connectors. The
 * first deletes extra files listed under "CB.Exp.Bin", plus those under "CB.Exp.Bin.DelIfLast"
 * when no other connector's product key remains. The second deletes registry product subtrees and
 * common data folders. Delete removes listed files and prunes the folders they leave empty.
 */
#region using

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Win32;
using Uninstaller.Common;
using Utilities = Uninstaller.Common.Utilities;

#endregion

namespace Uninstaller.Modules
{
    public class KxpConnectors : IModule, ISerializable
    {
        #region Constructors

        public KxpConnectors()
        {
        }

        /// <summary>
        /// Parses "EC" records until "XX". Each record holds a name, one ignored string, a string
        /// id, a string array of connector file names, then an Int32 count of key and string-array
        /// pairs. Names, string ids and product-info lists gain one element per record and stay
        /// parallel. File names from all records go into one flat list, so m_ConnectorFileNames is
        /// not indexed by connector. Unknown tags read nothing further.
        /// </summary>
        public KxpConnectors(int installVersion, TextDeserializer reader)
        {
            this.m_InstallVersion = installVersion;

            List<string> connectorNames = new List<string>();
            List<string> connectorStringIds = new List<string>();
            List<string> connectorFileNames = new List<string>();
            var connectorsProductInfos = new List<List<Tuple<string, string[]>>>();

            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "EC":
                        connectorNames.Add(reader.ReadString());
                        reader.ReadString();

                        connectorStringIds.Add(reader.ReadString());
                        connectorFileNames.AddRange(reader.ReadArrayString());
                        var connectorProductInfos = new List<Tuple<string, string[]>>();
                        var count = reader.ReadInt32();
                        // The body runs count times; zero or a negative count gives an empty list
                        // for the connector.
                        while (--count >= 0)
                            connectorProductInfos.Add(Tuple.Create(reader.ReadString(), reader.ReadArrayString()));
                        connectorsProductInfos.Add(connectorProductInfos);
                        break;
                }
            }

            this.m_ConnectorNames = connectorNames.ToArray();
            this.m_ConnectorStringIds = connectorStringIds.ToArray();
            this.m_ConnectorFileNames = connectorFileNames.ToArray();
            this.m_ConnectorsProductInfos = connectorsProductInfos.ToArray();
        }

        #endregion

        #region IModule implementation

        public Guid TypeId
        {
            get { return new Guid("{CB5E2A76-B62F-4D02-8DC0-978E69857486}"); }
        }

        public string Label
        {
            get { return "Express,Export Connectors"; }
        }

        #endregion

        #region IComponent implementation

        public string Category
        {
            get { return "Module"; }
        }

        #endregion

        #region ISerializable interface

        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new KxpConnectors(version, reader);

            throw new Exception("Deserialization: Unexpected version.");
        }

        public void Serialize(TextSerializer writer)
        {
            throw new Exception();
        }

        #endregion

        #region Public methods

        public void IsUninstallAllowed()
        {
        }

        /// <summary>
        /// Only install version 2000 is handled, and any other throws. Warnings stay empty on every
        /// path.
        /// </summary>
        public void Uninstall(bool silent, string expressBin, string expressDb, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            warnings = new string[0];

            if (this.m_InstallVersion == 2000)
            {
                // If the Express bin folder is absent, no file is removed there, but the registry
                // entries and data folders still are.
                if (!Directory.Exists(expressBin)) { ProcessProductInfo(expressBin); return; }

                // Each recorded file name is taken relative to the bin folder's ExportConnectors
                // subfolder.
                string connectorPath = Path.Combine(expressBin, "ExportConnectors");
                foreach (string connectorFileName in this.m_ConnectorFileNames)
                {
                    Utilities.DeleteFile(Path.Combine(connectorPath, connectorFileName), false);

                    //  Find all possible language resource folders ...
                    var dllFilePath = Path.Combine(connectorPath, connectorFileName);
                    // The satellite name keeps only the file name, so a recorded file Sub\Conn.dll
                    // becomes Conn.resources.dll. That name is looked for directly inside every
                    // subfolder of expressBin matching "*.", and only existing copies are deleted.
                    var dllName = Path.ChangeExtension(Path.GetFileName(dllFilePath), ".resources.dll");
                    foreach (var dllFileName in Directory.GetDirectories(expressBin, "*.")
                        //  and concatenate .resources.dll filename on each folder ...           
                        .Select(languageFolder => Path.Combine(languageFolder, dllName))
                        //  and use only those that exist ...
                        .Where(dllFileName => File.Exists(dllFileName)))
                        //  and delete them ...
                        Utilities.DeleteFile(dllFileName, true);
                }

                // Registry and data cleanup runs after the bin files are gone, the same call made
                // when the bin folder is absent.
                ProcessProductInfo(expressBin);

                return;
            }

            throw new Exception("Uninstall '" + this.Label + "': Unexpected version.");
        }

        /// <summary>
        /// Runs two passes whose order matters. During the first pass, every connector's product
        /// subtree still exists, which is why the DelIfLast check excludes this connector's own
        /// CB.Id product ids. The second pass then deletes those subtrees. Extra files are deleted
        /// from expressBin, which Delete skips when that folder does not exist.
        /// </summary>
        private void ProcessProductInfo(string expressBin)
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            for (int i = 0; i < this.m_ConnectorsProductInfos.Length; i++)
                foreach (var connectorProductInfo in this.m_ConnectorsProductInfos[i])
                    switch (connectorProductInfo.Item1)
                    {
                        // Item2 lists the file names, relative to expressBin, that are deleted
                        // with no further check.
                        case "CB.Exp.Bin":
                            //  Express bin folder.
                            Delete(expressBin, connectorProductInfo.Item2);
                            break;

                        // Shared files are deleted only when no product key under SOFTWARE\DorreNia,
                        // other than this connector's own, still has Category "Express,Export
                        // Connectors". The break leaves only the inner loop. Any registry error
                        // leaves the files in place.
                        case "CB.Exp.Bin.DelIfLast":
                            try
                            {
                                //  Check if it is the only Export Connector (in Express and Capture) on the system.
                                var thisIsTheLast = true;
                                using (var rootKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DorreNia"))
                                    if (rootKey != null)
                                        foreach (string productId in rootKey.GetSubKeyNames())
                                            using (var productKey = rootKey.OpenSubKey(productId))
                                                if ("Express,Export Connectors" == productKey.GetValue("Category") as string
                                                    && !this.m_ConnectorsProductInfos[i].Any(info => "CB.Id" == info.Item1 && 0 == string.Compare(productId, info.Item2[1], StringComparison.OrdinalIgnoreCase)))
                                                {
                                                    thisIsTheLast = false;
                                                    break;
                                                }
                                if (thisIsTheLast)
                                    Delete(expressBin, connectorProductInfo.Item2);
                            }
                            catch (Exception) { }
                            break;
                    }

            // Second pass: only CB.Id entries whose first value is "0" are processed. Each needs
            // at least two values, the second being the registry product id.
            for (int i = 0; i < this.m_ConnectorsProductInfos.Length; i++)
                foreach (var connectorProductInfo in this.m_ConnectorsProductInfos[i].Where(connectorProductInfo => "CB.Id" == connectorProductInfo.Item1))
                    if (connectorProductInfo.Item2[0] == "0")
                    {
                        //  Remove product registry information, so it won't disable 'Install' operation.
                        UnregisterProduct(connectorProductInfo.Item2[1], this.m_ConnectorNames[i]);

                        //  Delete connector files.
                        var folder = Path.Combine(
                            //  User configuration files ...
                            Path.Combine(
                                path,
                                @"DorreNia\Express\ExportConnectors"),
                            this.m_ConnectorStringIds[i]
                        );
                        Utilities.DeleteDirectory(folder);
                        try
                        {
                            // Empty parents are removed up to, but not including, the common data
                            // root. For path C:\ProgramData and folder C:\ProgramData\A\B\C\Id,
                            // the loop tries C, then B, then A. A non-empty parent makes
                            // Directory.Delete throw, and the catch ends pruning.
                            while ((folder = Path.GetDirectoryName(folder)).Length > path.Length)
                                Directory.Delete(folder);
                        }
                        catch (Exception) { }
                    }
        }

        /// <summary>
        /// Opens the product root key under HKEY_LOCAL_MACHINE, creating it if absent, and removes
        /// the product id's subtree. A missing subtree is ignored because throwOnMissingSubKey is
        /// false.
        /// </summary>
        private static void UnregisterProduct(string productId, string name)
        {
            using (RegistryKey rootKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DorreNia"))
                if (rootKey != null) rootKey.DeleteSubKeyTree(productId, false);
        }

        /// <summary>
        /// Deletes each listed file relative to destinationFolder, then its emptied parent folders,
        /// stopping at destinationFolder itself. Example: destinationFolder C:\Bin with file
        /// a\b\f.dll deletes C:\Bin\a\b\f.dll, then tries C:\Bin\a\b and C:\Bin\a. It stops at
        /// C:\Bin because that length is not greater. A non-empty folder makes Directory.Delete
        /// throw, which ends pruning for that file only.
        /// </summary>
        private static void Delete(string destinationFolder, string[] fileNames)
        {
            // A missing folder has no files to delete (an empty name would make them relative).
            if (!Directory.Exists(destinationFolder)) return;
            foreach (var fileName in fileNames)
            {
                //  Delete the file ...
                var file = Path.Combine(destinationFolder, fileName);
                Utilities.DeleteFile(file, false);
                //  And the folder, if it is empty ...
                try
                {
                    while ((file = Path.GetDirectoryName(file)).Length > destinationFolder.Length)
                        Directory.Delete(file);
                }
                catch (Exception) { }
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Names, string ids and product-info lists are parallel per "EC" record, while file names
        /// are flattened across records. All of them start empty for a parameterless instance.
        /// </summary>
        private readonly int m_InstallVersion;
        private readonly string[] m_ConnectorNames = { };
        private readonly string[] m_ConnectorStringIds = { };
        private readonly string[] m_ConnectorFileNames = { };
        private readonly List<Tuple<string, string[]>>[] m_ConnectorsProductInfos = { };

        #endregion
    }
}
