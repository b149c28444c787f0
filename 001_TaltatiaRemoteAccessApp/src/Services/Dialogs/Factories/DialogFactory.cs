/*
 * Builds dialog view models and shows them by placing them in a ModalStore. The constructor
 * resolves the shared cancel and confirm commands and the main ModalStore from the service
 * provider, and keeps a default type, button set and button position. Open builds a vmDialog from
 * those defaults plus any per-call overrides, then assigns it as the current dialog of the chosen
 * store. OpenAsync does the same, awaits the dialog's WaitForResult and returns its Result.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories
{    
    // Create a factory

    internal class DialogFactory<TDialog>
        where TDialog : IDialogType
    {

        // Properties

        #region Properties

        readonly IServiceProvider serviceProvider;
        /// <summary>
        /// The store used when Open is passed a null ModalStore.
        /// </summary>
        readonly ModalStore mainModalStore;
        readonly cmdModalCancel cmdModalCancel;
        readonly cmdModalConfirm cmdModalConfirm;

        /// <summary>
        /// These are the defaults for each Open call. A non-null dialogType or dialogControls
        /// argument replaces the first two for that call only. The button position cannot be
        /// overridden, and a null title becomes an empty string.
        /// </summary>
        readonly DialogType dialogType;
        readonly DialogControls dialogControls;
        readonly DialogButtonsPosition dialogControlsPosition;

        /// <summary>
        /// Not readonly because it is resolved on the first Open call instead of in the
        /// constructor; later calls reuse the same instance.
        /// </summary>
        IMessageService messageService;

        #endregion

        // Constructors

        #region Constructors

        public DialogFactory(
            IServiceProvider serviceProvider,

            DialogType dialogType,
            DialogControls dialogControls,
            DialogButtonsPosition dialogControlsPosition

        )
        {

            // Create commands and main modal store

            cmdModalCancel = serviceProvider.GetRequiredService<cmdModalCancel>();
            // These lookups, like the cancel command's above, run at construction.
            // GetRequiredService therefore throws InvalidOperationException at that point if a
            // command or ModalStore is not registered.
            cmdModalConfirm = serviceProvider.GetRequiredService<cmdModalConfirm>();

            mainModalStore = serviceProvider.GetRequiredService<ModalStore>();

            this.serviceProvider = serviceProvider;

            this.dialogType = dialogType;
            this.dialogControls = dialogControls;
            this.dialogControlsPosition = dialogControlsPosition;
        }

        #endregion

        // Methods

        #region Methods

        public vmDialog<T> Open<T>(
            ModalStore modalStore,

            T displayContent,

            string title = null,

            DialogType? dialogType = null,
            DialogControls? dialogControls = null,

            Func<bool> validateContent = null

        )
        {
            // The first call resolves the message service, so the factory can be built before this
            // service is usable.
            if (messageService == null)
                messageService = serviceProvider.GetRequiredService<IMessageService>();

            // Create the modal view model

            vmDialog<T> dialog = new vmDialog<T>(
                title ?? "",
                displayContent,

                validateContent,

                dialogType ?? this.dialogType,
                dialogControls ?? this.dialogControls,
                dialogControlsPosition,

                messageService,

                cmdModalCancel,
                cmdModalConfirm
            );

            // Immediately open the modal

            ModalStore currentModalStore = modalStore ?? mainModalStore;
            // Setting CurrentDialog replaces any dialog already held by that store.
            currentModalStore.CurrentDialog = dialog;

            // Returned without waiting. OpenAsync awaits WaitForResult on this same object and
            // reads Result only after that completes.
            return dialog;
        }

        // Async version of open that waits for the modal to close

        public async Task<bool> OpenAsync<T>(

            ModalStore modalStore,

            T displayContent,

            string title = null,

            DialogType? dialogType = null,
            DialogControls? dialogControls = null,

            Func<bool> validateContent = null
        )
        {

            // Open a modal

            vmDialog<T> dialog = Open<T>(
                modalStore,

                displayContent,

                title,

                dialogType,
                dialogControls,

                validateContent
            );

            // Wait for the result of the interaction

            await dialog.WaitForResult;

            // That will be the dialog’s result 

            return dialog.Result;
        }

        #endregion
    }
}
