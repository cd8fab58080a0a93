// STAND-IN: the capture host's part, and no more. It loads the connector ObroRo.dll from its own
// folder, creates the class whose ProgId attribute is ObroRo.Setup or ObroRo.Export (as creation
// by ProgId would) and drives it late-bound with the stand-in Kofax.ReleaseLib objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Kofax.ReleaseLib;
using Microsoft.Win32;

namespace CaptureHost
{
    public static class Program
    {
        private static readonly string[] ResultNames = { "KFX_REL_SUCCESS", "KFX_REL_ERROR", "KFX_REL_UNSUPPORTED" };

        /// <summary>
        /// CaptureHost.exe setup batch-class-file
        /// CaptureHost.exe action batch-class-file action-name [action-name ...]
        /// CaptureHost.exe export batch-class-file batch-folder
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (2 > args.Length || ("setup" != args[0] && "action" != args[0] && "export" != args[0]) || ("setup" != args[0] && 3 > args.Length))
            {
                Console.Error.WriteLine("Usage: CaptureHost.exe setup <batch class file> | action <batch class file> <KfxActionValue name>... | export <batch class file> <batch folder>");
                return 2;
            }
            Register();
            string batchClassFile = args[1];
            ReleaseSetupData setup = BatchClass.Load(batchClassFile);
            setup.Applied += (sender, e) => BatchClass.Save(batchClassFile, setup);
            int result;
            switch (args[0])
            {
                case "setup":
                    result = Setup(setup);
                    break;
                case "action":
                    result = args.Skip(2).Select(action => Action(setup, (KfxActionValue)Enum.Parse(typeof(KfxActionValue), action))).Max();
                    break;
                default:
                    result = Export(setup, args[2]);
                    break;
            }
            // Under Mono the runtime can abort at exit while a closed connection's socket work is
            // still queued: a short pause lets it finish.
            System.Threading.Thread.Sleep(100);
            return result;
        }

        /// <summary>
        /// Registers this host as the installed capture product, as the product's installation does:
        /// its folder, where the connector's licence code looks for it.
        /// </summary>
        public static void Register()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Kofax Image Products\Ascent Capture"))
                key.SetValue("InstallLocation", AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>Creates the class of the connector that has this ProgId.</summary>
        public static dynamic Create(string progId)
        {
            Assembly connector = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ObroRo.dll"));
            Type type = connector.GetTypes().Single(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == progId);
            return Activator.CreateInstance(type);
        }

        private static int Report(string call, object result)
        {
            Console.WriteLine("{0}: {1}", call, ResultNames[(int)result]);
            return (int)result;
        }

        public static int Setup(ReleaseSetupData setup)
        {
            dynamic script = Create("ObroRo.Setup");
            script.SetupData = setup;
            int result = Report("OpenScript", script.OpenScript());
            if (0 == result)
                result = Report("RunUI", script.RunUI());
            setup.Messages.ForEach(Console.WriteLine);
            Report("CloseScript", script.CloseScript());
            return result;
        }

        public static int Action(ReleaseSetupData setup, KfxActionValue action)
        {
            dynamic script = Create("ObroRo.Setup");
            script.SetupData = setup;
            string data1 = string.Empty, data2 = string.Empty;
            setup.Messages.Clear();
            int result = Report("ActionEvent " + action, script.ActionEvent(ref action, ref data1, ref data2));
            setup.Messages.ForEach(Console.WriteLine);
            return result;
        }

        /// <summary>
        /// Releases each multi-page TIFF of the batch folder, in name order, with the index values
        /// of the text file beside it ("Name=value" lines) and the PDF beside it when there is one.
        /// </summary>
        public static int Export(ReleaseSetupData setup, string batchFolder)
        {
            dynamic script = Create("ObroRo.Export");
            int failed = Report("OpenScript", script.OpenScript());
            string batchName = Path.GetFileName(Path.GetFullPath(batchFolder).TrimEnd(Path.DirectorySeparatorChar));
            string[] documents = Directory.GetFiles(batchFolder, "*.tif").OrderBy(file => file, StringComparer.Ordinal).ToArray();
            for (int i = 0; i < documents.Length; i++)
            {
                string text = Path.ChangeExtension(documents[i], ".txt"), pdf = Path.ChangeExtension(documents[i], ".pdf");
                var values = new Dictionary<string, string>();
                if (File.Exists(text))
                {
                    foreach (string line in File.ReadAllLines(text).Where(l => l.Contains("=")))
                        values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                var data = new ReleaseData(setup, batchName, i + 1, documents[i], File.Exists(pdf) ? pdf : null, values);
                script.DocumentData = data;
                int result = Report("ReleaseDoc " + Path.GetFileName(documents[i]), script.ReleaseDoc());
                data.Messages.ForEach(Console.WriteLine);
                failed = Math.Max(failed, result);
            }
            Report("CloseScript", script.CloseScript());
            return failed;
        }
    }
}
