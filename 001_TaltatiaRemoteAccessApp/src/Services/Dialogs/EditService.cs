using Taltatia.RemoteAccess.App.Services.Dialogs.Factories;
using Taltatia.RemoteAccess.App.ViewModels;

namespace Taltatia.RemoteAccess.App.Services.Dialogs;

/// <summary>
/// Opens an editable view model with Cancel and Save, in the main window or in a window of its
/// own; the result tells whether it was saved.
/// </summary>
internal class EditService : IEditService
{
    private readonly DialogFactory<Edit> dialogFactory;
    private readonly WindowFactory<Edit> windowFactory;

    public EditService(DialogFactory<Edit> dialogFactory, WindowFactory<Edit> windowFactory)
    {
        this.dialogFactory = dialogFactory;
        this.windowFactory = windowFactory;
    }

    public Task<bool> OpenAsync(vmBase editableViewModel, string title)
    {
        return dialogFactory.OpenAsync(null, editableViewModel, title);
    }

    public Task<bool> OpenWindowAsync(vmBase editableViewModel, string title, Func<bool> validate)
    {
        return windowFactory.OpenAsync(editableViewModel, title, validate);
    }
}
