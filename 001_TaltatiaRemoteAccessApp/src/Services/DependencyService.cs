/*
 * Confirms that the Edge WebView2 runtime can be found before the app relies on it.
 * CheckDependencies shows one error window naming the missing runtime and returns false, or
 * returns true when the runtime reports a version.
 */
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;

namespace Taltatia.RemoteAccess.App.Services
{
    class DependencyService
    {
        private readonly IMessageService messageService;
        private readonly IVersionService versionService;

        public DependencyService(IMessageService messageService, IVersionService versionService)
        {
            this.messageService = messageService;
            this.versionService = versionService;
        }

        public async Task<bool> CheckDependencies()
        {
            var missingDependencies = "";

            if (!CheckWebView2())
            {
                missingDependencies += "Microsoft Edge WebView2 Runtime";

                await messageService.OpenWindowAsync(Localization.error_dependencies + Environment.NewLine + missingDependencies, MessageType.ERROR);
                return false;
            }

            return true;
        }

        private bool CheckWebView2()
        {
            // The loader folder is set first and depends on the process bitness, for example
            // <version folder>\runtimes\win-x64\native in a 64-bit process.
            CoreWebView2Environment.SetLoaderDllFolderPath(versionService.GetCurrentVersionFolderPath() + "\\runtimes\\" + (Environment.Is64BitProcess ? "win-x64" : "win-x86") + "\\native");

            string version;
            try
            {
                version = CoreWebView2Environment.GetAvailableBrowserVersionString(null);
            }
            catch
            {
                // Any exception from the version query counts as a missing runtime, as does an
                // empty version below.
                return false;
            }

            return !string.IsNullOrEmpty(version);
        }
    }
}
