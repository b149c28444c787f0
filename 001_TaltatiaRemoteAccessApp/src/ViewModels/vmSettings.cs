/*
 * Edits application settings. The constructor copies KraOptions into backing fields. The culture
 * and dark-mode setters apply their change immediately for a live preview. Cancel reverts those
 * two from the stored options, and Save writes every field back through options.Update. Other
 * fields only reach the stored options on Save. InternalApps is edited as text with one entry per
 * line.
 */
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Utils.Options;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Taltatia.RemoteAccess.App.ViewModels
{
	internal class vmSettings : vmBase
	{
		private readonly IWritableOptions<KraOptions> options;
		private readonly IThemeService themeService;

		private CultureInfo currentCulture;
		public CultureInfo CurrentCulture
		{
			get
			{
				return currentCulture;
			}
			set
			{
				currentCulture = value;
				CultureLocalization.ChangeCulture(CurrentCulture);

				OnPropertyChanged(nameof(CurrentCulture));
			}
		}

		private bool taltatiaInternal;
		public bool TaltatiaInternal
		{
			get
			{
				return taltatiaInternal;
			}
			set
			{
				taltatiaInternal = value;
				OnPropertyChanged(nameof(TaltatiaInternal));
			}
		}

		private RdpMode rdpMode;
		public RdpMode RdpMode
		{
			get
			{
				return rdpMode;
			}
			set
			{
				rdpMode = value;
				OnPropertyChanged(nameof(RdpMode));
			}
		}

		private bool autoLogin;
		public bool AutoLogin
		{
			get
			{
				return autoLogin;
			}
			set
			{
				autoLogin = value;
				OnPropertyChanged(nameof(AutoLogin));
			}
		}

		private bool darkMode;
		public bool DarkMode
		{
			get
			{
				return darkMode;
			}
			set
			{
				darkMode = value;
				themeService.LoadTheme(darkMode);
				OnPropertyChanged(nameof(DarkMode));
			}
		}

		private string internalApps;
		public string InternalApps
		{
			get
			{
				return internalApps;
			}
			set
			{
				internalApps = value;
				OnPropertyChanged(nameof(InternalApps));
			}
		}

		public vmSettings(IWritableOptions<KraOptions> options, IThemeService themeService)
		{
			this.options = options;
			this.themeService = themeService;

			// First throws InvalidOperationException when the stored Culture code matches no
			// supported culture.
			this.currentCulture = CultureLocalization.SupportedCultures
				.First(c => c.TwoLetterISOLanguageName == options.Value.Culture);
			this.taltatiaInternal = options.Value.TaltatiaInternal;
			this.rdpMode = options.Value.RdpMode;
			this.autoLogin = options.Value.AutoLogin; 
			this.darkMode = options.Value.DarkMode;
			this.internalApps = ListToString(options.Value.InternalApps);
		}

		/// <summary>
		/// Joins entries with Environment.NewLine; for example ["a","b","c"] becomes "a⏎b⏎c", a
		/// single entry is returned as is, and an empty list gives "".
		/// </summary>
		private static string ListToString(List<string> list)
		{
			if (list.Count < 1) return string.Empty;
			if (list.Count < 2) return list[0];

			return list.Aggregate((s1, s2) => s1 + Environment.NewLine + s2) ?? "";
		}

		private static List<string> StringToList(string s)
		{
			// Null or empty text gives an empty list rather than a list holding one empty entry.
			if (string.IsNullOrEmpty(s)) return new List<string>();

			// StringSplitOptions.None keeps empty entries, so a trailing newline or a blank line
			// produces an empty string in the list.
			return s
				.Split(Environment.NewLine, StringSplitOptions.None)
				.ToList();
		}

		/// <summary>
		/// Only culture and theme were applied live, so only they are reverted; other edits are
		/// dropped simply because they are never saved.
		/// </summary>
		public void Cancel()
		{
			CultureLocalization.ChangeCulture(options.Value.Culture);
			themeService.LoadTheme(options.Value.DarkMode);
		}

		public void Save()
		{
			options.Update(o =>
			{
				o.TaltatiaInternal = TaltatiaInternal;
				o.RdpMode = RdpMode;
				o.AutoLogin = AutoLogin;

				// Stored as the two-letter code that the constructor matches against
				// SupportedCultures.
				o.Culture = CurrentCulture.TwoLetterISOLanguageName;

				o.DarkMode = DarkMode;
				o.InternalApps = StringToList(InternalApps);
			});
		}
	}
}
