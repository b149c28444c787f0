/*
 * Represents one connection of a firm: a set of bindable fields filled from a listing model and a
 * detail model. The first constructor wraps an existing connection and takes its Id and favourite
 * state from the caller. The second builds a blank connection: Id stays 0, and both models' Empty
 * values are applied. Setting IsFavourite writes the firm-Id/connection-Id pair into the writable
 * Favourites options. Reason, IdLink, Approve and NDA have private setters, raise no change
 * notices, and change only through UpdateModel. The connect and show-external-note commands are
 * required init properties, so they must be supplied in an object initializer after either
 * constructor.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Utils.Options;
using System.Security;
using System.Windows.Media.Animation;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmFirmConnection : vmErrorBase
{
	/// <summary>
	/// The favourites store that the IsFavourite setter writes to, keyed by Firm.Id together with
	/// this Id.
	/// </summary>
	private readonly IWritableOptions<Favourites> favourites;

	public vmFirm Firm { get; init; }
	public long Id { get; init; }

	private AccessLevel accessLevel;
	public AccessLevel AccessLevel
	{
		get => accessLevel;
		set
		{
			accessLevel = value;
			OnPropertyChanged(nameof(AccessLevel));
		}
	}

	private string accessFor = "";
	public string AccessFor
	{
		get => accessFor;
		set
		{
			accessFor = value;
			OnPropertyChanged(nameof(AccessFor));
		}
	}

	private ConnectionAccessibility accessibility;
	public ConnectionAccessibility Accessibility
	{
		get => accessibility;
		set
		{
			accessibility = value;
			OnPropertyChanged(nameof(Accessibility));
		}
	}

	private AccountValidity accountValidity;
	public AccountValidity AccountValidity
	{
		get => accountValidity;
		set
		{
			accountValidity = value;
			OnPropertyChanged(nameof(AccountValidity));
		}
	}

	private string contact = "";
	public string Contact
	{
		get => contact;
		set
		{
			contact = value;
			OnPropertyChanged(nameof(Contact));
		}
	}

	private ConnectionType connectionType;
	public ConnectionType ConnectionType
	{
		get => connectionType;
		set
		{
			connectionType = value;
			OnPropertyChanged(nameof(ConnectionType));
		}
	}

	private Target target;
	public Target Target
	{
		get => target;
		set
		{
			target = value;
			OnPropertyChanged(nameof(Target));
		}
	}

	private string name = "";
	public string Name
	{
		get => name;
		set
		{
			name = value;
			OnPropertyChanged(nameof(Name));
		}
	}

	private string externalNotice = "";
	public string ExternalNotice
	{
		get => externalNotice;
		set
		{
			externalNotice = value;
			OnPropertyChanged(nameof(ExternalNotice));
		}
	}

	private string internalNotice = "";
	public string InternalNotice
	{
		get => internalNotice;
		set
		{
			internalNotice = value;
			OnPropertyChanged(nameof(InternalNotice));
		}
	}

	private DateTime validFrom;
	public DateTime ValidFrom
	{
		get => validFrom;
		set
		{
			validFrom = value;
			OnPropertyChanged(nameof(ValidFrom));
		}
	}

	private DateTime validUntil;
	public DateTime ValidUntil
	{
		get => validUntil;
		set
		{
			validUntil = value;
			OnPropertyChanged(nameof(ValidUntil));
		}
	}

	private string ipAddress = "";
	public string IpAddress
	{
		get => ipAddress;
		set
		{
			ipAddress = value;
			OnPropertyChanged(nameof(IpAddress));
		}
	}

	private string domain = "";
	public string Domain
	{
		get => domain;
		set
		{
			domain = value;
			OnPropertyChanged(nameof(Domain));
		}
	}

	private string username = "";
	public string Username
	{
		get => username;
		set
		{
			username = value;
			OnPropertyChanged(nameof(Username));
		}
	}

	/// <summary>
	/// Starts as an empty SecureString so Password is not null before a detail model is applied.
	/// The setter swaps the reference rather than copying characters.
	/// </summary>
	private SecureString password = new SecureString();
	public SecureString Password
	{
		get => password;
		set
		{
			password = value;
			OnPropertyChanged(nameof(Password));
		}
	}

	private string exeParams = "";
	public string ExeParams
	{
		get => exeParams;
		set
		{
			exeParams = value;
			OnPropertyChanged(nameof(ExeParams));
		}
	}

	private string text = "";
	public string Text
	{
		get => text;
		set
		{
			text = value;
			OnPropertyChanged(nameof(Text));
		}
	}

	private ConnectionDefault defaultType;
	public ConnectionDefault DefaultType
	{
		get => defaultType;
		set
		{
			defaultType = value;
			OnPropertyChanged(nameof(DefaultType));
		}
	}
	
	/// <summary>
	/// These four flags are set only from UpdateModel, and they raise no PropertyChanged.
	/// </summary>
	public bool Reason { get; private set; }

	public long IdLink { get; private set; }

	public bool Approve { get; private set; }

	/// <summary>
	/// No method in this class sets this property; it stays null unless a caller assigns it.
	/// </summary>
	public string? ConnectionId { get; set; }

	public bool NDA { get; private set; }

	private bool isEditing = false;
	public bool IsEditing
	{
		get => isEditing;
		set
		{
			this.isEditing = value;
			OnPropertyChanged(nameof(IsEditing));
		}
	}

	private bool isFavourite = false;

	public bool IsFavourite
	{
		get => isFavourite;
		set
		{
			// The field is updated before the store, so a binding refreshed by the notice below
			// sees the new value.
			isFavourite = value;

			// Setting true always calls SetFavourite, even when the pair is already stored.
			if (isFavourite)
			{
				// The lambda's parameter reuses the name favourites but is the value Update passes
				// in, not this field.
				favourites.Update(favourites => favourites.SetFavourite(Firm.Id, Id));
			}
			else
			{
				// Setting false writes to the store only when the pair is currently stored, so
				// unfavouriting a non-favourite causes no update.
				if (favourites.Value.IsFavourite(Firm.Id, Id))
					favourites.Update(favourites => favourites.UnsetFavourite(Firm.Id, Id));
			}

			OnPropertyChanged(nameof(IsFavourite));
		}
	}


	/// <summary>
	/// Neither constructor sets these, so the required modifier forces each creation site to
	/// provide them.
	/// </summary>
	public required cmdFirmConnectionConnect ConnectCommand { get; init; }
	public required cmdExternalNoteShow ShowExternalNoteCommand { get; init; }

	public vmFirmConnection(vmFirm firm, FirmConnectionListingModel firmConnectionListingModel, bool isFavourite, IWritableOptions<Favourites> favourites)
	{
		this.Firm = firm;
		this.favourites = favourites;
		// Writes the field directly instead of the property, so building the view model never
		// writes to the favourites store.
		this.isFavourite = isFavourite;

		this.Id = firmConnectionListingModel.Id;
		this.UpdateModel(firmConnectionListingModel);
	}

	public vmFirmConnection(vmFirm firm, IWritableOptions<Favourites> favourites)
	{
		this.Firm = firm;
		this.favourites = favourites;
		// Also set through the field, so a blank connection is never written to favourites.
		this.isFavourite = false;
		// Id is never assigned on this path and keeps its default of 0. The listing model is
		// applied first, then the detail model, so the detail model's ConnectionType is the one
		// that remains.
		this.UpdateModel(FirmConnectionListingModel.Empty);
		this.UpdateModel(FirmConnectionDetailModel.Empty);
	}

	/// <summary>
	/// Copies only the listing fields. Detail fields such as IpAddress, the credentials and the
	/// validity dates keep their current values, so refreshing from a listing does not clear loaded
	/// details.
	/// </summary>
	public void UpdateModel(FirmConnectionListingModel firmConnectionListingModel)
	{
		this.ConnectionType = firmConnectionListingModel.ConnectionType;
		this.Target = firmConnectionListingModel.Target;
		this.Name = firmConnectionListingModel.Name;
		this.Accessibility = firmConnectionListingModel.Accessibility;
		this.AccountValidity = firmConnectionListingModel.AccountValidity;
		this.Contact = firmConnectionListingModel.Contact;
		this.AccessLevel = firmConnectionListingModel.AccessLevel;
		this.AccessFor = firmConnectionListingModel.AccessFor;
		this.ExternalNotice = firmConnectionListingModel.ExternalNotice;
		this.Reason = firmConnectionListingModel.Reason;
		this.DefaultType = firmConnectionListingModel.DefaultType;
	}

	public void UpdateModel(FirmConnectionDetailModel firmConnectionDetailModel)
	{
		// ConnectionType is written by both UpdateModel overloads; whichever runs last determines
		// the final value.
		this.ConnectionType = firmConnectionDetailModel.ConnectionType;
		this.Approve = firmConnectionDetailModel.Approve;
		this.InternalNotice = firmConnectionDetailModel.InternalNotice;
		this.IpAddress = firmConnectionDetailModel.IpAddress;
		this.Domain = firmConnectionDetailModel.Domain;
		this.Username = firmConnectionDetailModel.Username;
		// Takes the detail model's SecureString reference; the previous instance is replaced, not
		// cleared.
		this.Password = firmConnectionDetailModel.Password;
		this.ExeParams = firmConnectionDetailModel.ExeParams;
		this.ValidFrom = firmConnectionDetailModel.ValidFrom;
		this.ValidUntil = firmConnectionDetailModel.ValidUntil;
		this.NDA = firmConnectionDetailModel.NDA;
		this.Text = firmConnectionDetailModel.Text;
		this.IdLink = firmConnectionDetailModel.IdLink;
	}


}
