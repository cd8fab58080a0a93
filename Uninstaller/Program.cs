using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Uninstaller.Common;

namespace Uninstaller
{
    static class Program
    {
        /// <summary>
        /// Uninstaller.exe install-record-file [/s]: asks every recorded module whether it may be
        /// removed, then removes them in the record's order and shows their warnings (printed
        /// when silent). Returns 1 with the message on an error.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            var silent = args.Any(arg => 0 == string.Compare(arg, "/s", StringComparison.OrdinalIgnoreCase));
            var recordFile = args.FirstOrDefault(arg => 0 != string.Compare(arg, "/s", StringComparison.OrdinalIgnoreCase));
            try
            {
                if (null == recordFile)
                    throw new Exception("Usage: Uninstaller.exe <install record file> [/s]");
                var record = TextDeserializer.FromFile<InstallRecord>(recordFile);
                foreach (var module in record.Modules)
                    module.IsUninstallAllowed();

                var expressBin = Utilities.RegistryValue(@"SOFTWARE\Kofax\Kofax Express", "ApplicationPath") ?? string.Empty;
                var expressDb = Utilities.ExpressDb ?? string.Empty;
                // The capture host's bin folder belongs to TotalAgility when its path names it.
                var hostBin = Utilities.RegistryValue(@"SOFTWARE\Kofax Image Products\Ascent Capture\3.0", "ExePath") ?? string.Empty;
                var totalAgility = -1 != hostBin.IndexOf("TotalAgility");
                var warnings = new List<string>();
                foreach (var module in record.Modules)
                {
                    module.Uninstall(silent, expressBin, expressDb, totalAgility ? string.Empty : hostBin, totalAgility ? hostBin : string.Empty, out var moduleWarnings);
                    warnings.AddRange(moduleWarnings);
                }
                if (0 != warnings.Count)
                    Show(silent, string.Join(Environment.NewLine + Environment.NewLine, warnings), MessageBoxIcon.Warning);
                return 0;
            }
            catch (Exception ex)
            {
                Show(silent, ex.Message, MessageBoxIcon.Error);
                return 1;
            }
        }

        private static void Show(bool silent, string message, MessageBoxIcon icon)
        {
            if (silent)
                (MessageBoxIcon.Error == icon ? Console.Error : Console.Out).WriteLine(message);
            else
                MessageBox.Show(message, "Uninstaller", MessageBoxButtons.OK, icon);
        }
    }
}
