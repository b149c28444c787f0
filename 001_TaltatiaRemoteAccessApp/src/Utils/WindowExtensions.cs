/*
 * Window helpers for a custom title bar: FixLayout re-centres a window after its first layout,
 * WindowStateChanged swaps a wrapper margin between maximized and normal, and the DragElement
 * handlers drag the window, including pulling a maximized window back to normal size. The
 * DragElement methods share one caller-owned bool through ref: a single press on a maximized
 * window only sets it, the next move or leave restores the window under the cursor and starts the
 * drag, and release clears it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Taltatia.RemoteAccess.App.Utils;

public static class WindowExtensions
{
    // http://stackoverflow.com/questions/18972368/when-using-wpf-maximizedandcentered-window-will-be-moved-to-one-side
    public static void FixLayout(this Window window)
    {
        double widthBeforeFix = 0;
        double heightBeforeFix = 0;
        var arrangeRequired = false;

        // Runs once, after the native window exists; the size recorded here is compared with the
        // size after the next layout.
        void OnSourceInitialized(object sender, EventArgs e)
        {
            widthBeforeFix = window.ActualWidth;
            heightBeforeFix = window.ActualHeight;
            window.InvalidateMeasure();
            arrangeRequired = true;
            window.SourceInitialized -= OnSourceInitialized;
        }

        void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (arrangeRequired)
            {
                // Shifts by half the change in size so the centre stays put: width 800 before and
                // 1000 after moves Left by -100.
                window.Left += (widthBeforeFix - window.ActualWidth) / 2;
                window.Top += (heightBeforeFix - window.ActualHeight) / 2;
                window.LayoutUpdated -= OnLayoutUpdated;
            }
        }

        // LayoutUpdated is hooked at once but does nothing until OnSourceInitialized sets
        // arrangeRequired, and each handler unhooks itself after its one run.
        window.SourceInitialized += OnSourceInitialized;
        window.LayoutUpdated += OnLayoutUpdated;
    }

    public static void WindowStateChanged(this Window window, FrameworkElement wrapperElement, Thickness fullscreenMargin)
    {
        // A minimized window keeps whatever margin it had.
        if (window.WindowState == WindowState.Maximized)
        {
            wrapperElement.Margin = fullscreenMargin;
        }

        if (window.WindowState == WindowState.Normal)
        {
            wrapperElement.Margin = new Thickness(
                left:   0, 
                top:    0, 
                right:  0, 
                bottom: 0);
        }
    }

    public static void DragElementLeftMouseButtonDown(this Window window, int clickCount, ref bool restoreIfMove)
    {
        // A double-click toggles maximize only for resizable windows and starts no drag.
        if (clickCount == 2)
        {
            if (window.ResizeMode == ResizeMode.CanResize || window.ResizeMode == ResizeMode.CanResizeWithGrip)
            {
                window.WindowState = window.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
            }
            return;
        }
        
        // A maximized window is not dragged at once; the flag lets the next move restore it first,
        // so a plain click on the bar leaves it maximized.
        if (window.WindowState == WindowState.Maximized)
        {
            restoreIfMove = true;
            return;
        }

        if (window.WindowState == WindowState.Normal)
        {
            window.DragMove();
        }
    }

    public static void DragElementLeftMouseButtonUp(this Window window, ref bool restoreIfMove)
    {
        // Releasing the button without moving cancels the pending restore.
        restoreIfMove = false;
    }

    public static void DragElementMouseMove(this Window window, Point mousePosition, ref bool restoreIfMove)
    {
        if (!restoreIfMove)
        {
            return;
        }

        restoreIfMove = false;
        // Keeps the cursor at the same relative spot on the restored window: at X 960 of width
        // 1920 (0.5) with a restore width of 800, the left edge goes 400 left of the cursor.
        var percentHorizontal = mousePosition.X / window.ActualWidth;
        var targetHorizontal = window.RestoreBounds.Width * percentHorizontal;
        var percentVertical = mousePosition.Y / window.ActualHeight;
        var targetVertical = window.RestoreBounds.Height * percentVertical;
        // The window is placed from the cursor's screen position read through
        // Interop.GetCursorPos.
        Interop.GetCursorPos(out var lMousePosition);
        window.Left = lMousePosition.x - targetHorizontal;
        window.Top = lMousePosition.y - targetVertical;
        window.WindowState = WindowState.Normal;
        if (Mouse.LeftButton == MouseButtonState.Pressed)
        {
            // if the window is still being dragged, let the system know (i.e. user hasn't let go of mouse button yet)
            window.DragMove();
        }
    }

    /// <summary>
    /// Same restore as DragElementMouseMove, for a pointer that leaves the drag element before a
    /// move was seen; here DragMove runs without checking the button.
    /// </summary>
    public static void DragElementMouseLeave(this Window window, Point mousePosition, ref bool restoreIfMove)
    {
        if (!restoreIfMove)
        {
            return;
        }

        restoreIfMove = false;

        var percentHorizontal = mousePosition.X / window.ActualWidth;
        var targetHorizontal = window.RestoreBounds.Width * percentHorizontal;
        var percentVertical = mousePosition.Y / window.ActualHeight;
        var targetVertical = window.RestoreBounds.Height * percentVertical;
        Interop.GetCursorPos(out var lMousePosition);
        window.Left = lMousePosition.x - targetHorizontal;
        window.Top = lMousePosition.y - targetVertical;
        window.WindowState = WindowState.Normal;
        window.DragMove();
    }
}
