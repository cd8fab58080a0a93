/*
 * Reports, for each supported host application, whether it is installed and which serial number
 * and license level apply. The abstract base fixes four read-only answers. Each subclass works
 * them out once in its constructor, and its getters only return the stored values. The Capture and
 * TotalAgility variants look for a local-machine registry key; when it is present they use this
 * machine's computed ID as serial with level K. The Express variant reads a licensing XML file and
 * maps its level through the CbLicense table.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace GALRANIA.Common.Kofax {

    internal abstract class KfxLicenseInfo
    {
        internal abstract KfxApplication Application { get; }
        internal abstract bool Installed { get; }
        internal abstract string SerialNumber { get; }
        internal abstract CbLicenseLevel LicenseLevel { get; }
    }

    internal class KfxLicenseInfoCaptureV2 : KfxLicenseInfo
    {
        private readonly bool m_Installed;
        private readonly string m_SerialNumber;
        private readonly CbLicenseLevel m_LicenseLevel;

        internal override KfxApplication Application { get { return KfxApplication.OldCapture; } }
        internal override bool Installed { get { return m_Installed; } }
        internal override string SerialNumber { get { return m_SerialNumber; } }
        internal override CbLicenseLevel LicenseLevel { get { return m_LicenseLevel; } }

        /// <summary>
        /// Starts from not installed, an empty serial and None, so a missing install keeps these
        /// defaults.
        /// </summary>
        internal KfxLicenseInfoCaptureV2()
        {
            m_Installed = false;
            m_SerialNumber = string.Empty;
            m_LicenseLevel = CbLicenseLevel.None;
            if (IsCaptureInstalled())
            {
                m_Installed = true;
                // The serial is not read from the install but computed from this machine's name
                // and hardware.
                m_SerialNumber = Utilities.ComputerId();
                m_LicenseLevel = CbLicenseLevel.K;
            }
        }

        /// <summary>
        /// True when the key exists and holds an InstallLocation value of any content. A missing
        /// key or value gives false.
        /// </summary>
        private static bool IsCaptureInstalled()
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Kofax Image Products\Ascent Capture"))
                if (registryKey != null)
                {
                    var value = registryKey.GetValue("InstallLocation");
                    if (value != null)
                        return true;
                }
            return false;
        }
    }

    internal class KfxLicenseInfoExpress : KfxLicenseInfo
    {
        private readonly bool m_Installed;
        private readonly string m_SerialNumber;
        private readonly CbLicenseLevel m_LicenseLevel;

        internal override KfxApplication Application { get { return KfxApplication.Express; } }
        internal override bool Installed { get { return m_Installed; } }
        internal override string SerialNumber { get { return m_SerialNumber; } }
        internal override CbLicenseLevel LicenseLevel { get { return m_LicenseLevel; } }

        /// <summary>
        /// Any failure, from a missing file node to a load error, is caught. Because Installed is
        /// only set after every node was read, a failed read leaves the defaults.
        /// </summary>
        internal KfxLicenseInfoExpress()
        {
            m_Installed = false;
            m_SerialNumber = string.Empty;
            m_LicenseLevel = CbLicenseLevel.None;
            try
            {
                string LicenseXmlFileName = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Kofax"), "Kofax Express Licensing"), "KofaxLicenseManager.xml");
                if (File.Exists(LicenseXmlFileName))
                {
                    var document = new XmlDocument();
                    // A null resolver stops the loader from fetching external DTDs or entities
                    // named in the file.
                    document.XmlResolver = null;
                    document.Load(LicenseXmlFileName);
                    var member = document.DocumentElement.SelectSingleNode("KofaxLicenseManager");
                    Convert.ToInt32(member.SelectSingleNode("Version").InnerText);
                    var properties = member.SelectSingleNode("Members/CurrentLicense/Members");
                    var serialNumber = properties.SelectSingleNode("SerialNumber").InnerText;
                    var licenseLevel = properties.SelectSingleNode("LicenseLevel").InnerText;
                    var licenseState = properties.SelectSingleNode("LicenseState").InnerText;
                    var productVersion = properties.SelectSingleNode("ProductVersion").InnerText;
                    m_Installed = true;
                    // A serial and level are taken only when the state equals Activated, ignoring
                    // case, and the version starts with 3. but not 3.00. Each CbLicense whose
                    // ExpressLevel1 or ExpressLevel2 equals the file's level overwrites the
                    // result, so the last match wins. Otherwise the instance reports installed
                    // with an empty serial.
                    if (0 == string.Compare(licenseState, "Activated", true) && productVersion.StartsWith("3.") && !productVersion.StartsWith("3.00."))
                        foreach (var license in CbLicense.GetLicenses())
                            if (licenseLevel == license.ExpressLevel1 || licenseLevel == license.ExpressLevel2)
                            {
                                m_SerialNumber = serialNumber;
                                m_LicenseLevel = license.Level;
                            }
                }
            }
            catch (Exception) { }
        }
    }

    internal class KfxLicenseInfoTotalAgility : KfxLicenseInfo
    {
        private readonly bool m_Installed;
        private readonly string m_SerialNumber;
        private readonly CbLicenseLevel m_LicenseLevel;

        internal override KfxApplication Application { get { return KfxApplication.TotalAgility; } }
        internal override bool Installed { get { return m_Installed; } }
        internal override string SerialNumber { get { return m_SerialNumber; } }
        internal override CbLicenseLevel LicenseLevel { get { return m_LicenseLevel; } }

        internal KfxLicenseInfoTotalAgility()
        {
            m_Installed = false;
            m_SerialNumber = string.Empty;
            m_LicenseLevel = CbLicenseLevel.None;
            if (IsTotalAgilityInstalled())
            {
                m_Installed = true;
                m_SerialNumber = Utilities.ComputerId();
                m_LicenseLevel = CbLicenseLevel.K;
            }
        }

        /// <summary>
        /// True only when the key exists and its ExePath is a string containing TotalAgility,
        /// matched case-sensitively. A non-string value fails the pattern.
        /// </summary>
        private static bool IsTotalAgilityInstalled()
        {
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Kofax Image Products\Ascent Capture\3.0"))
                if (registryKey != null)
                    if (registryKey.GetValue("ExePath") is string value && -1 != value.IndexOf("TotalAgility"))
                        return true;
            return false;
        }
    }
}
