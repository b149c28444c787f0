/*
 * Repairs loaded KraOptions instead of rejecting them. Each out-of-range value is logged as a
 * warning and replaced with a default from KraOptions. Validate reports success in every case, so
 * startup never fails on bad settings.
 */
using System.Linq;
using System.Windows;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Utils.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Serilog;

namespace Taltatia.RemoteAccess.App.Options; 

internal class KraOptionsValidation : IValidateOptions<KraOptions> {
	private readonly ILogger log;
	
	public KraOptions Options { get; init; }

	/// <summary>
	/// Binds its own copy of the section, separate from the instance that is passed to Validate.
	/// </summary>
	public KraOptionsValidation(IConfiguration config, ILogger log) {
		Options = config.GetSection(KraOptions.SectionName).Get<KraOptions>();
		this.log = log;
	}
	
	public ValidateOptionsResult Validate(string name, KraOptions options) {
		// Height must be above 300 and at most screen height plus 40, and width above 400 and at
		// most screen width plus 40. On a 1920x1080 screen, 1960x720 passes, while 1961x720 or
		// 400x720 is reset to 1280x720.
		if (options.StartupSize.Height <= 300 || options.StartupSize.Height > SystemParameters.PrimaryScreenHeight + 40
		 || options.StartupSize.Width <= 400 || options.StartupSize.Width > SystemParameters.PrimaryScreenWidth + 40) {
			log.Warning($"Invalid settings: StartupSize {options.StartupSize.Width}x{options.StartupSize.Height} is smaller than 400x300 or larger than primary screen size {SystemParameters.PrimaryScreenWidth}x{SystemParameters.PrimaryScreenHeight}. Resetting to default");
			
			options.StartupSize = KraOptions.DefaultStartupSize;
		}

		// Zero is reset too, not only negative widths.
		if (options.FilterWidth <= 0) {
			log.Warning($"Invalid settings: Filter width set to negative number {options.FilterWidth}. Resetting to default");
			
			options.FilterWidth = KraOptions.DefaultFilterWidth;
		}

		if (options.SuperVisionServers.Count < 1) {
			log.Warning("Invalid settings: No supervision servers found. Resetting to default");
			
			options.SuperVisionServers = KraOptions.DefaultSuperVisionServers;
		}

		// Cultures are matched by two-letter name, and the first supported culture is the
		// fallback.
		if (CultureLocalization.SupportedCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == options.Culture) == null) {
			log.Warning("Invalid settings: Culture " + options.Culture + " is not supported. Resetting to default");
			
			options.Culture = CultureLocalization.SupportedCultures.First().TwoLetterISOLanguageName;
		}
		
		return ValidateOptionsResult.Success;
	}
}
