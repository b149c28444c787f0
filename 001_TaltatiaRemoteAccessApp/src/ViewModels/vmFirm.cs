/*
 * Represents one firm in the remote-access client. The name and in-net flag come from a listing
 * model at construction. LoadDataAsync passes this instance to IFirmService to fill in detail data
 * (notice, NDA, edit right), connections and logged users. While Notice is null the firm counts as
 * still loading, and NoticeLoadingStatus turns that into a display state. Commands are injected
 * ready-made and only stored here. Load failures are logged and shown through IMessageService
 * rather than thrown to the caller.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services;
using Taltatia.RemoteAccess.App.Services.Dialogs;

namespace Taltatia.RemoteAccess.App.ViewModels;

internal class vmFirm : vmBase
{
	private readonly IFirmService firmService;
	private readonly IMessageService messageService;
	private readonly Serilog.ILogger log;

	/// <summary>
	/// The Id is taken once from the listing model; later listing updates through UpdateModel
	/// change only Name and InNet.
	/// </summary>
	public string Id { get; init; }

	private string name = "";
	public string Name
	{
		get => name;
		private set
		{
			name = value;
			OnPropertyChanged(nameof(Name));
		}
	}

	private bool inNet = false;
	public bool InNet
	{
		get => inNet;
		private set
		{
			inNet = value;
			OnPropertyChanged(nameof(InNet));
		}
	}

	/// <summary>
	/// Null means the detail has not loaded yet. The empty string means it loaded with no notice;
	/// see NoticeLoadingStatus.
	/// </summary>
	private string? notice = null;
	public string? Notice
	{
		get => notice;
		set
		{
			notice = value;
			OnPropertyChanged(nameof(Notice));
			// NoticeLoadingStatus is derived from Notice, so its notice is raised alongside.
			OnPropertyChanged(nameof(NoticeLoadingStatus));
		}
	}

	private string nda = "";
	public string NDA
	{
		get => nda;
		set
		{
			nda = value;
			OnPropertyChanged(nameof(NDA));
		}
	}

	private bool canEdit = false;
	public bool CanEdit
	{
		get => canEdit;
		set
		{
			canEdit = value;
			OnPropertyChanged(nameof(CanEdit));
		}
	}

	public vmFirmConnections Connections { get; init; }
	public vmLoggedUsers LoggedUsers { get; init; }

	public LoadingStatus NoticeLoadingStatus
	{
		get
		{
			// Example: null gives Loading, "" gives Empty, "see contract" gives Loaded.
			if (Notice == null)
				return LoadingStatus.Loading;
			else if (string.IsNullOrEmpty(Notice))
				return LoadingStatus.Empty;
			else
				return LoadingStatus.Loaded;
		}
	}

	public cmdBase RefreshUserHistoryCommand { get; init; }
	public cmdBase ShowUserHistoryCommand { get; init; }
	public cmdBase CreateFirmConnectionCommand { get; init; }
	public cmdBase EditFirmConnectionCommand { get; init; }
	public cmdBase DeleteFirmConnectionCommand { get; init; }


	public vmFirm(FirmListingModel firmListingModel,
				  FirmConnectionFactory firmConnectionFactory,
				  IFirmService firmService,
				  IMessageService messageService,
				  cmdFirmRefreshHistory refreshUserHistoryCommand,
				  cmdFirmShowHistory showUserHistoryCommand,
				  cmdFirmConnectionCreate createFirmConnectionCommand,
				  cmdFirmConnectionEdit editFirmConnectionCommand,
				  cmdFirmConnectionDelete deleteFirmConnectionCommand,
				  Serilog.ILogger log)
	{
		this.firmService = firmService;
		this.messageService = messageService;

		this.RefreshUserHistoryCommand = refreshUserHistoryCommand;
		this.ShowUserHistoryCommand = showUserHistoryCommand;
		this.CreateFirmConnectionCommand = createFirmConnectionCommand;
		this.EditFirmConnectionCommand = editFirmConnectionCommand;
		this.DeleteFirmConnectionCommand = deleteFirmConnectionCommand;

		this.log = log;

		this.Id = firmListingModel.Id;
		// Id is assigned before UpdateModel because UpdateModel never sets it.
		this.UpdateModel(firmListingModel);

		Connections = firmConnectionFactory.CreateCollection();
		LoggedUsers = new vmLoggedUsers(5);
	}

	/// <summary>
	/// Runs the three loads one after another in a fixed order, awaiting each before starting the
	/// next. Returns true only if all three finish. Cancellation returns false with no log or
	/// message. Any other exception is logged and reported in an error dialog, then false is
	/// returned. Loads that completed before the failure keep their results.
	/// </summary>
	protected override async Task<bool> LoadDataAsync()
	{
		try
		{
			await firmService.LoadFirmDetail(this);
			await firmService.LoadConnections(this);
			await firmService.LoadLoggedUsers(this);

			return true;
		}
		catch (TaskCanceledException)
		{
		}
		catch (Exception ex)
		{
			log.Error(ex, "Failed to load firm detail");
			await messageService.OpenAsync(Localization.error_firm_detail, MessageType.ERROR, ex);
		}

		return false;

	}

	public void UpdateModel(FirmListingModel firmListingModel)
	{
		this.Name = firmListingModel.Name;
		this.InNet = firmListingModel.InNet;
	}

	public void UpdateModel(FirmDetailModel firmDetailModel)
	{
		this.Notice = firmDetailModel.Notice;
		this.NDA = firmDetailModel.NDA;
		this.CanEdit = firmDetailModel.CanEdit;
	}
}
