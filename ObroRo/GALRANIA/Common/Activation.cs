/*
 * Keeps the export connector's activation code: it loads the code from a per-connector XML file,
 * checks it against the serial numbers of the installed licenses, and reports for each license
 * level whether a product runs as demo, expiring, expired or full production. Both constructors
 * call Load, which in turn calls Validate, so the properties reflect the saved file as soon as an
 * instance exists. Activate re-validates the current code and, only when it is valid and
 * unexpired, writes the file through Save and raises the static Activated event. Deactivate
 * deletes the file and raises Deactivated. The static Exporter field is shared by all instances
 * and supplies both the file name and the connector id that codes are bound to.
 */
using GALRANIA.Common.Kofax;
using System;
using System.IO;
using System.Xml;

namespace GALRANIA.Common
{
    internal class Activation
    {
        /// <summary>
        /// Member order matters: callers compare statuses with &lt; and &gt;, so Demo is the lowest
        /// status and Production the highest.
        /// </summary>
        internal enum Status
        {
            Demo,
            Expired,
            Expiring,
            Production
        };

        internal string ActivationCode { get; private set; }
        internal CbLicenseLevel LicenseLevel { get; private set; }
        internal DateTime ExpirationDate { get; private set; }
        /// <summary>
        /// Set only by Validate, once a code matches an installed serial number; it is reset to
        /// false at the start of every Load and Validate.
        /// </summary>
        internal bool IsValid { get; private set; }
        /// <summary>
        /// True when the code carries an end date rather than the open-ended value; IsExpired is
        /// then derived from that date.
        /// </summary>
        internal bool IsExpiring { get; private set; }
        internal bool IsExpired { get; private set; }

        /// <summary>
        /// Only checks that the activation file exists; it does not validate the code inside it.
        /// </summary>
        internal static bool IsActivated()
        {
            return File.Exists(LicenseFile);
        }

        private static string LicenseFile
        {
            // Recomputed on each access from the static Exporter, so Exporter must be set before
            // any file operation.
            get { return Utilities.GetSpecialName(Utilities.SpecialName.ActivationFileName, Exporter.Id); }
        }

        /// <summary>
        /// Eval licenses count as Production in this overload.
        /// </summary>
        internal Status GetStatus(CbLicenseLevel licenseLevel)
        {
            return GetStatus(licenseLevel, true);
        }

        /// <summary>
        /// Eval and None are decided before the stored code is looked at: Eval gives Production, or
        /// Demo when allowEval is false, and None gives Demo. Any other level needs a valid code
        /// whose level is at least the requested one by CbLicenseLevel's declared order; for
        /// example, a code of a lower level than the product returns Demo even if it is unexpired.
        /// </summary>
        internal Status GetStatus(CbLicenseLevel licenseLevel, bool allowEval)
        {
            switch (licenseLevel)
            {
                case CbLicenseLevel.Eval:
                    if (!allowEval)
                    {
                        return Status.Demo;
                    }
                    return Status.Production;
                case CbLicenseLevel.None:
                    return Status.Demo;
            }
            if (!IsValid || licenseLevel > LicenseLevel)
            {
                return Status.Demo;
            }
            if (IsExpired)
            {
                return Status.Expired;
            }
            return IsExpiring ? Status.Expiring : Status.Production;
        }

        /// <summary>
        /// Replaces the shared static Exporter, which affects every later instance and the static
        /// Deactivate.
        /// </summary>
        internal Activation(ExporterInfo exporter)
        {
            Exporter = exporter;
            Load();
        }

        internal Activation()
        {
            // The parameterless form depends on an earlier constructor call or assignment having
            // set the static Exporter.
            if (Exporter == null)
            {
                throw new Exception("Missing Export Connector Info.");
            }
            Load();
        }

        // Retrieve the saved activation code, if any
        private void Load()
        {
            // Defaults are set first, so any failure below leaves an empty, invalid, demo-level
            // state.
            ActivationCode = string.Empty;
            LicenseLevel = CbLicenseLevel.None;
            ExpirationDate = DateTime.Now;
            IsValid = IsExpiring = IsExpired = false;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(LicenseFile);
                XmlNode exportConnectorNode = doc.DocumentElement.SelectSingleNode("ExportConnector");
                int version = Convert.ToInt32(exportConnectorNode.SelectSingleNode("Version").InnerText);
                XmlNode memberNode = exportConnectorNode.SelectSingleNode("Members");
                // Only format version 1 is understood; any other version is thrown and swallowed,
                // leaving the defaults.
                if (version == 1)
                {
                    // A file written for a different connector id is ignored, leaving
                    // ActivationCode empty, which Validate then rejects.
                    if (Exporter.Id == memberNode.SelectSingleNode("Connector").InnerText)
                    {
                        ActivationCode = memberNode.SelectSingleNode("ActivationCode").InnerText;
                    }
                }
                else
                {
                    throw new Exception();
                }
                Validate(ActivationCode);
            }
            catch (Exception ex)
            {
                // Validate wraps every rejection in this message, so any stored code that fails
                // validation sets IsExpired; a missing or malformed file only leaves the defaults.
                if (ex.Message.StartsWith("This activation code is invalid:"))
                {
                    IsExpired = true;
                }
            }
        }

