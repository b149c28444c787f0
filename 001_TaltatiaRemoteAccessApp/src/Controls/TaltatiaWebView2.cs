/*
 * A WebView2 control that keeps its browser data in one fixed folder under the temp directory. It
 * shows either an HTML string set through HtmlString or an address given to Navigate. Both paths
 * first await EnsureCoreWebView2Async, so they work before the core exists. When options are
 * supplied, EnableWebViewDevTools turns on both dev tools and the default context menus after a
 * successful initialization; without options both stay off.
 */
using Taltatia.RemoteAccess.App.Options;

using Microsoft.Extensions.Options;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace Taltatia.RemoteAccess.App.Controls;
public class TaltatiaWebView2 : WebView2
{
    private readonly IOptions<KraSecretOptions>? options = null;

    public string HtmlString
    {
        get => (string)GetValue(HtmlStringProperty);
        set => SetValue(HtmlStringProperty, value);
    }
    public static readonly DependencyProperty HtmlStringProperty =
        DependencyProperty.Register(nameof(HtmlString), typeof(string), typeof(TaltatiaWebView2), new PropertyMetadata(string.Empty, OnHtmlStringChanged));
    /// <summary>
    /// Runs on every HtmlString change. A null value is ignored, and a value that is not a string
    /// throws.
    /// </summary>
    private static async void OnHtmlStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is null)
            return;

        if (e.NewValue is not string htmlString)
            throw new ArgumentException("HtmlString property has to be a string");

        var webView = (TaltatiaWebView2)d;
        await webView.EnsureCoreWebView2Async();
        webView.NavigateToString(htmlString);
    }

    public TaltatiaWebView2(IOptions<KraSecretOptions> options) : this()
    {
        this.options = options;
    }
    public TaltatiaWebView2()
    {
        // Every instance in the process uses this same folder, so they share one browser profile.
        var userDataFolder = Path.Combine(Path.GetTempPath(), "Taltatia.RemoteAccess.App.WebView2Cache");
        if (!Directory.Exists(userDataFolder))
            Directory.CreateDirectory(userDataFolder);
        // Creation properties only take effect if they are set before the core is initialized,
        // which is why they are set in the constructor.
        this.CreationProperties = new CoreWebView2CreationProperties()
        {
            UserDataFolder = userDataFolder
        };
        this.CoreWebView2InitializationCompleted += OnCoreWebView2InitializationCompleted;
    }

    private void OnCoreWebView2InitializationCompleted(object? sender, CoreWebView2InitializationCompletedEventArgs e)
    {
        // If initialization fails, the settings keep their defaults.
        if (!e.IsSuccess)
            return;

        this.CoreWebView2.Settings.AreDevToolsEnabled = options?.Value.EnableWebViewDevTools ?? false;
        this.CoreWebView2.Settings.AreDefaultContextMenusEnabled = options?.Value.EnableWebViewDevTools ?? false;
    }
    /// <summary>
    /// The string is passed to CoreWebView2.Navigate, which needs an absolute URI, so a bare IP
    /// address without a scheme will not load.
    /// </summary>
    public async Task Navigate(string ipAddress)
    {
        await this.EnsureCoreWebView2Async();
        this.CoreWebView2.Navigate(ipAddress);
    }

    protected override void Dispose(bool disposing)
    {
        // Detaches the handler registered in the constructor before the base dispose.
        this.CoreWebView2InitializationCompleted -= OnCoreWebView2InitializationCompleted;
        base.Dispose(disposing);
    }
}
