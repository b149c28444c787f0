/*
 * Uses PopoutTemplate for vmConnectionItem content and DefaultTemplate for anything else,
 * including null.
 */
using Taltatia.RemoteAccess.App.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Taltatia.RemoteAccess.App.Utils.TemplateSelectors
{
    internal class DialogTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate PopoutTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is vmConnectionItem ? PopoutTemplate : DefaultTemplate;
        }
    }
}
