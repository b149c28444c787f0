using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using Taltatia.RemoteAccess.Loader.Resources;

namespace Taltatia.RemoteAccess.Loader
{
    internal class Program
    {
        private static readonly string LOCAL_FOLDER = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "TALTATIA Software", "Taltatia Remote Access");

        private static readonly string PROGRAM_DATA = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "TALTATIA Software", "Taltatia Remote Access");

        private static readonly string VERSIONS_FOLDER = Path.Combine(LOCAL_FOLDER, "Versions");
        private static readonly string LOGS_FOLDER = Path.Combine(LOCAL_FOLDER, "Logs");
        private static readonly string DEFAULT_FOLDER = Path.Combine(PROGRAM_DATA, "Default");

        private const string APP_ASSEMBLY_NAME_DLL = "Taltatia.RemoteAccess.App.dll";

        [STAThread]
        private static void Main()
        {
            if (!RemoveOldDirectoryStructure())
            {
                MessageBox.Show(Resource.corrupted_message, Resource.corrupted_header, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Must follow the cleanup, because RemoveOldDirectoryStructure can delete Versions and
            // Logs.
            CreateDefaultDirectories();

            var versions = GetVersions();

            if (versions.Length < 1)
            {
                if (!CopyDefault())
                {
                    MessageBox.Show(Resource.corrupted_message, Resource.corrupted_header, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Re-read so RunApp gets the freshly copied "0001" folder instead of the empty
                // array.
                versions = GetVersions();
            }
            RunApp(versions);
        }

        /// <summary>
        /// A version folder without the app assembly, such as one left by a failed default copy,
        /// doesn't count.
        /// </summary>
        private static string[] GetVersions()
        {
            return Directory.GetDirectories(VERSIONS_FOLDER).Where(v => File.Exists(Path.Combine(v, APP_ASSEMBLY_NAME_DLL))).ToArray();
        }

        /// <summary>
        /// Kept out of inlining and optimization so the App assembly is loaded only when this
        /// method runs, after the folder cleanup and default copy in Main.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private static void RunApp(string[] versions)
        {
            // Culture-aware string sort on full paths, so "0010" sorts after "0009" but "10" sorts
            // before "9"; version folder names must share one zero-padded width for Last() to pick
            // the newest.
            var latest = versions.OrderBy(s => s).Last();

            Application app = null;
            try
            {
                var assembly = Assembly.LoadFrom(Path.Combine(VERSIONS_FOLDER, latest, APP_ASSEMBLY_NAME_DLL));

                // Takes the first defined type named "App" in any namespace; when none exists
                // First throws, and that is logged below like a failed construction.
                app = Activator.CreateInstance(assembly.DefinedTypes.First(t => t.Name == "App").AsType(), null) as Application;

            }
            catch (Exception ex)
            {
                WriteError(ex, "Failed to instantiate App type from Taltatia.RemoteAccess.Loader");
            }

            // Null covers both a caught exception and an App type that does not derive from
            // Application.
            if (app == null)
            {
                MessageBox.Show(Resource.corrupted_message, Resource.corrupted_header, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            app.Run();
        }

        private static bool CopyDefault()
        {
            /*
             * This can be reach when a new installer have a newer version than the latest.
             * Then it will copy the default loader and be able to upgrade
             * Normally a version will exist when the loader is included in the app and run from there.
             */

            var def = Path.Combine(VERSIONS_FOLDER, "0001");
            try
            {
                // Files are overwritten, so a partially filled "0001" left by an earlier failed copy
                // is filled again.
                CopyDirectory(DEFAULT_FOLDER, def, true);
            }
            catch (Exception ex)
            {
                WriteError(ex, "Failed to copy default loader");
                return false;
            }

            // A copy that finishes without error but lacks the app assembly still counts as
            // failure, so RunApp never loads a missing file.
            if (!File.Exists(Path.Combine(def, APP_ASSEMBLY_NAME_DLL)))
            {
                WriteError(null, "Failed to copy default loader");
                return false;
            }

            return true;
        }

        public static bool RemoveOldDirectoryStructure()
        {
            // Since we haven't have a proper uninstalled for a few years there might be a few dead loader/upgraded folders.
            // To avoid someone having to manually delete something as a workaround,
            // we are allowing this to delete everything left behind from old installations.

            if (!Directory.Exists(LOCAL_FOLDER))
            {
                return true;
            }

            // The match needs a backslash separator, so it only recognizes Windows paths; finding
            // any "app"-prefixed folder under the local folder wipes the whole tree, Versions and
            // Logs included.
            var hasOldAppFolder = Directory.GetDirectories(LOCAL_FOLDER).Any(path => path.Contains(@"Taltatia Remote Access\app", StringComparison.Ordinal));

            if (!hasOldAppFolder)
            {
                return true;
            }

            try
            {
                // Everything under the local folder is deleted, not just the old folders;
                // CreateDirectory then restores the root so later steps have a place to write.
                Directory.Delete(LOCAL_FOLDER, true);
                Directory.CreateDirectory(LOCAL_FOLDER);
            }
            catch (Exception ex)
            {
                // The delete above may have removed Logs; WriteError creates it again.
                WriteError(ex, "Failed to delete old folder structure");
                return false;
            }

            return true;
        }

        public static void CreateDefaultDirectories()
        {
            Directory.CreateDirectory(VERSIONS_FOLDER);
            Directory.CreateDirectory(LOGS_FOLDER);
        }

        private static void WriteError(Exception ex, string message)
        {
            var path = Path.Combine(LOGS_FOLDER, "loader.log");
            Directory.CreateDirectory(LOGS_FOLDER);

            var msg = $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} {message}{Environment.NewLine}";

            if (ex != null)
            {
                msg += $"{ex}{Environment.NewLine}";
            }

            File.AppendAllText(path, msg);
        }

        /// <summary>
        /// Copies files first, then subfolders one level at a time; a missing source throws, and
        /// the caller catches it.
        /// </summary>
        private static void CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            var dir = new DirectoryInfo(sourceDir);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory not found: " + dir.FullName);
            }

            Directory.CreateDirectory(destinationDir);

            foreach (FileInfo file in dir.GetFiles())
            {
                string targetFilePath = Path.Combine(destinationDir, file.Name);
                file.CopyTo(targetFilePath, true);
            }

            if (recursive)
            {
                foreach (DirectoryInfo subDir in dir.GetDirectories())
                {
                    string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                    CopyDirectory(subDir.FullName, newDestinationDir, true);
                }
            }
        }
    }
}
