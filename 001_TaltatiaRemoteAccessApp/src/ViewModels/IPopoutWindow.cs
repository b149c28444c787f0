/*
 * Pop-out window contract that extends IDialog with window button flags, a WPF resize mode, a
 * closing flag, the hosted PopoutWindow and its own ModalStore. It also exposes commands for
 * pop-in, redraw, minimize and maximize.
 */
using Taltatia.RemoteAccess.App.Commands;
using Taltatia.RemoteAccess.App.Stores;
using System.Windows;

namespace Taltatia.RemoteAccess.App.ViewModels
{
    internal interface IPopoutWindow : IDialog
    {
        /// <summary>
        /// WindowControls is a flags enum, so several window buttons can be enabled at once.
        /// </summary>
        WindowControls WindowControls { get; }

        ResizeMode ResizeMode { get; }

        bool IsClosing { get; }

        PopoutWindow Window { get; }

        ModalStore ModalStore { get; }

        cmdConnectionItemPopin PopinCommand { get; }

        cmdConnectionItemRedraw RedrawCommand { get; }

        cmdWindowMinimize MinimizeCommand { get; }

        cmdWindowMaximize MaximizeCommand { get; }
    }

    /// <summary>
    /// A pop-out window typed by the content it shows.
    /// </summary>
    internal interface IPopoutWindow<T> : IPopoutWindow
    {
    }
}
