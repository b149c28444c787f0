/*
 * Maps each DeploymentBranch value to a lowercase name and throws ArgumentOutOfRangeException for
 * any other value. In instance-call syntax the enum's own ToString takes precedence, so this
 * mapping is reached as DeploymentBranchExtensions.ToString(branch).
 */
using System;

namespace Taltatia.RemoteAccess.App.Utils
{
    internal static class DeploymentBranchExtensions
    {
        public static string ToString(this DeploymentBranch branch) => branch switch
        {
            DeploymentBranch.Release => "release",
            DeploymentBranch.Test => "test",
            DeploymentBranch.Development => "development",
            _ => throw new ArgumentOutOfRangeException(
                        nameof(branch),
                        $"Internal error: Not expected branch value: {branch}"),
        };
    }
}
