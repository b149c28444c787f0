/*
 * Holds the "SecretOptions" section: a deployment branch that must be a defined enum value, and a
 * switch for WebView dev tools.
 */
using System.ComponentModel.DataAnnotations;

namespace Taltatia.RemoteAccess.App.Options;

public class KraSecretOptions {
	public const string SectionName = "SecretOptions";

	[EnumDataType(typeof(DeploymentBranch))]
	public DeploymentBranch Branch { get; set; }
	
	public bool EnableWebViewDevTools { get; set; }
}