        // Save the activation code
        internal void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            // The element layout written here is the one Load reads back:
            // SerializedRoot/ExportConnector with Version, and Members holding Connector and
            // ActivationCode.
            XmlNode exportConnectorNode = doc.AppendChild(doc.CreateElement("SerializedRoot")).AppendChild(doc.CreateElement("ExportConnector"));
            exportConnectorNode.AppendChild(doc.CreateElement("Version")).InnerText = "1";
            XmlNode memberNode = exportConnectorNode.AppendChild(doc.CreateElement("Members"));
            memberNode.AppendChild(doc.CreateElement("Connector")).InnerText = Exporter.Id;
            memberNode.AppendChild(doc.CreateElement("ActivationCode")).InnerText = ActivationCode;
            doc.Save(LicenseFile);
        }

        internal void Validate(string activationCode)
        {
            // The trimmed code is stored even if it fails validation below.
            ActivationCode = activationCode.Trim();
            LicenseLevel = CbLicenseLevel.None;
            ExpirationDate = DateTime.Now;
            IsValid = IsExpiring = IsExpired = false;

            try
            {
                // Code must be valid
                if (37 != ActivationCode.Length)
                {
                    throw new Exception();
                }

                // Code must specify the license level
                CbLicenseLevel licenseLevel = (CbLicenseLevel)Enum.Parse(typeof(CbLicenseLevel), ActivationCode.Substring(0, 1));

                // Code must specify a valid expiration date
                UInt16 date = BitConverter.ToUInt16(new[] { byte.Parse(ActivationCode.Substring(33, 2), System.Globalization.NumberStyles.HexNumber), byte.Parse(ActivationCode.Substring(35, 2), System.Globalization.NumberStyles.HexNumber) }, 0);

                // Code must correspond to a valid serial number on this kofax setup
                string validSerialNumber = string.Empty;
                // The first character of the code selects the level through Enum.Parse. Characters
                // 33 to 36 hold two hex bytes, which BitConverter combines into a 16-bit date
                // value in machine byte order. Each installed license is then tried, and the code
                // is accepted only if it equals the encrypted form of the level, the
                // serial-derived id plus the connector id, and that date.
                foreach (KfxLicenseInfo licenseInfo in Utilities.GetAvailableLicenses())
                {
                    // A failure on one license skips only that license; the search continues with
                    // the next.
                    try
                    {
                        string serialNumber = licenseInfo.SerialNumber;

                        // Check for Capture Pro or Enterprise V3
                        string kofaxId = Utilities.KofaxId(serialNumber, licenseLevel);
                        if (ActivationCode == (Utilities.Encrypt(licenseLevel, kofaxId + Exporter.Id, date)))
                        {
                            validSerialNumber = serialNumber;
                            break;
                        }

                        // Check for other versions
                        if (licenseInfo is KfxLicenseInfoCaptureV2)
                        {
                            // This second comparison runs only for KfxLicenseInfoCaptureV2
                            // entries.
                            kofaxId = Utilities.KofaxId(serialNumber, licenseLevel);
                            if (ActivationCode == (Utilities.Encrypt(licenseLevel, kofaxId + Exporter.Id, date)))
                            {
                                validSerialNumber = serialNumber;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // No match on any installed license rejects the code.
                if (string.IsNullOrEmpty(validSerialNumber))
                {
                    throw new Exception();
                }

                // This is a valid code
                LicenseLevel = licenseLevel;
                IsValid = true;

                // Process the code expiration date
                IsExpiring = date != 45678;
                // Any date value other than 45678 marks the code as time-limited; 45678 leaves
                // ExpirationDate at the current time and IsExpiring false.
                if (IsExpiring)
                {
                    // The last two decimal digits give the year after 2000, and the rest give the
                    // day of that year, ending at 23:59:59; for example, 1507 gives day 15 of the
                    // seventh year after 2000.
                    ExpirationDate = new DateTime(2000 + (date % 100), 1, 1, 23, 59, 59).AddDays((date / 100) - 1);
                    // Expiry is checked against the local clock only at validation time; an
                    // instance does not update IsExpired later.
                    if (DateTime.Now >= ExpirationDate)
                    {
                        IsExpired = true;
                    }
                }
            }
            catch (Exception)
            {
                // Every failure, including a bad level character or bad hex date bytes, surfaces
                // as this one message, which Load matches by its prefix.
                throw new Exception(string.Format("This activation code is invalid: {0}", activationCode));
            }
        }

        internal void Activate()
        {
            // Validate throws on a bad code, so the exception reaches the caller and nothing is
            // saved.
            Validate(ActivationCode);
            if (IsValid && !IsExpired)
            {
                Save();
                if (null != Activated)
                {
                    Activated(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Static, so handlers stay attached across instances until they are removed.
        /// </summary>
        internal static event EventHandler Activated;

        /// <summary>
        /// Works without an instance; when no file exists it does nothing and raises no event.
        /// </summary>
        internal static void Deactivate()
        {
            if (File.Exists(LicenseFile))
            {
                File.Delete(LicenseFile);
                if (null != Deactivated)
                {
                    Deactivated(null, new EventArgs());
                }
            }
        }

        internal static event EventHandler Deactivated;

        internal static ExporterInfo Exporter;
    }
}
