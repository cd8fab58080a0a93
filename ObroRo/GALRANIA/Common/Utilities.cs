/*
 * Gathers static helpers shared by the export code. They cover file and directory handling guarded
 * against very short paths, per-connector data, log and temp locations, and a hardware-based
 * machine ID. They also cover license lookups over the KfxLicenseInfo classes, key formatting,
 * host logging by late binding and date parsing. ComputerId reads the machine name and disk,
 * board, CPU and BIOS details through WMI and hashes them. Format groups hex text for both
 * ComputerId and Encrypt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using GALRANIA.Common.Kofax;

namespace GALRANIA.Common
{
    internal class Utilities
    {
        #region /* Files and Directories */

        /// <summary>
        /// Paths of three characters or fewer, such as a drive root, come back as they are.
        /// Otherwise the Windows call fills a 256-character buffer. A return of 0 means failure,
        /// and Win32Exception picks up the error code kept by SetLastError.
        /// </summary>
        internal static string GetShortPathName(string path)
        {
            if (3 >= path.Length)
                return path;
            var shortPath = new StringBuilder(256);
            if (0 == GetShortPathName(path, shortPath, shortPath.Capacity))
                throw new Win32Exception();
            return shortPath.ToString();
        }

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern int GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, int cchBuffer);

        internal enum SpecialName { ConnectorDataDirectory, ActivationFileName, ExportLogDirectory, ExportTempDirectory }

        /// <summary>
        /// Builds locations from param. Every case except ConnectorDataDirectory also creates the
        /// folder it names or lives in.
        /// </summary>
        internal static string GetSpecialName(SpecialName folder, String param)
        {
            switch (folder)
            {
                case SpecialName.ConnectorDataDirectory:
                    return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DorreNia\Kofax\ExportConnectors"), param);
                case SpecialName.ActivationFileName:
                    {
                        string fileName = Path.Combine(GetSpecialName(SpecialName.ConnectorDataDirectory, param), String.Format("{0}.CBActivation", param));
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                        return fileName;
                    }
                case SpecialName.ExportLogDirectory:
                    string logDirectory = Path.Combine(GetSpecialName(SpecialName.ConnectorDataDirectory, param), "Log");
                    Directory.CreateDirectory(logDirectory);
                    return logDirectory;
                case SpecialName.ExportTempDirectory:
                    // The temp folder is keyed by param and by the product name after ToAlphaNum.
                    // It is deleted and recreated, so each call returns an empty directory.
                    var tempDirectory = Path.Combine(Path.Combine(Path.Combine(Path.GetTempPath(), "DorreNia" + @"\Kofax\ExportConnectors"), param), System.Windows.Forms.Application.ProductName.ToAlphaNum());
                    DeleteDirectory(tempDirectory);
                    Directory.CreateDirectory(tempDirectory);
                    return tempDirectory;
                default:
                    throw new ArgumentException("GetSpecialName " + folder + ".");
            }
        }

        /// <summary>
        /// Paths of four characters or fewer throw before anything is deleted. A missing file is
        /// ignored, and IO or access errors are swallowed, so a locked file silently stays.
        /// </summary>
        internal static void DeleteFile(string fileName)
        {
            if (4 >= fileName.Length)
                throw new Exception(string.Format("Trying to delete a file with a very short path: {0}", fileName));
            if (File.Exists(fileName))
                try
                {
                    File.Delete(fileName);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        /// With allowNullorEmpty false, paths of four characters or fewer throw. With true, the
        /// length check is skipped and a null or empty path does nothing. Deletion is recursive,
        /// and IO or access errors are swallowed.
        /// </summary>
        internal static void DeleteDirectory(string directory, bool allowNullorEmpty)
        {
            if (!allowNullorEmpty && 4 >= directory.Length)
                throw new Exception(string.Format("Trying to delete a directory with a very short path: {0}", directory));
            if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
        }

        internal static void DeleteDirectory(string directory)
        {
            DeleteDirectory(directory, false);
        }

        internal static void CreateDirectory(string directory)
        {
            if (4 >= directory.Length)
                throw new Exception(string.Format("Trying to create a directory with a very short path: {0}", directory));
            Directory.CreateDirectory(directory);
        }

        #endregion /* of Files and Directories */

        #region /* System Information */

        internal class HardDrive
        {
            internal int Partitions { get; set; }
            internal string Name { get; set; }
            internal string Serial { get; set; }
        }

        /// <summary>
        /// Gives Major.Minor(Build); for example, version 2.5.1 becomes 2.5(1).
        /// </summary>
        internal static string GetAssemblyVersion(Type type)
        {
            var version = Assembly.GetAssembly(type).GetName().Version;
            return string.Format("{0}.{1}({2})", version.Major, version.Minor, version.Build);
        }

        internal static string UserName { get { return Environment.UserName; } }

        internal static string ComputerName { get { return Environment.MachineName; } }

        private static string MachineIdFile { get { return Path.GetDirectoryName(GetSpecialName(SpecialName.ActivationFileName, "MachineID")); } }

        /// <summary>
        /// Joins the machine name and hardware strings, encodes them as UTF-16, then ten times
        /// reverses the bytes and MD5-hashes them. The 16-byte hash becomes 32 hex digits, which
        /// Format turns into 38 characters. Substring(19) keeps the last 19, and a leading 3 gives
        /// a 20-character ID. Any change to one of the WMI strings changes the ID.
        /// </summary>
        internal static string ComputerId()
        {
            var fingerPrint = Encoding.Unicode.GetBytes(Environment.MachineName + DiskDriveId() + MotherBoardId() + CpuId() + BiosId());
            for (var loopCount = 0; 10 > loopCount; loopCount++)
            {
                Array.Reverse(fingerPrint);
                fingerPrint = new MD5CryptoServiceProvider().ComputeHash(fingerPrint);
            }
            return "3" + Format(BitConverter.ToString(fingerPrint)).Substring(19);
        }

        private static string DiskDriveId()
        {
            var hardDrives = new List<HardDrive>();
            foreach (ManagementObject diskDrive in new ManagementClass("Win32_DiskDrive").GetInstances())
                if (0 < GetProperty(diskDrive, "MediaType").IndexOf("Fixed hard disk", StringComparison.OrdinalIgnoreCase))
                    hardDrives.Add(new HardDrive
                    {
                        Partitions = int.TryParse(GetProperty(diskDrive, "Partitions"), out var partitions) ? partitions : 0,
                        Name = GetProperty(diskDrive, "Name"),
                        Serial = GetProperty(diskDrive, "SerialNumber")
                    });
            var lockDiskName = string.Empty;
            var lockDiskPartitionCount = -1;
            string lockDiskSerial = string.Empty;
            // Where is lazy, so each drive is tested against the values set by earlier iterations.
            // The first drive always passes because the count starts at -1. A later drive replaces
            // it when it has more partitions, or as many and a name sorting earlier, ignoring
            // case. For example, A with 2 partitions, then C and B with 3 each, ends on B. With no
            // fixed drives the serial is empty.
            foreach (var hardDrive in hardDrives.Where(hardDrive => (hardDrive.Partitions > lockDiskPartitionCount) || (hardDrive.Partitions == lockDiskPartitionCount && 0 > string.Compare(hardDrive.Name, lockDiskName, StringComparison.OrdinalIgnoreCase))))
            {
                lockDiskName = hardDrive.Name;
                lockDiskPartitionCount = hardDrive.Partitions;
                lockDiskSerial = hardDrive.Serial;
            }
            return lockDiskSerial;
        }

        private static string MotherBoardId()
        {
            // The first non-empty Manufacturer and the first non-empty SerialNumber may come from
            // different boards.
            var motherBoards = new ManagementClass("Win32_BaseBoard").GetInstances();
            var manufacturer = GetProperty(motherBoards, "Manufacturer");
            var serialNumber = GetProperty(motherBoards, "SerialNumber");
            return manufacturer + serialNumber;
        }

        private static string CpuId()
        {
            var processors = new ManagementClass("Win32_Processor").GetInstances(); ;
            var processorId = GetProperty(processors, "ProcessorId");
            var name = GetProperty(processors, "Name");
            return processorId + name;
        }

        private static string BiosId()
        {
            var bios = new ManagementClass("Win32_BIOS").GetInstances();
            var manufacturer = GetProperty(bios, "Manufacturer");
            var serialNumber = GetProperty(bios, "SerialNumber");
            return manufacturer + serialNumber;
        }

        private static string GetProperty(ManagementObject managementObject, string propertyName)
        {
            try
            {
                var value = managementObject[propertyName];
                if (value != null)
                    return value.ToString();
            }
            catch (Exception) { } // Some properties/values may not be supported and/or not available
            return string.Empty;
        }

        /// <summary>
        /// Scans instances in order and returns the first non-null value as text, or an empty
        /// string when none has one.
        /// </summary>
        private static string GetProperty(ManagementObjectCollection managementObjects, string propertyName)
        {
            foreach (ManagementObject managementObject in managementObjects)
                try
                {
                    var value = managementObject[propertyName];
                    if (value != null)
                        return value.ToString();
                }
                catch (Exception) { } // Some properties/values may not be supported and/or not available
            return string.Empty;
        }

        /// <summary>
        /// With activation level K, any application except Express gets TotalAgility's info when
        /// that is installed, else CaptureV2's; Express gets nothing. With any other level, only
        /// Express reads its license file. Missing info or any exception yields None.
        /// </summary>
        internal static CbLicenseLevel GetLicenseLevel(CbLicenseLevel activationLicenseLevel, KfxApplication application)
        {
            KfxLicenseInfo licenseInfo = null;
            try
            {
                if (CbLicenseLevel.K == activationLicenseLevel)
                {
                    if (KfxApplication.Express != application)
                    {
                        var totalAgility = new KfxLicenseInfoTotalAgility();
                        licenseInfo = totalAgility.Installed ? totalAgility : new KfxLicenseInfoCaptureV2();
                    }
                }
                else if (KfxApplication.Express == application)
                    licenseInfo = new KfxLicenseInfoExpress();
            }
            catch (Exception) { }
            return licenseInfo == null ? CbLicenseLevel.None : licenseInfo.LicenseLevel;
        }

        /// <summary>
        /// Checks CaptureV2, then TotalAgility, then Express, and returns the first licensed one as
        /// a one-element array. The array is empty when none is licensed.
        /// </summary>
        internal static KfxLicenseInfo[] GetAvailableLicenses()
        {
            KfxLicenseInfo licenseInfo;
            var capture = new KfxLicenseInfoCaptureV2();
            if (Licensed(capture))
                return new KfxLicenseInfo[] { capture };
            licenseInfo = new KfxLicenseInfoTotalAgility();
            if (Licensed(licenseInfo))
                return new KfxLicenseInfo[] { licenseInfo };
            return new List<KfxLicenseInfo> { new KfxLicenseInfoExpress() }.Where(Licensed).ToArray();
        }

        private static bool Licensed(KfxLicenseInfo licenseInfo)
        {
            return licenseInfo.Installed && !string.IsNullOrEmpty(licenseInfo.SerialNumber);
        }

        #endregion /* of System Information */

        #region /* Logging */

        private static object CallMethod(object obj, string methodName, object[] arguments)
        {
            return obj.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod, null, obj, arguments);
        }

        /// <summary>
        /// Calls the host's LogError by late binding with six arguments: three zeros, then message
        /// and stack trace joined, then caller and action joined by a colon, then a zero. A null
        /// host skips logging.
        /// </summary>
        internal static void Log(object obj, string caller, string action, Exception exc)
        {
            if (obj != null)
                CallMethod(obj, "LogError", new object[] { 0, 0, 0, exc.Message + exc.StackTrace, caller + ": " + action, 0 });
        }

        #endregion /* of Logging */

        #region /* General Globally Needed Functions */

        /// <summary>
        /// The check letter is A plus offset mod 26. The offset adds the level's numeric value, the
        /// serial length and, per character, (position times char code) mod 26, counting positions
        /// from 1. For serial AB, 65 mod 26 is 13 and 132 mod 26 is 2, so the offset is level + 2 +
        /// 15. The result is 3, the level name, the letter, then the serial. Any failure becomes
        /// one generic exception.
        /// </summary>
        internal static string KofaxId(string serialNumber, CbLicenseLevel licenseLevel)
        {
            try
            {
                var offset = (int)licenseLevel + serialNumber.Length + serialNumber.Select((ch, index) => ((index + 1) * Convert.ToInt32(ch)) % 26).Sum();
                return string.Format("3{1}{0}{2}", Convert.ToChar(Convert.ToByte('A') + (offset % 26)), licenseLevel, serialNumber); // Kofax Computer Id
            }
            catch (Exception)
            {
                throw new Exception("Unable to retrieve license information.");
            }
        }

        /// <summary>
        /// The key is the expiration number padded to five digits plus the trimmed password, as
        /// UTF-16, put through seven rounds of reverse and MD5. The hex of the hash and of the two
        /// date bytes loses its first character. Format groups the remaining 35 digits in fives,
        /// and Substring(5) drops the first group. The text after the level name therefore starts
        /// with a dash and ends with the date bytes in hex.
        /// </summary>
        internal static string Encrypt(CbLicenseLevel leadingInfo, string password, ushort expirationDate)
        {
            password = password.Trim();
            var key = Encoding.Unicode.GetBytes(string.Format("{0:D5}{1}", expirationDate, password));
            for (var loopCount = 0; 7 > loopCount; loopCount++)
            {
                Array.Reverse(key);
                key = new MD5CryptoServiceProvider().ComputeHash(key);
            }
            return leadingInfo.ToString() + Format((BitConverter.ToString(key) + BitConverter.ToString(BitConverter.GetBytes(expirationDate))).Substring(1)).Substring(5);
        }

        /// <summary>
        /// Drops spaces and dashes and starts a new dash-separated group every five kept
        /// characters; for example, AB-CD-EF-GH becomes ABCDE-FGH.
        /// </summary>
        internal static string Format(string str)
        {
            var sb = new StringBuilder();
            var count = -1;
            foreach (var ch in str)
                if (' ' != ch && '-' != ch)
                {
                    if (5 <= ++count)
                    {
                        count = 0;
                        sb.Append('-');
                    }
                    sb.Append(ch);
                }
            return sb.ToString();
        }

        #endregion /* of General Globally Needed Functions */

        /// <summary>
        /// A null array, an index at or past the end, or a null entry yields an empty name and
        /// value instead of throwing.
        /// </summary>
        internal static KfxIndexValue GetIndexField(KfxIndexValue[] values, int index)
        {
            if (null != values && index < values.Length && null != values[index])
                return values[index];
            return new KfxIndexValue(string.Empty, string.Empty);
        }

        #region /* Date Handling */

        /// <summary>
        /// Reads digits from the same positions in value as the tokens hold in the format. DD and
        /// MM take two characters, YYYY takes four, and any other character is skipped. For
        /// example, YYYYMMDD reads the year from 0–3, the month from 4–5 and the day from 6–7. A
        /// short or non-numeric part throws Invalid date. A missing token throws, and a repeated
        /// token overwrites the earlier one.
        /// </summary>
        internal static DateTime ToDate(string dateFormat, string value)
        {
            int year = -1;
            int day = -1;
            int month = -1;
            for (var count = 0; count < dateFormat.Length;)
                try
                {
                    if (count <= dateFormat.Length - 2 && "DD" == dateFormat.Substring(count, 2))
                    {
                        day = Convert.ToInt32(value.Substring(count, 2));
                        count += 2;
                    }
                    else if (count <= dateFormat.Length - 2 && "MM" == dateFormat.Substring(count, 2))
                    {
                        month = Convert.ToInt32(value.Substring(count, 2));
                        count += 2;
                    }
                    else if (count <= dateFormat.Length - 4 && "YYYY" == dateFormat.Substring(count, 4))
                    {
                        year = Convert.ToInt32(value.Substring(count, 4));
                        count += 4;
                    }
                    else
                        count++;
                }
                catch (Exception)
                {
                    throw new Exception("Invalid date: " + value + ". Expected format is " + dateFormat);
                }
            if (-1 == day || -1 == month || -1 == year)
                throw new Exception("Unexpected date format.");
            // Out-of-range parts, such as month 13, throw ArgumentOutOfRangeException from the
            // constructor without wrapping.
            return new DateTime(year, month, day);
        }

        #endregion /* of Date Handling */
    }
}
