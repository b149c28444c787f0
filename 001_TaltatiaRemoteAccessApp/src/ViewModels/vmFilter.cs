/*
 * Holds the state of the firm filter panel: whether it is open, which firm is selected, and an
 * assistance number field. The field's validator accepts empty text or text that int.TryParse
 * accepts. IsLocked combines an explicit flag with NetworkService.IsNetworkAvailable. The
 * constructor subscribes to NetworkService.NetworkAvailabilityChanged so that bindings to IsLocked
 * are refreshed when connectivity changes. Setting IsLocked also enables or disables the
 * assistance number field.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils.Options;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmFilter : vmBase
{
	public FirmStore FirmStore { get; init; }
	public ApplicationInfoStore ApplicationInfoStore { get; init; }
	public vmValidatable<string> AssistanceNumber { get; init; }
	public cmdBase ToggleFilter { get; init; }

	private bool isOpen = true;
	public bool IsOpen
	{
		get => isOpen;
		set
		{
			// Returning early on an equal value means PropertyChanged is raised only on a real
			// open/closed transition.
			if (isOpen == value)
				return;

			isOpen = value;
			OnPropertyChanged(nameof(IsOpen));
		}
	}

	private vmFirm? selectedFirm;
	public vmFirm? SelectedFirm
	{
		get => selectedFirm;
		set
		{
			// There is no equality check here, so assigning the same firm again still raises both
			// notifications.
			selectedFirm = value;

			OnPropertyChanged(nameof(SelectedFirm));
			// IsFirmSelected is computed from SelectedFirm and has no setter of its own, so its
			// change notice has to be raised from here.
			OnPropertyChanged(nameof(IsFirmSelected));
		}
	}

	public IWritableOptions<KraOptions> Options { get; init; }
	public bool IsFirmSelected => this.SelectedFirm != default;

	private bool isLocked = false;

	public bool IsLocked
	{
		// The getter reports locked while the network is unavailable even if the flag is false, so
		// setting IsLocked to false does not unlock while offline.
		get => isLocked || !NetworkService.IsNetworkAvailable;
		set
		{
			this.isLocked = value;
			// The field's Enabled state follows the flag only, not network availability.
			AssistanceNumber.Enabled = !value;
			OnPropertyChanged(nameof(IsLocked));
		}
	}

	public cmdFilterGetFirm FilterCommand { get; init; }

	public vmFilter(FirmStore firmStore,
					ApplicationInfoStore applicationInfoStore,
					cmdFilterToggle toggleFilterCommand,
					cmdFilterGetFirm filterCommand,
					IWritableOptions<KraOptions> options)
	{
		FirmStore = firmStore;
		ApplicationInfoStore = applicationInfoStore;
		NetworkService.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;

		Options = options;

		ToggleFilter = toggleFilterCommand;
		FilterCommand = filterCommand;

		AssistanceNumber = new vmValidatable<string>(value =>
		{
			// Example: "123" and "" both return string.Empty. "12a", and "99999999999" (outside
			// int range), return the localized message.
			if (!string.IsNullOrEmpty(value) && !int.TryParse(value, out _))
				return Localization.assistanceNumber_hasToBeNumber;

			return string.Empty;
		}) { Enabled = true };
	}

	private void OnNetworkAvailabilityChanged()
	{
		OnPropertyChanged(nameof(IsLocked));
	}


}
