/*
 * Removes export connectors recorded by an installer. Deserialize reads the format version and
 * hands the rest of the stream to the reading constructor, which stops at the "XX" tag. The
 * constructor parses the stream into parallel per-connector arrays. Uninstall first calls
 * ProcessProductInfo. For each qualifying connector, that method deletes its registry product
 * subtree, runs RegAscSc.exe from each bin folder it was given, removes the connector's common
 * data folder and collects a warning for each host that fails. Only afterwards does Uninstall
 * delete the recorded connector folders, so registration is undone before the files go.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Microsoft.Win32;
using Uninstaller.Common;
using Utilities = Uninstaller.Common.Utilities;

#endregion

namespace Uninstaller.Modules
{
    public class KcConnectors : IModule, ISerializable
    {
        #region Constructors

        public KcConnectors()
        {
        }

        /// <summary>
        /// Reads tagged records until the "XX" tag. Each "EC" record supplies a name, one ignored
        /// string, a string id and a folder name, then an Int32 count followed by that many key and
        /// string-array pairs. Each record appends one element to each of the four lists, so index
        /// i in every resulting array refers to the same record. Any other tag reads nothing more,
        /// so the string after it is taken as the next tag.
        /// </summary>
        public KcConnectors(int installVersion, TextDeserializer reader)
        {
            this.m_InstallVersion = installVersion;

            List<string> connectorNames = new List<string>();
            List<string> connectorStringIds = new List<string>();
            List<string> connectorFolderNames = new List<string>();
            var connectorsProductInfos = new List<List<Tuple<string, string[]>>>();
            String param;
            while ("XX" != (param = reader.ReadString()))
            {
                switch (param)
                {
                    case "EC":
                        connectorNames.Add(reader.ReadString());
                        // The second string of an "EC" record is read only to advance past it.
                        reader.ReadString();

                        connectorStringIds.Add(reader.ReadString());
                        connectorFolderNames.Add(reader.ReadString());
                        var connectorProductInfos = new List<Tuple<string, string[]>>();
                        var count = reader.ReadInt32();
                        // Pre-decrement runs the body exactly count times. For count 2 the tests
                        // are 1 >= 0, then 0 >= 0, then -1 stops, giving two pairs. A count of
                        // zero or less adds none and leaves an empty list for this connector.
                        while (--count >= 0)
                            connectorProductInfos.Add(Tuple.Create(reader.ReadString(), reader.ReadArrayString()));
                        connectorsProductInfos.Add(connectorProductInfos);
                        break;
                }
            }

            // The lists become arrays only after the terminator, replacing the empty defaults from
            // the field initializers.
            this.m_ConnectorNames = connectorNames.ToArray();
            this.m_ConnectorStringIds = connectorStringIds.ToArray();
            this.m_ConnectorFolderNames = connectorFolderNames.ToArray();
            this.m_ConnectorsProductInfos = connectorsProductInfos.ToArray();
        }

        #endregion

        #region IModule implementation

        public Guid TypeId
        {
            get { return new Guid("{4C53AD3C-A73B-441B-AD4A-CFCF96B13666}"); }
        }

        public string Label
        {
            get { return "Kofax,Export Connectors"; }
        }

        #endregion

        #region IComponent implementation

        public string Category
        {
            get { return "Module"; }
        }

        #endregion

        #region ISerializable interface

        /// <summary>
        /// Acts as a factory on a parameterless instance. It reads the Int32 format version first,
        /// and only 2000 produces a populated instance, which consumes the module's records through
        /// "XX". Any other version throws before reading further.
        /// </summary>
        public ISerializable Deserialize(TextDeserializer reader)
        {
            int version = reader.ReadInt32();

            if (version == 2000)
                return new KcConnectors(version, reader);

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
        /// Warnings start as an empty array and are replaced by the list from ProcessProductInfo.
        /// An install version other than 2000 throws, naming this module's label.
        /// </summary>
        public void Uninstall(bool silent, string expressBin, string expressDb, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            warnings = new string[0];

            if (this.m_InstallVersion == 2000)
            {
                this.ProcessProductInfo(expressBin, captureBin, totalAgilityBin, out warnings);

                //  After the connector has been unregistered, try to delete its folder.
                foreach(string connectorFolder in this.m_ConnectorFolderNames)
                    Utilities.DeleteDirectory(connectorFolder);

                return;
            }

            throw new Exception("Uninstall '" + this.Label + "': Unexpected version.");
        }

        #endregion

        #region Privates

        /// <summary>
        /// Walks the parallel arrays by index i. Within connector i, only entries keyed "CB.Id"
        /// whose first value is "0" are acted on. Each such entry must carry at least two values,
        /// the second being the registry product id. A connector with no matching entry is skipped
        /// here, though Uninstall still deletes its recorded folder. Warnings accumulate across all
        /// connectors and hosts in that order.
        /// </summary>
        private void ProcessProductInfo(string expressBin, string captureBin, string totalAgilityBin, out string[] warnings)
        {
            var warningsList = new List<string>();

            // This is the common application data root. It is also the bound at which the pruning
            // of empty parent folders stops below.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            for (int i = 0; i < this.m_ConnectorsProductInfos.Length; i++)
                foreach (var connectorProductInfo in this.m_ConnectorsProductInfos[i].Where(connectorProductInfo => "CB.Id" == connectorProductInfo.Item1))
                    if (connectorProductInfo.Item2[0] == "0")
                    {
                        //  Remove product registry information, so it won't disable 'Install' operation.
                        UnregisterProduct(connectorProductInfo.Item2[1], this.m_ConnectorNames[i]);

                        //  Connector is currently registered and must be unregistered,
                        //  before connector's folder can be deleted. A folder already removed, or
                        //  without its .inf file, gives none: the hosts then warn.
                        string infFolder =
                            Path.Combine(
                                Path.Combine(
                                    //  Application files ...
                                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                    @"DorreNia\Kofax\ExportConnectors"),
                                this.m_ConnectorStringIds[i]
                            );
                        // Only the top level of the connector's Program Files folder is searched,
                        // and the first .inf returned is used. GetFiles does not guarantee an
                        // order, so with several .inf files any one of them may be passed.
                        string infFileName = Directory.Exists(infFolder) ? Directory.GetFiles(infFolder, "*.inf", SearchOption.TopDirectoryOnly).FirstOrDefault() : null;

                        // Each host is tried on its own. A null or empty bin folder skips that
                        // host with no warning. A false result from Unregister adds a warning
                        // telling the user how to remove the connector by hand.
                        if (!String.IsNullOrEmpty(expressBin))
                            if (!this.Unregister(expressBin, infFileName))
                                warningsList.Add("To complete the uninstallation, please open the Options dialogue of Kofax Express and Remove the connector '" + this.m_ConnectorNames[i] + "' from the list of Export Connectors.");

                        if (!String.IsNullOrEmpty(captureBin))
                            if (!this.Unregister(captureBin, infFileName))
                                warningsList.Add("To complete the uninstallation, please open the Administration module of Kofax Capture and Remove the connector '" + this.m_ConnectorNames[i] + "' from the Export Connector Manager.");

                        if (!String.IsNullOrEmpty(totalAgilityBin))
                            if (!this.Unregister(totalAgilityBin, infFileName))
                                warningsList.Add("To complete the uninstallation, please unregister " + this.m_ConnectorNames[i] + " from the Kofax Total Agility export connectors.");

                        //  Delete connector files.
                        string folder = Path.Combine(
                            Path.Combine(
                                path,
                                @"DorreNia\Kofax\ExportConnectors"),
                            this.m_ConnectorStringIds[i]
                        );
                        Utilities.DeleteDirectory(folder);
                        // Empty parents of the deleted folder are removed up toward the data root.
                        // Example: with path C:\ProgramData (14 characters) and folder
                        // C:\ProgramData\A\B\C\Id, the loop deletes C, then B, then A. It stops
                        // when GetDirectoryName returns C:\ProgramData, whose length is not
                        // greater than 14. Directory.Delete is not recursive, so a parent still
                        // holding another connector's folder throws, and the catch ends pruning
                        // there.
                        try
                        {
                            while ((folder = Path.GetDirectoryName(folder)).Length > path.Length)
                                Directory.Delete(folder);
                        }
                        catch (Exception) { }
                    }

            warnings = warningsList.ToArray();
        }

        /// <summary>
        /// Deletes the product's subtree under SOFTWARE\DorreNia. It does nothing if the subtree is
        /// absent, because throwOnMissingSubKey is false. The name parameter is not used.
        /// </summary>
        private static void UnregisterProduct(string productId, string name)
        {
            using (RegistryKey rootKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DorreNia"))
                if (rootKey != null) rootKey.DeleteSubKeyTree(productId, false);
        }

        private bool Unregister(string exeBinFolder, string infFileName)
        {
            Process p;
            ProcessStartInfo info = new ProcessStartInfo
            {
                FileName = Path.Combine(exeBinFolder, "RegAscSc.exe"),
                WorkingDirectory = Path.GetDirectoryName(infFileName),
                Arguments = string.Join(" "
                    , "/f \"" + Path.GetFileName(infFileName) + "\""
                    , "/u"
                    , "/s"
                ),
                WindowStyle = ProcessWindowStyle.Hidden,
            };
            using (p = new Process { StartInfo = info })
            {
                if (!File.Exists(p.StartInfo.FileName)) return false;
                p.Start(); p.WaitForExit();
                return p.ExitCode == 0;
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Holds the install format version read by Deserialize; Uninstall acts only on 2000. It is
        /// zero on a parameterless instance.
        /// </summary>
        private readonly int m_InstallVersion;
        /// <summary>
        /// The four arrays here are parallel, one element per "EC" record. They start empty, so a
        /// parameterless instance has zero connectors.
        /// </summary>
        private readonly string[] m_ConnectorNames = new string[] { };
        private readonly string[] m_ConnectorStringIds = new string[] { };
        private readonly string[] m_ConnectorFolderNames = { };
        private readonly List<Tuple<string, string[]>>[] m_ConnectorsProductInfos = { };

        #endregion
    }
}
