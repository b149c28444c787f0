/*
 * Attaches a writable KraOptions options object to any dependency object, so elements in the tree
 * can reach the same settings instance through GetOptions and SetOptions.
 */
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Utils.Options;
using System.Windows;

namespace Taltatia.RemoteAccess.App.Utils.Properties
{
    public static class OptionsExtension
    {
        public static IWritableOptions<KraOptions> GetOptions(DependencyObject obj) => (IWritableOptions<KraOptions>)obj.GetValue(OptionsProperty);
        public static void SetOptions(DependencyObject obj, IWritableOptions<KraOptions> value) => obj.SetValue(OptionsProperty, value);

        /// <summary>
        /// Registered without metadata, so an element where nothing was set returns null from
        /// GetOptions.
        /// </summary>
        public static readonly DependencyProperty OptionsProperty =
            DependencyProperty.RegisterAttached("Options", typeof(IWritableOptions<KraOptions>), typeof(OptionsExtension));
    }
}
