/*
 * Registers an options type T, bound to a configuration section and checked by data annotations at
 * startup. It also registers a transient IWritableOptions<T>, built from the configuration root,
 * host environment and options monitor.
 */
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Utils.Options;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace Taltatia.RemoteAccess.App.Utils
{
    internal static class ServiceExtensions
    {
        public static void ConfigureWritable<T>(this IServiceCollection services, string filePath, string defaultPath, IConfigurationSection section) where T : class, new()
        {
            services.AddOptions<T>()
                .Bind(section)
                .ValidateDataAnnotations()
                .ValidateOnStart();

            // The KraOptions validator is registered whatever T is.
            services.AddSingleton<IValidateOptions<KraOptions>, KraOptionsValidation>();


            services.AddTransient<IWritableOptions<T>>(provider =>
            {
                // The registered IConfiguration must be an IConfigurationRoot, or the cast throws
                // when IWritableOptions<T> is resolved.
                IConfigurationRoot configuration = (IConfigurationRoot)provider.GetRequiredService<IConfiguration>();
                IHostEnvironment environment = provider.GetRequiredService<IHostEnvironment>();
                IOptionsMonitor<T> options = provider.GetRequiredService<IOptionsMonitor<T>>();
                // Each resolution creates a new WritableOptions, given the section's own key plus
                // the file and default paths.
                return new WritableOptions<T>(environment, options, configuration, section.Key, filePath, defaultPath);
            });
        }
    }
}
