/*
 * Resolves what to launch for a saved connection: the executable path and its argument string. For
 * the TALTATIA connection type, GetTaltatiaExePath supplies the loader path and the arguments are
 * built from the connection's fields as directives. For any other type, FindExecutable locates the
 * first word of ExeParams on disk and the rest is passed through as arguments. Both lookups keep
 * static caches shared across calls, and a cached path is used only while its file still exists.
 * SplitIp separately divides an address into a host and an optional port.
 */
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Utils.Connections
{
    internal static class ConnectionUtils
    {
        /// <summary>
        /// Maps the executable name, exactly as passed to FindExecutable, to the full path found
        /// for it; keys compare case-sensitively, so "SSMS.exe" and "ssms.exe" are cached
        /// separately.
        /// </summary>
        private static readonly Dictionary<string, string> pathsToExes = new Dictionary<string, string>();

        public static (string ip, int? port) SplitIp(string ip)
        {
            var arr = ip.Split(':');

            if (arr.Length > 1)
            {
                if (int.TryParse(arr[1], out var connectionPort))
                {
                    return (arr[0], connectionPort);
                }
            }

            return (arr[0], null);
        }

        /// <summary>
        /// The TALTATIA arguments are concatenated in a fixed order: restart directive, server
        /// address, user, password, extra ExeParams, then the connection Id, and each optional part
        /// is skipped when empty.
        /// </summary>
        public static (string exePath, string exeArgs) GetExePathAndArgs(this vmFirmConnection firmConnection)
        {
            if (firmConnection.ConnectionType == ConnectionType.TALTATIA)
            {
                var exePath = GetTaltatiaExePath();
                var exeArgs = "#NO_KSWXXX_RESTART;";
                if (!string.IsNullOrEmpty(firmConnection.IpAddress))
                {
                    exeArgs += EncryptionExtensions.EncodeServerAddress(firmConnection.IpAddress).ToDirective("SA");
                }

                if (!string.IsNullOrEmpty(firmConnection.Username))
                {
                    exeArgs += firmConnection.Username.ToDirective("U");
                }

                // The password is appended only when it has at least one character, and it is
                // converted to a string just to build the directive.
                if (firmConnection.Password.Length > 0)
                {
                    exeArgs += firmConnection.Password.ConvertToString().ToDirective("P");
                }

                if (!string.IsNullOrEmpty(firmConnection.ExeParams))
                {
                    exeArgs += firmConnection.ExeParams;
                }

                // The Id directive is appended last, whatever came before it.
                exeArgs += firmConnection.Id.ToString().ToDirective("IdHesla");

                return (exePath, exeArgs);
            }
            else
            {
                // The executable is the text before the first space, so its name must not contain
                // spaces; "ssms.exe -S db1" yields "ssms.exe".
                var executable = firmConnection.ExeParams.Split(' ')[0];
                var path = FindExecutable(executable);
                // The remainder keeps its leading space: for "ssms.exe -S db1" the arguments are "
                // -S db1", and for a bare "ssms.exe" they are empty.
                var args = firmConnection.ExeParams.AsSpan(executable.Length, firmConnection.ExeParams.Length - executable.Length).ToString();

                // For ssms.exe (name compared ignoring case), -nosplash is added unless the
                // arguments already contain it in that exact case, e.g. " -S db1" becomes " -S db1
                // -nosplash".
                if (string.Equals(executable, "ssms.exe", StringComparison.OrdinalIgnoreCase) && !args.Contains("-nosplash", StringComparison.Ordinal))
                {
                    args += " -nosplash";
                }

                return (path, args);
            }
        }

        /// <summary>
        /// Cache shared by all calls; it is filled only from the registry, so a path found in a
        /// fixed install folder is returned without being stored and the lookup repeats on the next
        /// call.
        /// </summary>
        private static string? taltatiaExePath = null;
        /// <summary>
        /// Serves the cached path while the file still exists; otherwise reads the shell open
        /// command registered for the taltatia scheme, then tries the fixed install folders.
        /// </summary>
        public static string GetTaltatiaExePath()
        {
            if (!string.IsNullOrEmpty(taltatiaExePath) && File.Exists(taltatiaExePath))
            {
                return taltatiaExePath;
            }

            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Classes\taltatia\Shell\Open\command"))
            {
                if (key is not null)
                {
                    // The key's default value holds the open command; it is trimmed so that a
                    // leading blank cannot hide an opening quote from the index-0 test below.
                    var commandLine = key.GetValue(null)?.ToString()?.Trim();
                    if (commandLine != null)
                    {
                        var startQuotIdx = commandLine.IndexOf('"', 0);
                        // A quoted path ends at the closing quote, e.g. "C:\x\a.exe" "%1" gives
                        // C:\x\a.exe; an unquoted one at the first space, e.g. C:\x\a.exe %1.
                        var endQuotIdx = commandLine.IndexOf('"', 1);

                        taltatiaExePath = startQuotIdx == 0
                            ? commandLine.Substring(startQuotIdx + 1, endQuotIdx - 1)
                            : commandLine.Split(' ')[0];
                    }
                }

                // A registered path whose file is gone falls through to the fixed locations.
                if (taltatiaExePath != null && File.Exists(taltatiaExePath))
                {
                    return taltatiaExePath;
                }

                //if the registry key is nowhere to be found, look for the default file locations
                if (File.Exists(@"c:\Program Files\TALTATIA Software\Taltatia Client\ISTaltatia.Loader.Win.exe"))
                    return @"c:\Program Files\TALTATIA Software\Taltatia Client\ISTaltatia.Loader.Win.exe";
                if (File.Exists(@"c:\Program Files (x86)\TALTATIA Software\Taltatia Client\ISTaltatia.Loader.Win.exe"))
                    return @"c:\Program Files (x86)\TALTATIA Software\Taltatia Client\ISTaltatia.Loader.Win.exe";

                // Reached when neither the registry entry nor either fixed folder yields an
                // existing file; the message comes from the localized resources.
                throw new Exception(Resources.Localization.error_taltatia_notFound);
            }
        }

        /// <summary>
        /// Searches in order: the cache, the name as given relative to the current directory, each
        /// PATH entry, then every subfolder of Program Files and Program Files (x86) recursively;
        /// the first hit is cached under the name as given and returned.
        /// </summary>
        public static string FindExecutable(string exe)
        {
            string path;

            // If the path has been found before, return it
            if (pathsToExes.TryGetValue(exe, out path))
            {
                if (File.Exists(path))
                {
                    return path;
                }
                else
                {
                    // Dropping the stale entry is required because every later success uses Add,
                    // which throws if the key is already present.
                    pathsToExes.Remove(exe);
                }
            }

            // Look in the current directory and in the %PATH%
            if (File.Exists(exe))
            {
                // File.Exists resolves a relative name against the current directory, so the full
                // path is stored to keep the cached value valid if the current directory later
                // changes.
                path = Path.GetFullPath(exe);

                pathsToExes.Add(exe, path);
                return path;
            }

            var values = Environment.GetEnvironmentVariable("PATH");

            if (values != null)
            {
                // Entries are tried in PATH order, e.g. "C:\a;C:\b" checks C:\a\ssms.exe before
                // C:\b\ssms.exe.
                foreach (var dir in values.Split(Path.PathSeparator))
                {
                    path = Path.Combine(dir, exe);
                    if (File.Exists(path))
                    {
                        pathsToExes.Add(exe, path);
                        return path;
                    }
                }
            }

            // Look in Program Files and Program Files (x86)
            var directories = new List<string>(Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)));
            // Subfolders of the 64-bit Program Files folder come first, so they are searched
            // before those of Program Files (x86).
            directories.AddRange(Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)));

            foreach (var dir in directories)
            {
                try
                {
                    // The name serves as the search pattern; any exception while walking one
                    // top-level folder, such as a denied subfolder, abandons that whole folder and
                    // moves to the next, and among several matches the first one returned is used.
                    var paths = Directory.GetFiles(dir, exe, SearchOption.AllDirectories);
                    if (paths.Length > 0)
                    {
                        pathsToExes.Add(exe, paths[0]);
                        return paths[0];
                    }
                }
                // If UAC not granted, can't access some Folders
                catch { }
            }

            //Whatever we did, the path wasnt found
            throw new Exception(string.Format(Resources.Localization.error_exe_notFound, exe));
        }
    }
}
