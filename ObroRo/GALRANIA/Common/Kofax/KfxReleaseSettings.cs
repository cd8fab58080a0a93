/*
 * Wraps the release library's setup data or per-document release data for the export code, turning
 * COM collections into arrays and tracking which host application is calling. The setup
 * constructor works out the caller from the running product, and SaveCaller stores its first
 * letter in the setup Password. The release constructors read that letter back and can open the
 * temp directory and check activation. Setup-only members use Settings and release-only members
 * use the release data, so each works only on an instance built the matching way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kofax.ReleaseLib;
using System.Windows.Forms;
using System.IO;

namespace GALRANIA.Common.Kofax
{
    internal class KfxReleaseSettings: IDisposable
    {
        private readonly bool m_CleanUp;
        internal readonly ReleaseSetupData Settings;
        private readonly ReleaseData m_ReleaseSettings;
        internal readonly KfxApplication Caller;
        private readonly ICustomProperties2 m_Properties;
        /// <summary>
        /// True only when an activation was checked and its status is Expiring or Production. It
        /// stays false when no exporter info is given.
        /// </summary>
        internal readonly bool IsExportActivated;

        internal string BatchName { get { return m_ReleaseSettings.BatchName; } }

        internal KfxReleaseSettings(ReleaseSetupData settings) : this(settings.CustomProperties)
        {
            Settings = settings;
            Caller = GetCaller(settings);
        }

        internal KfxReleaseSettings(ReleaseData settings, ExporterInfo exporterInfo) : this(settings.CustomProperties)
        {
            m_ReleaseSettings = settings;
            Caller = GetCaller(settings);
            if (null != exporterInfo)
            {
                // Opens the temp directory for this exporter's Id. TifPath later copies images
                // into it.
                TempDirectory.Open(exporterInfo.Id, 1000);
                var activation = new Activation(exporterInfo);
                if (activation.IsExpired)
                    throw new Exception("Your trial license has expired. We hope that your tests were successful and you consider buying a production license. Should you like to continue in demonstration mode, please deactivate your license.");
                // The activation's level is mapped through Utilities.GetLicenseLevel for this
                // caller. That gives None when the matching host license is not found.
                var status = activation.GetStatus(Utilities.GetLicenseLevel(activation.LicenseLevel, Caller));
                IsExportActivated = Activation.Status.Expiring == status || Activation.Status.Production == status;
            }
        }

        /// <summary>
        /// With a null exporterInfo, no temp directory is opened and no activation is checked.
        /// cleanUp alone decides whether Dispose closes the temp directory.
        /// </summary>
        internal KfxReleaseSettings(ReleaseData settings, bool cleanUp) : this(settings, (ExporterInfo)null)
        {
            m_CleanUp = cleanUp;
        }

        private KfxReleaseSettings(ICustomProperties properties)
        {
            Application.EnableVisualStyles();
            // The as cast leaves this null when the object lacks ICustomProperties2.
            m_Properties = properties as ICustomProperties2;
        }

        public void Dispose()
        {
            if (m_CleanUp)
                TempDirectory.Close();
        }

        /// <summary>
        /// Decided from the running product's name: Express, Capture for version 10., OldCapture
        /// for other versions, and TotalAgility for any other product.
        /// </summary>
        private KfxApplication GetCaller(ReleaseSetupData settings)
        {
            if ("Kofax Express" == Application.ProductName)
                return KfxApplication.Express;
            if ("Kofax Capture" == Application.ProductName)
                return Application.ProductVersion.StartsWith("10.") ? KfxApplication.Capture : KfxApplication.OldCapture;
            return KfxApplication.TotalAgility;
        }

        /// <summary>
        /// Reverses SaveCaller by returning the first KfxApplication, in enum value order, whose
        /// name starts with the Password's first character. No match throws. An empty Password
        /// throws IndexOutOfRangeException first.
        /// </summary>
        private static KfxApplication GetCaller(IReleaseData settings)
        {
            foreach (KfxApplication application in Enum.GetValues(typeof(KfxApplication)))
                if (application.ToString()[0] == settings.Password[0])
                    return application;
            throw new Exception("Caller can't be identified.");
        }

        internal void SaveCaller()
        {
            Settings.Password = Caller.ToString().Substring(0, 1);
        }

        /// <summary>
        /// Reads a property by late binding, which works on COM objects without a typed interface.
        /// The Int32 and String helpers throw InvalidCastException on any other type.
        /// </summary>
        private static object GetProperty(object obj, string propertyName)
        {
            return obj.GetType().InvokeMember(propertyName, BindingFlags.GetProperty, null, obj, null);
        }

        private static int GetPropertyInt32(object obj, string propertyName)
        {
            return (int)GetProperty(obj, propertyName);
        }

        private static string GetPropertyString(object obj, string propertyName)
        {
            return (string)GetProperty(obj, propertyName);
        }

        internal string PdfFileName()
        {
            if (null == m_ReleaseSettings.KofaxPDFFileName)
                throw new Exception("No PDF file available. Be sure to enable PDF creation in the main application.");
            return m_ReleaseSettings.KofaxPDFFileName;
        }

        /// <summary>
        /// Copies the document's images into the temp directory in the given format on every call.
        /// It returns the path named by UniqueDocumentID as eight uppercase hex digits, without
        /// extension; for example, ID 255 gives 000000FF.
        /// </summary>
        internal string TifPath(int tifFormat)
        {
            m_ReleaseSettings.ImageFiles.Copy(TempDirectory.ShortPath, tifFormat);
            return Path.Combine(TempDirectory.ShortPath, m_ReleaseSettings.UniqueDocumentID.ToString("X8"));
        }

        internal string TifFileName(int tifFormat)
        {
            return TifPath(tifFormat) + ".TIF";
        }

        internal KfxImageFileFormat[] ImageMultiPageFileFormats
        {
            get
            {
                var fileFormats = new List<KfxImageFileFormat>();
                // The using block releases the COM enumerator after the scan. Only types with a
                // non-zero MultiplePage flag are kept.
                using (var enumerator = new ComEnumerator(Settings.ImageTypes))
                    while (enumerator.MoveNext())
                        if (0 != GetPropertyInt32(enumerator.Current, "MultiplePage"))
                            fileFormats.Add(new KfxImageFileFormat(GetPropertyString(enumerator.Current, "Description"), GetPropertyInt32(enumerator.Current, "Type")));
                return fileFormats.ToArray();
            }
        }

        internal KfxIndexField[] DocumentIndexFields
        {
            get
            {
                if (null == Settings)
                    return null;
                return Settings.IndexFields.Cast<IndexField>().Select(indexField => new KfxIndexField(indexField)).ToArray();
            }
        }

        /// <summary>
        /// Maps each value's Destination to its text, then emits one entry per requested name, in
        /// the requested order. A name that is absent gets an empty string. For example, order [A,
        /// B] with only A present gives A with its value and B with an empty string. A repeated
        /// Destination makes Add throw, and a null order gives an empty array.
        /// </summary>
        internal KfxIndexValue[] SortedDocumentIndexValues(string[] indexFieldOrder)
        {
            var indexFieldValues = new Dictionary<string, string>();
            using (var enumerator = new ComEnumerator(m_ReleaseSettings.Values))
                while (enumerator.MoveNext())
                {
                    var value = (Value)enumerator.Current;
                    if (null != value)
                        indexFieldValues.Add(value.Destination, value.Value);
                }
            if (null != indexFieldOrder)
                return indexFieldOrder.Select(indexFieldName => new KfxIndexValue(indexFieldName, indexFieldValues.ContainsKey(indexFieldName) ? indexFieldValues[indexFieldName] : "")).ToArray();
            return Array.Empty<KfxIndexValue>();
        }

        internal Value[] DocumentIndexValues
        {
            get
            {
                // Keeps every item, nulls included, in collection order.
                var values = new List<Value>();
                using (var enumerator = new ComEnumerator(m_ReleaseSettings.Values))
                    while (enumerator.MoveNext())
                        values.Add((Value)enumerator.Current);
                return values.ToArray();
            }
        }

        internal string[] BatchVariableNames
        {
            get
            {
                var values = new List<string>();
                using (var enumerator = new ComEnumerator(Settings.BatchVariableNames))
                    while (enumerator.MoveNext())
                        values.Add((string)enumerator.Current);
                return values.ToArray();
            }
        }

        internal ICustomProperties2 CustomProperties { get { return m_Properties; } }
    }
}
