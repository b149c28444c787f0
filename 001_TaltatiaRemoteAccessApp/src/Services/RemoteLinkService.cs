using System.Security;
using System.Threading;
using ISTaltatia.Loader.CommunicationCore;
using Taltatia.RemoteAccess.App.Utils;

namespace Taltatia.RemoteAccess.App.Services;

internal class RemoteLinkService : IRemoteLinkService, IDisposable
{
    private readonly Dialogs.IMessageService messageService;
    private readonly IFilterService filterService;
    private readonly IFirmService firmService;
    private readonly ILogger log;

    private string? launchUrl;
    private Thread? thread;
    /// <summary>
    /// The listener created on the background thread, kept so Dispose can release it; the
    /// RemoteLink objects in Process and CheckIfAlreadyHandled live only for their call.
    /// </summary>
    private Utils.RemoteLink? remoteLink;

    public RemoteLinkService(
        Dialogs.IMessageService messageService,
        IFilterService filterService,
        IFirmService firmService,
        ILogger log)
    {
        this.messageService = messageService;
        this.filterService = filterService;
        this.firmService = firmService;
        this.log = log;
    }

    public void Process()
    {
        if(string.IsNullOrEmpty(launchUrl))
            return;

        using RemoteLink link = new();
        link.TryProcess(launchUrl);
    }
    
    public void Start(string[] args)
    {
        // The ??= keeps a link already parsed by CheckIfAlreadyHandled.
        launchUrl ??= TryParseLaunchUrl(args);

        thread = new Thread(SignalAwait)
        {
            Priority = ThreadPriority.Highest,
            Name = "RemoteLink Signal Await",
            IsBackground = true
        };

        thread.Start();
    }

    [SecurityCritical]
    private void SignalAwait()
    {
        try
        {
            remoteLink = new RemoteLink();
            remoteLink.WaitForSignals(ReadyCallback, ActionCallback);
        }
        catch (Exception e)
        {
            log.Error(e, "Failed to initialize RemoteLink");
            messageService.OpenWindowAsync(Resources.Localization.error_internal, MessageType.ERROR, e);
        }
    }

    private bool ReadyCallback()
    {
        return true;
    }
    
    private void ActionCallback(string urlPath)
    {
        // Links arrive on the listener thread, so the work is marshalled onto the UI dispatcher
        // before it touches view models and windows.
        Application.Current.Dispatcher.Invoke(async () => await ActionTask(urlPath));
    }

    private async Task ActionTask(string urlPath)
    {
        if(string.IsNullOrEmpty(urlPath))
            return;

        if (urlPath.Contains("#URL_PATH"))
            urlPath = urlPath.GetDirective("URL_PATH");

        if(!urlPath.StartsWith("kra://") || !urlPath.Contains('@'))
            return;
        
        urlPath = urlPath[6..];
        while (urlPath.EndsWith("/"))
        {
            urlPath = urlPath.TrimEnd('/');
        }

        foreach (var s in urlPath.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            if (s.IndexOf('@') != s.Length - 1)
            {
                urlPath = s;
                break;
            }
        }
        
        var parts = urlPath.Split('@', StringSplitOptions.RemoveEmptyEntries);
        // Empty pieces are discarded, so fid@ or @12 yield one part and are reported as invalid.
        if (parts.Length != 2)
        {
            log.Error("Invalid protocol url {urlPath}", urlPath);
            await messageService.OpenWindowAsync($"{Resources.Localization.error_remoteLink_invalidUrl} ({urlPath})", MessageType.ERROR);
            return;
        }
 
        try
        {
            await firmService.LoadFirms();
        }
        catch (TaskCanceledException)
        {
            // A cancelled load ends the request without an error message.
            return;
        }
        catch (Exception e)
        {
            log.Error(e, "Failed to load firms");
            await messageService.OpenWindowAsync(Resources.Localization.error_firms, MessageType.ERROR, e);
            return;
        }

        switch (parts[0])
        {
            case "fid":
                await filterService.SetFirm(null, parts[1]);
                break;
            case "aid":
                await filterService.SetFirmByTeldemexId(null, parts[1]);
                break;
            case "idta":
                await filterService.SetFirmByIDTA(null, parts[1]);
                break;
            default:
                log.Error("Invalid protocol url {urlPath}", urlPath);
                await messageService.OpenWindowAsync($"{Resources.Localization.error_remoteLink_invalidUrl} ({urlPath})", MessageType.ERROR);
                return;
        }

        FocusMainWindow();
    }

    private static void FocusMainWindow()
    {
        var window = Application.Current.MainWindow;
        window.Activate();
        // Switching Topmost on and back off raises the window above others without leaving it
        // pinned there.
        window.Topmost = true; // important
        window.Focus(); // important
        window.Topmost = false;
    }

    public bool CheckIfAlreadyHandled(string[] args)
    {
        launchUrl ??= TryParseLaunchUrl(args);

        if(string.IsNullOrEmpty(launchUrl))
            return false;

        using RemoteLink link = new();
        // A true result is logged as handled by a running instance; false leaves the link for this
        // process.
        if (!link.TryProcess(launchUrl))
        {
            log.Debug("No application instance running. Handling request {LaunchURL}", launchUrl);
            return false;
        }

        log.Debug("Request {LaunchURL} handled by another already running application", launchUrl);
        return true;
    }

    private static string? TryParseLaunchUrl(string[] args)
    {
        if (args == null || args.Length < 1)
        {
            return null;
        }

        // Each argument with a #URL_BEGIN; and #URL_END; pair contributes the text between them
        // with / appended, wrapped by ToDirective and joined with leading spaces. Arguments
        // without markers give an empty string, which callers treat as no link.
        var sb = new System.Text.StringBuilder();

        foreach (var arg in args)
        {
            if (string.IsNullOrEmpty(arg))
                continue;

            var urlBegin = arg.IndexOf("#URL_BEGIN;", StringComparison.Ordinal);

            if (urlBegin <= -1)
                continue;

            urlBegin += "#URL_BEGIN;".Length;
            var urlEnd = arg.IndexOf("#URL_END;", urlBegin, StringComparison.Ordinal);

            if (urlEnd <= -1)
                continue;

            var launchUrl = (arg.Substring(urlBegin, (urlEnd - urlBegin)) + '/').ToDirective("URL_PATH");
            sb.Append(' ');
            sb.Append(launchUrl);
        }
        return sb.ToString();
    }
    
    public void Dispose()
    {
        remoteLink?.Dispose();
    }
}
