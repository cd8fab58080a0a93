/*
 * Static helpers used by the uninstaller for folder lookup, registry reads, guarded file and
 * directory operations, string formatting, and removal of shortcuts and product keys. Registry
 * reads go through RegistryValue, which reads under HKEY_LOCAL_MACHINE and turns any failure into
 * an empty result. As a result, the installation-type, database and version properties built on it
 * fall back to empty or Unknown instead of throwing. The delete and create helpers refuse paths of
 * four characters or fewer to keep drive roots out of reach. CopyFile, CopyDirectory and
 * DeleteShortcut reuse those helpers. No state is kept; every member is static.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using Microsoft.Win32;

namespace Uninstaller.Common
{
    internal class Utilities
    {
        /// <summary>
        /// Success code returned by SHGetFolderPath; any other value means the fallback lookup
        /// failed.
        /// </summary>
        private const int Ok = 0;

        [DllImport("shell32.dll")]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, int cchBuffer);

        private enum Csidl
        {
            CommonStartup = 0x18
        }

        /// <summary>
        /// Selects which path GetSpecialName builds; what its param argument means depends on the
        /// member chosen.
        /// </summary>
        internal enum SpecialName
        {
            ModuleDataDirectory = 0,
            ModuleDataDataDirectory,
            ShortPathName,
            StartupMenu
        }

        /// <summary>
        /// Builds the requested path: param is the module name for the two data directories and the
        /// long path for ShortPathName, and it is ignored for StartupMenu.
        /// </summary>
        internal static string GetSpecialName(SpecialName folder, string param)
        {
            switch (folder)
            {
                case SpecialName.ModuleDataDirectory:
                {
                    // Example: param "Tool" gives <CommonApplicationData>\...\Programs\Tool.
                    return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                     @"DorreNia\Programs"),
                                        param);
                }
                case SpecialName.ModuleDataDataDirectory:
                {
                    // Builds on the case above, so param "Tool" yields that same folder with a
                    // Data subfolder appended.
                    return Path.Combine(GetSpecialName(SpecialName.ModuleDataDirectory, param), "Data");
                }
                case SpecialName.ShortPathName:
                {
                    // Paths of three characters or fewer, such as a drive root like C:\, are
                    // returned unchanged without calling the API.
                    if (3 >= param.Length)
                    {
                        return param;
                    }
                    var shortPath = new StringBuilder(256);
                    // A zero return means the call failed, and the argument-less Win32Exception
                    // picks up the error recorded through SetLastError.
                    if (0 == GetShortPathName(param, shortPath, shortPath.Capacity))
                    {
                        throw new Win32Exception();
                    }
                    return shortPath.ToString();
                }
                case SpecialName.StartupMenu:
                {
                    string startupFolder;
                    try
                    {
                        startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                        // An empty result is turned into an exception so that the catch below runs
                        // the same fallback as a failing call.
                        if (string.IsNullOrEmpty(startupFolder))
                        {
                            throw new Exception();
                        }
                    }
                    catch (Exception)
                    {
                        var startupFolderPath = new StringBuilder(260);
                        // The fallback asks the shell for the all-users Startup folder, so the
                        // result can differ from the per-user folder tried first.
                        if (Ok != SHGetFolderPath(IntPtr.Zero, (int) (Csidl.CommonStartup), IntPtr.Zero, 0, startupFolderPath))
                        {
                            throw new Exception("Unable to retrieve the Startup folder.");
                        }
                        startupFolder = startupFolderPath.ToString();
                    }
                    return startupFolder;
                }
            }
            // Reached only for a SpecialName value without a case above, such as one cast from an
            // unlisted integer.
            throw new ArgumentException(string.Format("GetSpecialName {0}.", folder.ToString()));
        }

        /// <summary>
        /// Returns the value only when it is a string, so a missing or non-string value gives null.
        /// A missing key leaves regKey null, and the resulting exception, like any other, is
        /// swallowed and yields an empty string.
        /// </summary>
        internal static string RegistryValue(string keyName, string valueName)
        {
            try
            {
                using (var regKey = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    return regKey.GetValue(valueName) as string;
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        internal enum ExpressInstallationType
        {
            Unknown = 0,
            StandAlone,
            Server,
            Client
        }

        /// <summary>
        /// Reads InstallationType first and falls back to InstallType when that is null or empty;
        /// matching is case-sensitive, and an unmatched or absent value yields Unknown.
        /// </summary>
        internal static ExpressInstallationType ExpressType
        {
            get
            {
                var type = RegistryValue(@"SOFTWARE\Kofax\Kofax Express", "InstallationType");
                if (string.IsNullOrEmpty(type))
                {
                    type = RegistryValue(@"SOFTWARE\Kofax\Kofax Express", "InstallType");
                }
                switch (type)
                {
                    case "STANDALONE":
                        return ExpressInstallationType.StandAlone;
                    case "CLIENTSERVER":
                        return ExpressInstallationType.Server;
                    case "CLIENT":
                        return ExpressInstallationType.Client;
                }

                return ExpressInstallationType.Unknown;
            }
        }

        /// <summary>
        /// Only StandAlone and Server produce a location: StandAlone builds a folder under
        /// CommonApplicationData whose name ends in the two-part version from ExpressVer, and
        /// Server reads it from the registry with a second value name as fallback. Client and
        /// Unknown give an empty string.
        /// </summary>
        internal static string ExpressDb
        {
            get
            {
                var type = ExpressType;
                switch (type)
                {
                    case ExpressInstallationType.StandAlone:
                    {
                        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                            @"Kofax\Kofax Express " + ExpressVer());
                    }
                    case ExpressInstallationType.Server:
                    {
                        var dbLocation = RegistryValue(@"SOFTWARE\Kofax\Kofax Express", "KXP_DatabaseLocation");
                        if (string.IsNullOrEmpty(dbLocation))
                        {
                            dbLocation = RegistryValue(@"SOFTWARE\Kofax\Kofax Express", "DatabasePath");
                        }
                        return dbLocation;
                    }
                }

                return string.Empty;
            }
        }

        internal static string ExpressVer()
        {
            var versionParts = ExpressVersion().Split('.');
            return 1 < versionParts.Length ? versionParts[0] + "." + versionParts[1] : versionParts[0];
        }

        /// <summary>
        /// Reads the ProductVersion of the executable in the folder stored under ApplicationPath; a
        /// null registry value or a missing file makes a call throw, and the catch turns that into
        /// an empty string.
        /// </summary>
        internal static string ExpressVersion()
        {
            try
            {
                return
                    System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(RegistryValue(@"SOFTWARE\Kofax\Kofax Express", "ApplicationPath"),
                                                                                   "KofaxExpress.exe")).
                        ProductVersion;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Deletes an existing file and waits for it to disappear; stop decides whether a missing
        /// file is an error or a no-op.
        /// </summary>
        internal static void DeleteFile(string fileName, bool stop = true)
        {
            // Do not delete root or other critical folders and files
            if (4 >= fileName.Length)
            {
                // Example: C:\a is four characters long and is refused, while C:\ab passes the
                // check.
                throw new Exception("Trying to delete a file with a very short path: " + fileName);
            }

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
                // If the file is still listed after Delete returns, the loop polls every 200 ms
                // and throws after ten sleeps, about two seconds.
                var retries = 0;
                while (File.Exists(fileName))
                {
                    if (10 <= retries)
                    {
                        throw new Exception("File still exists after successful delete.");
                    }

                    Thread.Sleep(200);

                    retries++;
                }
            }
            else
            {
                if (stop)
                {
                    throw new FileNotFoundException("Unable to delete, file not found: " + fileName);
                }
            }
        }

        /// <summary>
        /// Missing directories are ignored, and the two caught exception types end the recursive
        /// delete quietly, so the tree can be left partly removed with no error reported.
        /// </summary>
        internal static void DeleteDirectory(string directory)
        {
            // Do not delete root or other critical folders and files
            if (4 >= directory.Length)
            {
                throw new Exception("Trying to delete a directory with a very short path: " + directory);
            }
            if (Directory.Exists(directory))
            {
                try
                {
                    Directory.Delete(directory, recursive: true);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException) // Do nothing as DirectoryNotEmpty is sometimes thrown here.
                {
                }
            }
        }

        /// <summary>
        /// Creates the directory and any missing parents; an existing directory is not an error.
        /// </summary>
        internal static void CreateDirectory(string directory)
        {
            // The current-directory marker "." and the empty folder part of a relative file name
            // are skipped, so that a relative file name with no folder part does not hit the
            // short-path guard.
            if (@"." != directory && string.Empty != directory)
            {
                // Do not create root or other critical folders
                if (4 >= directory.Length)
                {
                    throw new Exception("Trying to create a directory with a very short path: " + directory);
                }

                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Because DeleteDirectory swallows its failures and CreateDirectory accepts an existing
        /// directory, entries that could not be removed stay in place.
        /// </summary>
        internal static void CreateEmptyDirectory(string directory)
        {
            DeleteDirectory(directory); // Just in case it's already here.
            CreateDirectory(directory); // Now it's created anew and empty.
        }

        /// <summary>
        /// Copies files, overwriting existing ones, then recurses into subdirectories; a missing
        /// source is a no-op. excludeFileName is matched by exact name only in the top-level
        /// directory, because the recursive calls pass null.
        /// </summary>
        internal static void CopyDirectory(string sourceDirectory, string destinationDirectory, string excludeFileName = null)
        {
            var srcInfo = new DirectoryInfo(sourceDirectory);
            if (srcInfo.Exists)
            {
                CreateDirectory(destinationDirectory);
                foreach (var fileInfo in srcInfo.GetFiles())
                {
                    if (excludeFileName == null || excludeFileName != fileInfo.Name)
                    {
                        fileInfo.CopyTo(Path.Combine(destinationDirectory, fileInfo.Name), overwrite: true);
                    }
                }
                foreach (var directoryInfo in srcInfo.GetDirectories())
                {
                    CopyDirectory(directoryInfo.FullName, Path.Combine(destinationDirectory, directoryInfo.Name), null);
                }
            }
        }

        internal enum CopyMode
        {
            DontOverwrite = 0,
            Overwrite,
            CopyIfNewer
        }

        /// <summary>
        /// Returns true when the whole source was copied or when CopyIfNewer skipped the copy, and
        /// false when the source is missing and stop is false.
        /// </summary>
        internal static bool CopyFile(string source, string destination, CopyMode copyMode = CopyMode.Overwrite, bool stop = true)
        {
            var isCopy = true;
            if (File.Exists(source))
            {
                if (CopyMode.CopyIfNewer == copyMode)
                {
                    var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(source);
                    if (!string.IsNullOrEmpty(info.FileVersion) && File.Exists(destination))
                    {
                        var destInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(destination);
                        if (!string.IsNullOrEmpty(destInfo.FileVersion) &&
                            new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart) <=
                            new Version(destInfo.FileMajorPart, destInfo.FileMinorPart, destInfo.FileBuildPart, destInfo.FilePrivatePart))
                        {
                            return true;
                        }
                    }
                }

                // The source is opened before the destination folder is made, so an unreadable
                // source fails before anything is created.
                using (var srcStream = new FileStream(source, FileMode.Open, FileAccess.Read))
                {
                    CreateDirectory(Path.GetDirectoryName(destination));

                    if (File.Exists(destination))
                    {
                        // Clearing the read-only flag lets FileMode.Create overwrite the file;
                        // with DontOverwrite, CreateNew still throws IOException because the file
                        // exists.
                        new FileInfo(destination).IsReadOnly = false;
                    }
                    using (var dstStream = new FileStream(destination, CopyMode.DontOverwrite == copyMode ? FileMode.CreateNew : FileMode.Create))
                    {
                        long size = 0;
                        int count;
                        var buffer = new byte[65536];
                        while (0 != (count = srcStream.Read(buffer, 0, buffer.Length)))
                        {
                            dstStream.Write(buffer, 0, count);
                            size += count;
                        }
                        // The number of bytes written is compared with the source length to decide
                        // the return value.
                        if (srcStream.Length == size)
                        {
                            isCopy = false;
                        }
                    }
                }
            }
            else
            {
                if (stop)
                {
                    throw new FileNotFoundException("Unable to copy, file not found: " + source);
                }
            }
            return !isCopy;
        }

        internal static string UserName
        {
            get { return Environment.UserName; }
        }

        internal static string ComputerName
        {
            get { return Dns.GetHostName(); }
        }

        /// <summary>
        /// Strips spaces and hyphens and regroups the rest into blocks of five joined by hyphens.
        /// count starts at -1 so the first block also gets five characters; for example, "AB
        /// CD-EFGHIJK" becomes "ABCDE-FGHIJ-K".
        /// </summary>
        internal static string Format(string str)
        {
            var sb = new StringBuilder();

            var count = -1;
            foreach (var ch in str.Where(ch => ' ' != ch && '-' != ch))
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

        /// <summary>
        /// Replaces each character for which char.IsControl is true, so "a\tb" with '?' becomes
        /// "a?b".
        /// </summary>
        internal static string ReplaceControlCharacters(string subject, char replacement)
        {
            var sb = new StringBuilder();
            foreach (var ch in subject)
            {
                sb.Append(char.IsControl(ch) ? replacement : ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes the shortcut from the per-user and all-users program menus under the DorreNia
        /// folder, and from both desktops.
        /// </summary>
        internal static void DeleteShortcuts(string name)
        {
            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Programs), string.Format("{0}/{1}", "DorreNia", name));
            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), string.Format("{0}/{1}", "DorreNia", name));
            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), name);
            DeleteShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), name);
        }

        /// <summary>
        /// Deletes name.lnk under directory, then walks up from its folder, removing each parent
        /// that is empty. It stops at directory itself, at a missing folder or at the first
        /// non-empty one; for example, Vendor/App removes the Vendor folder only when App.lnk was
        /// its last entry.
        /// </summary>
        private static void DeleteShortcut(string directory, string shortcutName)
        {
            var shortcutPath = Path.Combine(directory, shortcutName + ".lnk");
            Utilities.DeleteFile(shortcutPath, stop: false);
            while (true)
            {
                shortcutPath = Path.GetDirectoryName(shortcutPath);
                if (shortcutPath == directory || !Directory.Exists(shortcutPath) || 0 != Directory.GetFiles(shortcutPath).Length || 0 != Directory.GetDirectories(shortcutPath).Length)
                {
                    break;
                }
                DeleteDirectory(shortcutPath);
            }
        }

        /// <summary>
        /// Removes the product's subkey tree under the DorreNia key; CreateSubKey makes the parent
        /// key if it is missing, and a missing product key is ignored.
        /// </summary>
        internal static void UnregisterProduct(string productId)
        {
            using (var registry = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DorreNia"))
            {
                if (null != registry)
                {
                    registry.DeleteSubKeyTree(productId, throwOnMissingSubKey: false);
                }
            }
        }
    }
}
