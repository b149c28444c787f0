namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories;

/// <summary>
/// Marks the dialog presets (Message, Edit, Display, Popout) that the factories are typed by.
/// </summary>
internal interface IDialogType
{
}
