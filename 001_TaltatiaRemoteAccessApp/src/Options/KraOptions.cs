/*
 * Settings bound from the "Options" configuration section, with static defaults that the validator
 * falls back to when a loaded value is out of range or missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Taltatia.RemoteAccess.App.Utils.Options;

namespace Taltatia.RemoteAccess.App.Options;

/**
* Appsettings model.
* As KraOptions.OptionsUpdated property is static, KraOptions should never be disposed
*/
public class KraOptions {
	public const string SectionName = "Options";

	[Required]
	public int Version;

	/// <summary>
	/// Static, so its value is shared by every instance rather than belonging to one set of loaded
	/// settings.
	/// </summary>
	public static bool OptionsUpdated { get; set; } = false;

	public static readonly double DefaultFilterWidth = 880;

	public static readonly SerializableSize DefaultStartupSize = new(1280, 720);

	/// <summary>
	/// Fallback used when no supervision servers are configured; the validator assigns this same
	/// list instance, so changes made through SuperVisionServers also change this default.
	/// </summary>
	public static readonly List<SerializableServerAddress> DefaultSuperVisionServers = new() {
		new SerializableServerAddress("supervision.vendor.example", 8183),
		new SerializableServerAddress("203.0.113.34", 8183),
		new SerializableServerAddress("supervision.vendor.example", 8181),
		new SerializableServerAddress("203.0.113.34", 8181),
		new SerializableServerAddress("192.168.36.23", 8183),
		new SerializableServerAddress("192.168.36.22", 8181)
	};

	public bool StartupFullscreen { get; set; } = false;

	public SerializableSize StartupSize { get; set; } = DefaultStartupSize;

	/**
	* Width of filter component on full control page (dock top).
	**/
	public double FilterWidth { get; set; } = DefaultFilterWidth;

	public bool TaltatiaInternal { get; set; } = false;

	public bool AutoLogin { get; set; } = false;

	public bool DarkMode { get; set; } = false;

	[Required(AllowEmptyStrings = false)]
	public List<SerializableServerAddress> SuperVisionServers { get; set; } = new();

	public List<String> InternalApps { get; set; } = new();

	/// <summary>
	/// Defaults to scrollbars when the setting is absent.
	/// </summary>
	public RdpMode RdpMode { get; set; } = RdpMode.Scrollbars;

	/// <summary>
	/// Expected to be a two-letter ISO language name; the validator replaces any value that is not
	/// among the supported cultures.
	/// </summary>
	public String Culture { get; set; } = "cs";
}
