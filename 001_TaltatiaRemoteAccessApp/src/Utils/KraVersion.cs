/*
 * Derives a version number from a file name and wraps it with that name and a deployment branch.
 * Parse splits off the part after the last underscore and drops its extension. Ordering and
 * equality use only the parsed version.
 */
using System;
using System.Linq;
using System.Windows;

namespace Taltatia.RemoteAccess.App.Utils
{
    /// <summary>
    /// Filename and Branch play no part in CompareTo or Equals, so two files with the same parsed
    /// version compare as equal.
    /// </summary>
    internal class KraVersion : IComparable, IComparable<KraVersion>, IEquatable<KraVersion>
    {
        public string Filename { get; init; }
        public Version Version { get; init; }
        public DeploymentBranch Branch { get; init; }

        private KraVersion(Version version, string filename, DeploymentBranch branch)
        {
            Filename = filename;
            Branch = branch;
            Version = version;
        }

        /// <summary>
        /// Parse KraFile
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <param name="branch">Branch</param>
        /// <returns>KRA file</returns>
        public static KraVersion Parse(string filename, DeploymentBranch branch)
        {
            return new KraVersion(FilenameToVersion(filename), filename, branch);
        }

        private static Version FilenameToVersion(string zipFileName)
        {
            // Trace for "a_b_1.2.3.zip": the last part is "1.2.3.zip", the text before its last
            // dot is "1.2.3", and that parses to version 1.2.3.
            var zipFileNameParts = zipFileName.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            var version = zipFileNameParts.LastOrDefault();
            // An empty name, or one made only of underscores, leaves no parts and yields version
            // 0.0.
            if (version == null)
            {
                return new Version();
            }

            var index = version.LastIndexOf('.');
            // A part with no dot gives index -1, which is clamped to 0. The substring is then
            // empty, TryParse fails, and the result falls back to 0.0.
            version = version.Substring(0, Math.Max(index, 0));
            if (System.Version.TryParse(version, out var v))
            {
                return v;
            }
            else
            {
                return new Version();
            }
        }

        public int CompareTo(object? obj)
        {
            // A non-KraVersion argument becomes null, and Version.CompareTo(null) returns 1, so
            // such objects sort before any KraVersion.
            return Version.CompareTo((obj as KraVersion)?.Version);
        }

        public int CompareTo(KraVersion? other)
        {
            return Version.CompareTo(other?.Version);
        }

        public bool Equals(KraVersion? other)
        {
            return Version.Equals(other?.Version);
        }
    }
}
