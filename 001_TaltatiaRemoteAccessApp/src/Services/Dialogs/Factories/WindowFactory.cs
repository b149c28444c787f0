/*
 * Creates view models for separate pop-out windows. The constructor only stores the service
 * provider, a cancel command given by the caller, and the window defaults. The first Open call
 * resolves the confirm, maximize, minimize, pop-in and redraw commands and keeps them for later
 * calls. Each Open builds a new PopoutWindow and a new ModalStore and passes them to a vmWindow,
 * together with the defaults, any overrides and the commands. OpenAsync awaits that view model's
 * WaitForResult and returns its Result.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Taltatia.RemoteAccess.App.Services.Dialogs.Factories
{
    internal class WindowFactory<TDialog>
        where TDialog : IDialogType
    {
        // Properties

        #region Properties

        readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Passed in by the caller rather than resolved from the container, and it is the only
        /// command fixed at construction.
        /// </summary>
        readonly cmdBaseAsync cancelCommand;

        /// <summary>
        /// These stay null until the first Open, so building the factory needs none of these
        /// services to be registered. Once resolved, the same instances go to every window this
        /// factory creates.
        /// </summary>
        cmdWindowConfirm cmdWindowConfirm;
        cmdWindowMaximize cmdWindowMaximize;
        cmdWindowMinimize cmdWindowMinimize;
        cmdConnectionItemPopin cmdConnectionItemPopin;

        cmdConnectionItemRedraw cmdConnectionItemRedraw;

        /// <summary>
        /// Only dialogType and dialogControls can be overridden per call. The window controls,
        /// button position and resize mode always come from the constructor.
        /// </summary>
        readonly DialogType dialogType;
        readonly WindowControls windowControls;

        readonly DialogControls dialogControls;
        readonly DialogButtonsPosition dialogButtonsPosition;

        readonly ResizeMode resizeMode;

        #endregion



        // Constructors

        #region Constructors

        public WindowFactory(

            IServiceProvider serviceProvider,
            cmdBaseAsync cancelCommand,

            DialogType dialogType,
            DialogControls dialogControls,

            WindowControls windowControls,

            DialogButtonsPosition dialogButtonsPosition,

            ResizeMode resizeMode
        )
        {
            // The constructor does no service lookups, so an unregistered service cannot make
            // construction throw.
            this.serviceProvider = serviceProvider;
            this.cancelCommand = cancelCommand;

            this.dialogType = dialogType;
            this.windowControls = windowControls;

            this.dialogControls = dialogControls;
            this.dialogButtonsPosition = dialogButtonsPosition;

            this.resizeMode = resizeMode;
        }

        #endregion


        // Methods

        #region Methods

        public vmWindow<T> Open<T>(

            T displayContent,
            string title,

            Func<bool> validateContent = null,

            DialogType? dialogType = null,
            DialogControls? dialogControls = null

        )
        {

            // Create commands for the window if not created

            if (cmdWindowConfirm == null)
                cmdWindowConfirm = serviceProvider.GetRequiredService<cmdWindowConfirm>();

            if (cmdWindowMaximize == null)
                cmdWindowMaximize = serviceProvider.GetRequiredService<cmdWindowMaximize>();

            if (cmdWindowMinimize == null)
                cmdWindowMinimize = serviceProvider.GetRequiredService<cmdWindowMinimize>();

            if (cmdConnectionItemPopin == null)
                cmdConnectionItemPopin = serviceProvider.GetRequiredService<cmdConnectionItemPopin>();

            if (cmdConnectionItemRedraw == null)
                cmdConnectionItemRedraw = serviceProvider.GetRequiredService<cmdConnectionItemRedraw>();

            // Create containers and dispatch mechanism

            PopoutWindow popoutWindow = new PopoutWindow();

            // Each call gets a fresh store, so no two windows created here share a store or its
            // current dialog.
            ModalStore localModalStore = new ModalStore();

            // Create the window view model

            vmWindow<T> window = new vmWindow<T>(

                displayContent,

                popoutWindow,
                title,

                validateContent,

                dialogType ?? this.dialogType,

                dialogControls ?? this.dialogControls,
                windowControls,
                dialogButtonsPosition,

                resizeMode,

                // The modal store is local to each popout

                localModalStore,

                // Commands

                cancelCommand,

                cmdWindowConfirm,
                cmdWindowMinimize,
                cmdWindowMaximize,

                cmdConnectionItemPopin,
                cmdConnectionItemRedraw

                );

            // Returned as soon as the view model is built. Unlike in the dialog factory, a null
            // title is passed on unchanged instead of becoming an empty string. OpenAsync awaits
            // WaitForResult on this object before it reads Result.
            return window;
        }



        // Async version of open that waits for the window to close

        public async Task<bool> OpenAsync<T>(

            T displayContent,

            string title,

            Func<bool> validateContent = null,

            DialogType? dialogType = null,
            DialogControls? dialogControls = null
        )
        {
            // Open a window

            vmWindow<T> window = Open<T>(

                displayContent,

                title,

                validateContent,

                dialogType,

                dialogControls
            );

            // Wait for the result of the interaction

            await window.WaitForResult;

            // That will be the window’s result 

            return window.Result;
        }

        #endregion
    }
}
