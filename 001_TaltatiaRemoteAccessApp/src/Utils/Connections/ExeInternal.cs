/*
 * Embeds another program's main window inside a WPF container. The program is launched hidden, and
 * its main window is polled for until it appears, then made a child of a Windows Forms panel
 * hosted in the container. The window is resized to the container whenever the container loads or
 * changes size. Focus events from the shared focus service are matched by process id and raised
 * again as FocusRequested.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using Taltatia.RemoteAccess.App.Host;
using Taltatia.RemoteAccess.App.Services;
using SWF = System.Windows.Forms;

namespace Taltatia.RemoteAccess.App.Utils.Connections
{
	internal class ExeInternal : ExeExternal
	{
		public event Action FocusRequested;
		public event Action Loaded;

		protected override ProcessWindowStyle StartWindowStyle => ProcessWindowStyle.Hidden;

		public TaltatiaWindowsFormsContainer DisplayContent => container;

		private readonly TaltatiaWindowsFormsContainer container = new();
		private readonly SWF.Panel panel = new();

		private readonly IWindowFocusService windowFocusService;
		/// <summary>
		/// Zero unless the type is TALTATIA; there -7 moves the window up-left and enlarges it by
		/// 14 pixels, so an 800x600 container gives a window at (-7,-7) sized 814x614.
		/// </summary>
		private readonly int windowPadding;

		public ExeInternal(string exePath, string args, ConnectionType connectionType, IWindowFocusService windowFocusService) : base(exePath, args)
		{
			this.windowFocusService = windowFocusService;
			if (connectionType == ConnectionType.TALTATIA)
			{
				windowPadding = -7;
			}
			container.Child = panel;
			container.SizeChanged += OnSizeChanged;
			container.Loaded += OnContainerLoaded;
			WindowsFormsHost.EnableWindowsFormsInterop();
		}
			
		private void OnContainerLoaded(object sender, RoutedEventArgs e)
		{
			Loaded?.Invoke();
			Redraw();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			Redraw();
		}

		public void Redraw()
		{
			// An exited process has no window left to move.
			if (process.HasExited)
			{
				return;
			}
			// These flags keep a resize from activating the embedded window, changing its stacking
			// order or waiting on its thread.
			var flags = Interop.SetWindowPosFlags.SWP_ASYNCWINDOWPOS |
				Interop.SetWindowPosFlags.SWP_NOACTIVATE |
				Interop.SetWindowPosFlags.SWP_NOOWNERZORDER |
				Interop.SetWindowPosFlags.SWP_NOZORDER;
			Interop.SetWindowPos(process.MainWindowHandle, IntPtr.Zero, windowPadding, windowPadding,
				(int)container.ActualWidth - 2 * windowPadding, (int)container.ActualHeight - 2 * windowPadding, flags);
		}
		
		public void Restore()
		{
			var windowPlacement = new Interop.WindowPlacement();

			Interop.GetWindowPlacement(process.MainWindowHandle, ref windowPlacement);

			Interop.ShowWindow(process.MainWindowHandle, Interop.ShowWindowEnum.Restore);
			Interop.SetForegroundWindow(process.MainWindowHandle);
			Redraw();
		}

		public override async void Connect()
		{
			if (ConnectionStatus != ConnectionStatus.Disconnected)
				return;
			base.Connect();
			//We need to wait a bit until the process launches its own window
			while (process.MainWindowHandle == IntPtr.Zero)
			{
				// A process that exits without a window has nothing to embed.
				if (process.HasExited)
					return;
				// Refresh discards cached process data so MainWindowHandle is read again after
				// each 200 ms wait.
				await Task.Delay(200);
				process.Refresh();
			}
			// As a child of the panel, the window follows the WPF layout; Redraw then fits it to
			// the container.
			Interop.SetParent(this.process.MainWindowHandle, panel.Handle);
			Redraw();
			// Subscribed only once a window is embedded.
			windowFocusService.GotFocus += OnWindowFocusServiceGotFocus;
		}

		private void OnWindowFocusServiceGotFocus(uint pid)
		{
			if (pid == process.Id)
			{
				FocusRequested?.Invoke();
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			container.SizeChanged -= OnSizeChanged;
			windowFocusService.GotFocus -= OnWindowFocusServiceGotFocus;
			// Close runs through the dispatcher because the container is a WPF element owned by
			// the UI thread.
			Application.Current.Dispatcher.Invoke(container.Close);
		}
	}
}
